//	FILE:	TimeStepUpdateMessage.cs
//	DESC:	Message to change the game's time step.

using System;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for TimeStepUpdateMessage.
	/// </summary>
	public class TimeStepUpdateMessage : enMessage
	{
		private uint frameToChange;
		private float newTimeStep;
		private int newFrameDelay;

		/// <summary>
		/// Constructor used when the message is received.
		/// </summary>
		public TimeStepUpdateMessage(Player sender) :
			base((int)MessageType.TimeStepUpdate, sender) {}

		/// <summary>
		/// Constructor used for sending messages.
		/// </summary>
		public TimeStepUpdateMessage(uint frameToChange, float newTimeStep, int newFrameDelay) :
			base((int)MessageType.TimeStepUpdate, Player.InteractivePlayer)
		{
			this.frameToChange = frameToChange;
			this.newTimeStep = newTimeStep;
			this.newFrameDelay = newFrameDelay;
		}

		/// <summary>
		/// The frame at which to change the time step
		/// </summary>
		public uint FrameToChange { get { return frameToChange; } }

		/// <summary>
		/// The new time step to use
		/// </summary>
		public float NewTimeStep { get { return newTimeStep; } }

		/// <summary>
		/// The new frame delay to use
		/// </summary>
		public int NewFrameDelay { get { return newFrameDelay; } }

		#region enMessage Members

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <returns></returns>
		public override uint CalculateSize()
		{
			// Three 4-byte fields, so the payload is 12 bytes past the base header; keep this in
			// step with the field list.
			return base.CalculateSize() + 
				sizeof(uint) + 
				sizeof(float) + 
				sizeof(int);
		}

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
		public override uint WriteToBuffer(ref IntPtr buffer)
		{
			uint retval = base.WriteToBuffer(ref buffer);

			// Field order here is the wire format; ReadFromBuffer must read frameToChange,
			// newTimeStep and newFrameDelay in exactly this order.
			retval += enHelpers.Serialize(ref buffer, frameToChange);
			retval += enHelpers.Serialize(ref buffer, newTimeStep);
			retval += enHelpers.Serialize(ref buffer, newFrameDelay);
			return retval;
		}

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
		public override uint ReadFromBuffer(ref IntPtr buffer)
		{
			// Same order as WriteToBuffer; reordering either side shifts every later field.
			uint retval = enHelpers.Deserialize(ref buffer, ref frameToChange);
			retval += enHelpers.Deserialize(ref buffer, ref newTimeStep);
			retval += enHelpers.Deserialize(ref buffer, ref newFrameDelay);
			return retval;
		}

		#endregion
	}
}
