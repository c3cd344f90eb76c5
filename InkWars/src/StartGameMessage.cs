/*
 * Carries the fixed simulation time step that the host broadcasts once all players are ready.
 * Receivers copy it into the current game mode before the start event fires.
 */
using System;
using X3D;

namespace InkWars
{
	public class StartGameMessage : enMessage
	{
		/// <summary>
		/// Seconds per frame; the host sends 1/30.
		/// </summary>
		private float timeStep;

		public StartGameMessage(Player sender) : base((int) MessageType.StartGame, sender)
		{
		}

		public StartGameMessage(float timeStep) : base((int) MessageType.StartGame, Player.InteractivePlayer)
		{
			this.timeStep = timeStep;
		}

		public float TimeStep { get { return timeStep; } }
		
		public override uint CalculateSize()
		{
			// The payload is a single 4-byte float.
			return base.CalculateSize() + sizeof(float);
		}

		public override uint WriteToBuffer(ref IntPtr buffer)
		{
			uint bytes = base.WriteToBuffer(ref buffer);

            // Payload
            bytes += enHelpers.Serialize(ref buffer, timeStep);

			return bytes;
		}

		public override uint ReadFromBuffer(ref IntPtr buffer)
		{
			// Only the payload is read here; the header was consumed earlier.
			return enHelpers.Deserialize(ref buffer, ref timeStep);
		}
	}
}
