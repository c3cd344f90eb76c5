/*
 * Carries one AI message: the sender, an integer type code and an untyped payload are set only in
 * the constructor and read through get-only properties.
 */
using System;

namespace X3D
{
    /// <summary>
    /// Summary description for enAIMessage.
    /// </summary>
    public class enAIMessage
    {
        // message types shared by the game's AI states
        public const int MSG_UNIT_ENGAGED = 0;
        public const int MSG_PLAYER_DAMAGE = 1;
        public const int MSG_UNIT_ATTACK = 2;

       enAIObject sender;
        int type;
        /// <summary>
        /// Untyped payload; a receiver casts it according to Type.
        /// </summary>
        object data;

        public enAIMessage(enAIObject sender, int type, object data)
        {
            this.sender = sender;
            this.type = type;
            this.data = data;
        }

        public enAIObject Sender
        {
            get { return sender; }
        }

        public int Type
        {
            get { return type; }
        }

        public object Data
        {
            get { return data; }
        }
    }
}
