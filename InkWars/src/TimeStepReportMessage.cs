//	FILE:	TimeStepReportMessage.cs
//	DESC:	Message to report the user's maximum time step.

using System;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for TimeStepReportMessage.
	/// </summary>
	public class TimeStepReportMessage : enMessage
	{
		/// <summary>
		/// Filled by the sending constructor or by ReadFromBuffer; a received message holds zero
		/// until it has been read.
		/// </summary>
		private float minTimeStep;

		/// <summary>
		/// Constructor used when the message is received.
		/// </summary>
		public TimeStepReportMessage(Player sender) :
			base((int)MessageType.TimeStepReport, sender) {}

		/// <summary>
		/// Constructor used for sending messages.
		/// </summary>
		public TimeStepReportMessage(float minTimeStep) :
			base((int)MessageType.TimeStepReport, Player.InteractivePlayer)
		{
			this.minTimeStep = minTimeStep;
		}

		/// <summary>
		/// This is the minimum time step used on this machine.
		/// </summary>
		public float MinTimeStep { get { return minTimeStep; } }

		#region enMessage Members

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <returns></returns>
		public override uint CalculateSize()
		{
			// Must match what WriteToBuffer writes: the base header plus one float.
			return base.CalculateSize() + sizeof(float);
		}

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
		public override uint WriteToBuffer(ref IntPtr buffer)
		{
			uint retval = base.WriteToBuffer(ref buffer);

			// The base header goes first; ReadFromBuffer reads only the float, so the header is
			// consumed before it is called.
			retval += enHelpers.Serialize(ref buffer, minTimeStep);

			return retval;
		}

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
		public override uint ReadFromBuffer(ref IntPtr buffer)
		{
			// Reads only this message's own payload, in the same order WriteToBuffer wrote it.
			return enHelpers.Deserialize(ref buffer, ref minTimeStep);
		}

		#endregion
	}
}
