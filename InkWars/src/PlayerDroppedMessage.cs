/*
 * Tells peers which network ID dropped. The payload is one int. A non-host receiver marks that
 * player inactive if a game is running, or removes it while in the lobby.
 */
using System;
using X3D;

namespace InkWars
{
	public class PlayerDroppedMessage : enMessage
	{
        /// <summary>
        /// This is the dropped player's ID, not the sender's.
        /// </summary>
        private int networkID; // network ID of the player who dropped

		public PlayerDroppedMessage(Player sender) : base((int) MessageType.PlayerDropped, sender)
		{
		}

        public PlayerDroppedMessage(int networkID) : base((int) MessageType.PlayerDropped, Player.InteractivePlayer)
        {
            this.networkID = networkID;
        }

        public int NetworkID { get { return networkID; } }

		public override uint CalculateSize()
		{
            // The payload adds exactly one int to the header.
            return base.CalculateSize() + sizeof(int);
		}

        public override uint WriteToBuffer(ref IntPtr buffer)
        {
            uint bytes = base.WriteToBuffer(ref buffer);

            // Payload
            bytes += enHelpers.Serialize(ref buffer, networkID);

            return bytes;
        }

        /// <summary>
        /// Only the payload is read here; the header was consumed before this call.
        /// </summary>
        public override uint ReadFromBuffer(ref IntPtr buffer)
		{
            // Payload
			return enHelpers.Deserialize(ref buffer, ref networkID);
		}

	}
}
