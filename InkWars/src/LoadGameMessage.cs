/*
 * Sends the host's face-to-player map and the text of six XML files, so every peer starts from the
 * same data. The sending constructor reads the files from the install folder. The receiver
 * deserializes them in the same order they were written, overwrites its own copies, and then calls
 * GameSettings.Load. CalculateSize, WriteToBuffer and ReadFromBuffer must all agree on this field
 * order.
 */
using System;
using System.IO;
using System.Text;
using X3D;

namespace InkWars
{
    public class LoadGameMessage : enMessage
    {
        /// <summary>
        /// Index is a face number; value is the player assigned to that face.
        /// </summary>
        private int[] facePlayerMap;
        /// <summary>
        /// These six strings hold whole file contents, not paths.
        /// </summary>
        private string gameSettingsXML;
        private string pirateXML;
        private string ninjaXML;
        private string robotXML;
        private string zombieXML;
        private string inkWellXML;

        public LoadGameMessage(Player sender) : base((int) MessageType.LoadGame, sender)
        {
        }

        /// <summary>
        /// The sending side reads all six files right away. A missing file makes construction
        /// throw.
        /// </summary>
        public LoadGameMessage(int[] facePlayerMap) : base((int) MessageType.LoadGame, Player.InteractivePlayer)
        {
            this.facePlayerMap = facePlayerMap;

            ReadInXMLFiles();
        }

        public int GetPlayerForFace(int face)
        {
            // Faces at or past the end of the map give player 0 instead of throwing.
            if (face >= facePlayerMap.Length)
                return 0;
            return facePlayerMap[face];
        }

        public override uint CalculateSize()
        {
            // Layout is a count int, 4 bytes per map entry, and then the six strings. For example,
            // 6 faces give 4 + 24 = 28 bytes before the strings.
            return base.CalculateSize() + sizeof(int) + (uint) (sizeof(int) * facePlayerMap.Length +
                                                                enHelpers.GetStringSize(gameSettingsXML) +
                                                                enHelpers.GetStringSize(pirateXML) +
                                                                enHelpers.GetStringSize(ninjaXML) +
                                                                enHelpers.GetStringSize(robotXML) +
                                                                enHelpers.GetStringSize(zombieXML) +
                                                                enHelpers.GetStringSize(inkWellXML));
        }

        public override uint WriteToBuffer(ref IntPtr buffer)
        {
            uint bytes = base.WriteToBuffer(ref buffer);

            // The length is written first so the reader can size its array before reading the
            // entries.
            bytes += enHelpers.Serialize(ref buffer, facePlayerMap.Length);
            for (int i = 0; i < facePlayerMap.Length; i++)
            {
                bytes += enHelpers.Serialize(ref buffer, facePlayerMap[i]);
            }

            bytes += enHelpers.Serialize(ref buffer, gameSettingsXML);
            bytes += enHelpers.Serialize(ref buffer, pirateXML);
            bytes += enHelpers.Serialize(ref buffer, ninjaXML);
            bytes += enHelpers.Serialize(ref buffer, robotXML);
            bytes += enHelpers.Serialize(ref buffer, zombieXML);
            bytes += enHelpers.Serialize(ref buffer, inkWellXML);

            return bytes;
        }

        public override uint ReadFromBuffer(ref IntPtr buffer)
        {
            // `size` first holds the entry count. Inside the loop it is reused as a temporary for
            // each entry, which is safe because the array length is already fixed.
            int size = 0;
            uint bytes = enHelpers.Deserialize(ref buffer, ref size);
            facePlayerMap = new int[size];
            for (int i = 0; i < facePlayerMap.Length; i++)
            {
                bytes += enHelpers.Deserialize(ref buffer, ref size);
                facePlayerMap[i] = size;
            }

            // The strings must be read in the same order they are written in WriteToBuffer.
            bytes += enHelpers.Deserialize(ref buffer, ref gameSettingsXML);
            bytes += enHelpers.Deserialize(ref buffer, ref pirateXML);
            bytes += enHelpers.Deserialize(ref buffer, ref ninjaXML);
            bytes += enHelpers.Deserialize(ref buffer, ref robotXML);
            bytes += enHelpers.Deserialize(ref buffer, ref zombieXML);
            bytes += enHelpers.Deserialize(ref buffer, ref inkWellXML);

            // This replaces the local files with the host's copies as soon as the message is read.
            SaveXMLFiles();

            return bytes;
        }

        private void ReadInXMLFiles()
        {
            // Each file is read whole as ASCII and closed by its using block.
            using (StreamReader sr = new StreamReader(Path.Combine(enGameForm.Instance.InstallPath, "GameSettings.xml"),
                Encoding.ASCII))
            {
                gameSettingsXML = sr.ReadToEnd();
            }

            using (StreamReader sr = new StreamReader(Path.Combine(enGameForm.Instance.InstallPath, "Pirate.xml"),
                Encoding.ASCII))
            {
                pirateXML = sr.ReadToEnd();
            }

            using (StreamReader sr = new StreamReader(Path.Combine(enGameForm.Instance.InstallPath, "Ninja.xml"),
                Encoding.ASCII))
            {
                ninjaXML = sr.ReadToEnd();
            }

            using (StreamReader sr = new StreamReader(Path.Combine(enGameForm.Instance.InstallPath, "Robot.xml"),
                Encoding.ASCII))
            {
                robotXML = sr.ReadToEnd();
            }

            using (StreamReader sr = new StreamReader(Path.Combine(enGameForm.Instance.InstallPath, "Zombie.xml"),
                Encoding.ASCII))
            {
                zombieXML = sr.ReadToEnd();
            }

            using (StreamReader sr = new StreamReader(Path.Combine(enGameForm.Instance.InstallPath, "InkWell.xml"),
                Encoding.ASCII))
            {
                inkWellXML = sr.ReadToEnd();
            }
        }

        private void SaveXMLFiles()
        {
            // Passing false means each file is truncated and rewritten rather than appended to.
            using (StreamWriter sw = new StreamWriter(Path.Combine(enGameForm.Instance.InstallPath, "GameSettings.xml"),
                false, Encoding.ASCII))
            {
                sw.Write(gameSettingsXML);
            }

            using (StreamWriter sw = new StreamWriter(Path.Combine(enGameForm.Instance.InstallPath, "Pirate.xml"),
                false, Encoding.ASCII))
            {
                sw.Write(pirateXML);
            }

            using (StreamWriter sw = new StreamWriter(Path.Combine(enGameForm.Instance.InstallPath, "Ninja.xml"), false,
                Encoding.ASCII))
            {
                sw.Write(ninjaXML);
            }

            using (StreamWriter sw = new StreamWriter(Path.Combine(enGameForm.Instance.InstallPath, "Robot.xml"), false,
                Encoding.ASCII))
            {
                sw.Write(robotXML);
            }

            using (StreamWriter sw = new StreamWriter(Path.Combine(enGameForm.Instance.InstallPath, "Zombie.xml"),
                false, Encoding.ASCII))
            {
                sw.Write(zombieXML);
            }

            using (StreamWriter sw = new StreamWriter(Path.Combine(enGameForm.Instance.InstallPath, "InkWell.xml"),
                false, Encoding.ASCII))
            {
                sw.Write(inkWellXML);
            }

            // This is called only after all six files are written, so it sees the complete set.
            GameSettings.Load();
        }
    }
}
