//	FILE:	UpdatePlayerMessage.cs
//	DESC:	Message to update the server's player list with the new player name.

using System;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Sent by the clients to update their names which are displayed in the scoreboard.
	/// </summary>
	public class UpdatePlayerMessage : enMessage
	{
		private int networkID;
		private string name;
		/// <summary>
		/// Cached by CalculateSize; it stays zero until that method runs and is never read
		/// elsewhere in this class.
		/// </summary>
		private uint nameSize;

		/// <summary>
		/// Constructor used when the message is received.
		/// </summary>
		public UpdatePlayerMessage(Player sender) :
			base((int)MessageType.UpdatePlayer, sender) {}

		/// <summary>
		/// Constructor used for sending messages.
		/// </summary>
		public UpdatePlayerMessage(int networkID, string name) :
			base((int)MessageType.UpdatePlayer, Player.InteractivePlayer)
		{
			this.networkID = networkID;
			this.name = name;
		}

		/// <summary>
		/// The network ID of the player being updated.
		/// </summary>
		public int NetworkID { get { return networkID; } }

		/// <summary>
		/// The player's new name.
		/// </summary>
		public string Name { get { return name; } }

		#region enMessage Members

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <returns></returns>
		public override uint CalculateSize()
		{
			// The string size depends on name, so it is computed each time rather than being a
			// constant like the other fields.
			nameSize = enHelpers.GetStringSize(name);

			return base.CalculateSize() + sizeof(int) + nameSize;
		}

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
		public override uint WriteToBuffer(ref IntPtr buffer)
		{
			uint retval = base.WriteToBuffer(ref buffer);

			retval += enHelpers.Serialize(ref buffer, networkID);
			// The name follows the fixed-size ID, so the reader can take the ID at a known offset
			// before the variable-length string.
			retval += enHelpers.Serialize(ref buffer, name);

			return retval;
		}

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
		public override uint ReadFromBuffer(ref IntPtr buffer)
		{
			uint retval = enHelpers.Deserialize(ref buffer, ref networkID);
			// Read after networkID, matching the write order.
			retval += enHelpers.Deserialize(ref buffer, ref name);

			return retval;
		}

		#endregion
	}
}
