/*
 * Holds per-unit-type tuning values read from XML, one definition per UnitType, in a static array
 * indexed by the type's enum value. Load must run before the definitions are used; until then
 * every entry is null. XmlSerializer builds each object with the field defaults below and
 * overwrites only the fields present in the file.
 */
using System.IO;
using System.Xml.Serialization;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using X3D;

namespace InkWars
{
	public class UnitDefinition
	{
		public static void Load()
		{
			XmlSerializer serializer = new XmlSerializer(typeof(UnitDefinition));
			// Each file is opened read-only with no sharing. A missing file makes FileStream
			// throw, which leaves the later types unloaded.
			using (FileStream stream = new FileStream(Path.Combine(enGameForm.Instance.InstallPath, "Pirate.xml"), FileMode.Open, FileAccess.Read, FileShare.None))
			{
				defs[(int)UnitType.Pirate] = (UnitDefinition)serializer.Deserialize(stream);
			}
			using (FileStream stream = new FileStream(Path.Combine(enGameForm.Instance.InstallPath, "Ninja.xml"), FileMode.Open, FileAccess.Read, FileShare.None))
			{
				defs[(int)UnitType.Ninja] = (UnitDefinition)serializer.Deserialize(stream);
			}
			using (FileStream stream = new FileStream(Path.Combine(enGameForm.Instance.InstallPath, "Robot.xml"), FileMode.Open, FileAccess.Read, FileShare.None))
			{
				defs[(int)UnitType.Robot] = (UnitDefinition)serializer.Deserialize(stream);
			}
			using (FileStream stream = new FileStream(Path.Combine(enGameForm.Instance.InstallPath, "Zombie.xml"), FileMode.Open, FileAccess.Read, FileShare.None))
			{
				defs[(int)UnitType.Zombie] = (UnitDefinition)serializer.Deserialize(stream);
			}
		}		

		public static UnitDefinition Pirate { get { return defs[(int)UnitType.Pirate]; } }
		public static UnitDefinition Ninja { get { return defs[(int)UnitType.Ninja]; } }
		public static UnitDefinition Robot { get { return defs[(int)UnitType.Robot]; } }
		public static UnitDefinition Zombie { get { return defs[(int)UnitType.Zombie]; } }
		public static UnitDefinition[] Definitions { get { return defs; } }

		public int Cost = 25;
		public int MaxHitPoints = 100;
		public float Speed = 2f;

		public float AttackRange = 2f;
		public float AttackRate = 1f;
		public float AttackStrikeTime = 0.5f;

		public float SpecialAttackRange = 2f;
		public float SpecialAttackRate = 10f;
		public float SpecialAttackStrikeTime = 0.5f;

		/// <summary>
		/// Both fields default to Pirate. A file that sets neither makes TargetComparer treat
		/// Pirates as favorite targets, because that check comes before the feared check.
		/// </summary>
		public UnitType FavoriteTargetType = UnitType.Pirate;
		public UnitType FearedType = UnitType.Pirate;

		public int[] AttackDamage = new int[] { 10, 10, 10, 10 };

		private static UnitDefinition[] defs = new UnitDefinition[(int)UnitType.NumTypes];

		/// <summary>
		/// Squared so callers can compare against squared distances; a range of 2 gives 4.
		/// </summary>
		public float GetAttackRangeSq()
		{
			return AttackRange * AttackRange;
		}

		public float GetSpecialAttackRangeSq()
		{
			return SpecialAttackRange * SpecialAttackRange;
		}
	}
}
