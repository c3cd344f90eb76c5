/*
 * Abstract base for game modes that run over a shared Network and count frames in blocks. Each
 * AdvanceNetworkFrameNumber call adds one to the network frame, moves the next command-execution
 * frame on by 5, and clears the pending command, so that frame goes from 1 to 6 and then to 11.
 * Dispose disposes the network unless a subclass clears disposeNetwork.
 */
using System.Windows.Forms;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for MultiplayerGameMode.
	/// </summary>
	public abstract class MultiplayerGameMode : enGameMode
	{
		private uint commandFrameDelay = 2;
		private uint networkFrameNumber = 0;
		private uint numFramesPerNetworkFrame = 5;
		private uint nextFrameNumberToExecuteCommands = 1;
		private Command cmdForFrame = null;

		protected bool disposeNetwork = true;

		private Network network = null;

		protected MultiplayerGameMode(Network network)
		{ 
			this.network = network;
		}

		public uint CommandFrameDelay
		{
			get
			{
				return commandFrameDelay;
			}
			set
			{
				commandFrameDelay = value;
			}
		}

		public void AdvanceNetworkFrameNumber()
		{
			networkFrameNumber++;
			nextFrameNumberToExecuteCommands += numFramesPerNetworkFrame;
			// The command is cleared so that a command set during the previous block is not
			// carried into the new one.
			cmdForFrame = null;
		}

		public uint NetworkFrameNumber
		{
			get
			{
				return networkFrameNumber;
			}
		}

		public uint NextFrameNumberToExecuteCommands
		{
			get
			{
				return nextFrameNumberToExecuteCommands;
			}
		}

		public Command CommandForCurrentFrame
		{
			get
			{
				return cmdForFrame;
			}
			set
			{
				cmdForFrame = value;
			}
		}

		public Network Network
		{
			get
			{
				return network;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && disposeNetwork)
			{
				enHelpers.SafeDispose(network);
			}

			base.Dispose (disposing);
		}
	}
}
