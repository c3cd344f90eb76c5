/*
 * Reads and writes the player's settings as XML in PlayerSettings.xml in the install folder,
 * through one static instance. Fields keep their defaults when there is no file.
 */
using System.Xml.Serialization;
using X3D;

namespace InkWars
{
	public class PlayerSettings
	{
		public static void Load()
		{
			string fileName = System.IO.Path.Combine(enGameForm.Instance.InstallPath,
				"PlayerSettings.xml");

			// With no file, the built-in defaults stay in use.
			if (!System.IO.File.Exists(fileName))
				return;

			XmlSerializer serializer = new XmlSerializer(typeof(PlayerSettings));

			using (System.IO.FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open,
					   System.IO.FileAccess.Read, System.IO.FileShare.None))
			{
				// The read replaces the whole instance; public fields absent from the XML keep
				// their initial values.
				instance = (PlayerSettings)serializer.Deserialize(fileStream);
			}
		}

		public static void Save()
		{
			// Guarded so Save always has an object to write.
			if (instance == null)
				instance = new PlayerSettings();
			
			string fileName = System.IO.Path.Combine(enGameForm.Instance.InstallPath,
				 "PlayerSettings.xml");

			// Attributes such as read-only are reset so the file can be overwritten.
			if (System.IO.File.Exists(fileName))
				System.IO.File.SetAttributes(fileName, System.IO.FileAttributes.Normal);
			
			XmlSerializer serializer = new XmlSerializer(typeof(PlayerSettings));

			// FileMode.Create truncates any existing file before the write.
			using (System.IO.FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Create,
					   System.IO.FileAccess.Write, System.IO.FileShare.None))
			{
				serializer.Serialize(fileStream, instance);
			}
		}

		static PlayerSettings instance = new PlayerSettings();
		public static PlayerSettings Instance
		{
			get { return instance; }
		}

		public string PlayerName = "Player";
		public string HostName = "127.0.0.1";
		public int Port = 4567;
		public int ScreenWidth = 1280;
		public int ScreenHeight = 1024;
		public int RefreshRate = 75;
		public bool Windowed = true;
		/// <summary>
		/// Stored as given and passed to CreateMusic as the music volume.
		/// </summary>
		public int MusicVolume = -1800;
		public bool UseDirectInput = true;
		public float MouseSensitivity = 2.0f;
	}
}
