/*
 * Holds the ink-well tuning values. Load reads them once with XmlSerializer from InkWell.xml in
 * the install path into a static instance, and Instance is null until Load has run. The field
 * initializers give the defaults for any value the file leaves out.
 */
using System.IO;
using System.Xml.Serialization;
using X3D;

namespace InkWars
{
	public class InkWellDefinition
	{
		public const int NUM_INK_COLORS = (int)InkColor.NumColors;

		private static InkWellDefinition instance = null;

		public static void Load()
		{
			XmlSerializer xs = new XmlSerializer(typeof(InkWellDefinition));
			// FileMode.Open makes a missing file throw here, and FileShare.None blocks other opens
			// while the file is being read.
			using(FileStream fs = new FileStream(Path.Combine(enGameForm.Instance.InstallPath, @"InkWell.xml"), FileMode.Open, FileAccess.Read, FileShare.None))
			{
				instance = (InkWellDefinition)xs.Deserialize(fs);
			}
		}

		public static InkWellDefinition Instance { get { return instance; } }

		public int MaxHitPoints = 1000;
		public float ActivationRadius = 15.0f;
		public float SpeedPerPirate = 0.5f;
		public float TimeToCapture = 15.0f;		// Seconds to capture InkWell when pirates are pushing
		public float UnitRegenRate = 2.0f;
		public float InkRegenRate = 2.0f;

		public InkWellDefinition()
		{
		}

		/// <summary>
		/// Squared so callers can compare it with LengthSq without taking a square root.
		/// </summary>
		public float GetActivationRadiusSq()
		{
			return ActivationRadius * ActivationRadius;
		}
	}
}
