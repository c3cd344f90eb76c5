/*
 * Has no payload: the message type and sender alone tell the host that this player has finished
 * loading.
 */
using System;
using X3D;

namespace InkWars
{
    public class ReadyMessage : enMessage
    {
        public ReadyMessage(Player sender) : base((int)MessageType.Ready, sender)
        {
        }

        public ReadyMessage() : base((int)MessageType.Ready, Player.InteractivePlayer)
        {
        }

        public override uint CalculateSize()
        {
            return base.CalculateSize();
        }

        public override uint WriteToBuffer(ref IntPtr buffer)
        {
            return base.WriteToBuffer(ref buffer);
        }

        /// <summary>
        /// Returns 0 because nothing follows the header.
        /// </summary>
        public override uint ReadFromBuffer(ref IntPtr buffer)
        {
            return 0;
        }
    }
}
