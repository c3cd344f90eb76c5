/*
 * Carries a GameStats object as the whole payload. Writing and reading are both handed off to that
 * object.
 */
using System;
using X3D;

namespace InkWars
{
    public class GameStatsMessage : enMessage
    {
        private GameStats gameStats = null;
        
        public GameStatsMessage(Player sender) : base((int) MessageType.GameStats, sender)
        {
            // Creates an empty GameStats so that ReadFromBuffer has an object to fill. Without it,
            // reading would dereference null.
            this.gameStats = new GameStats(true);
        }
        
        public GameStatsMessage(GameStats gameStats) : base((int) MessageType.GameStats, Player.InteractivePlayer)
        {
            this.gameStats = gameStats;
        }

        public GameStats GameStats { get { return this.gameStats; } }

        public override uint CalculateSize()
        {
            return base.CalculateSize() + this.gameStats.CalculateSize();
        }

        public override uint WriteToBuffer(ref IntPtr buffer)
        {
            uint bytes = base.WriteToBuffer(ref buffer);
            bytes += this.gameStats.WriteToBuffer(ref buffer);
            return bytes;
        }
        
        public override uint ReadFromBuffer(ref IntPtr buffer)
        {
            // This returns only the payload byte count. The header is not read here.
            return this.gameStats.ReadFromBuffer(ref buffer);
        }
    }
}
