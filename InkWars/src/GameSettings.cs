/*
 * Holds tunable gameplay values in one shared instance that other code reads through Instance:
 * starting ink and units, unit limits, AI, lighting and tear-gas powerup numbers. Load replaces
 * that instance with the contents of GameSettings.xml in the install folder when the file exists,
 * and Save writes the current instance back, so the values persist across runs. XmlSerializer maps
 * each public field to an XML element by its name, so renaming a field stops an existing file's
 * value from being read into it.
 */
using System.Xml.Serialization;
using MFile = System.IO.File;
using MPath = System.IO.Path;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for GameSettings.
	/// </summary>
	public class GameSettings
	{
		//===========================================================================
		//	ink amounts
		//===========================================================================
		public int StartingRedInk;
		public int StartingGreenInk;
		public int StartingBlueInk;
		public int StartingYellowInk;

		//===========================================================================
		//	unit amounts
		//===========================================================================
		public int StartingPirates;
		public int StartingZombies;
		public int StartingNinjas;
		public int StartingRobots;

		//===========================================================================
		//	unit limits
		//===========================================================================
		public int MaxUnitsPerInkWell;

		//===========================================================================
		//	ai settings
		//===========================================================================
		public float CommandTimeout;
		public float PathRange;

		//===========================================================================
		//	lighting settings
		//===========================================================================
		public Vector4 AmbientLightColor;
		public Vector4 DirectionalLightColor;

		//===========================================================================
		//	Powerup Settings
		//===========================================================================
		public float TearGasDuration;
		public float TearGasCloudRadius;
		public float TearGasMovementModifier;
		public float MediumDifficultySpawnFrequency;

		//===========================================================================
		//	Initialization
		//===========================================================================

		/// <summary>
		/// Load the game settings
		/// </summary>
		public static void Load()
		{
			string path = MPath.Combine(enGameForm.Instance.InstallPath, "GameSettings.xml");
			// With no file the current instance is kept. Before any Load, that is a fresh object
			// whose fields are all zero.
			if (false == MFile.Exists(path))
				return;

			//Load
			XmlSerializer xmlSerializer = new XmlSerializer (typeof(GameSettings));
			using (System.IO.FileStream fs = new System.IO.FileStream (path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None))
			{
				// The whole instance is swapped, so references to the old object taken before Load
				// keep the old values. A malformed file makes Deserialize throw out of this
				// method.
				instance = (GameSettings)xmlSerializer.Deserialize(fs);
			}
		}

		/// <summary>
		/// Save the game settings
		/// </summary>
		public static void Save()
		{
			if (instance == null)
			{
				// This guard against a null instance means the file always gets written.
				instance = new GameSettings();
			}

			string path = MPath.Combine(enGameForm.Instance.InstallPath, "GameSettings.xml");
			if (MFile.Exists(path))
				MFile.SetAttributes(path, System.IO.FileAttributes.Normal);
			XmlSerializer xmlSerializer = new XmlSerializer (typeof(GameSettings));
			// FileMode.Create truncates any existing file before writing.
			using (System.IO.FileStream fs = new System.IO.FileStream (path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None))
			{
				xmlSerializer.Serialize(fs, instance);
			}
		}

		private GameSettings()
		{ }

		public static GameSettings Instance
		{
			get
			{
				return instance;
			}
		}

		//singleton instance (so other objects can easily define settings for the game 
		// a bit nicer than make it static data
		private static GameSettings instance = new GameSettings();

		//===========================================================================
		//	Convenience functions
		//===========================================================================
		public float GetPathRangeSq()
		{
			// The value is squared so callers can compare it against squared distances without a
			// square root; for example, a range of 4 gives 16.
			return PathRange * PathRange;
		}

		public float GetTearGasCloudRadiusSq()
		{
			return TearGasCloudRadius * TearGasCloudRadius;
		}
	}
}
