//	FILE:	WelcomeMessage.cs
//	DESC:	Message to welcome a new client to the game, tell it what its network ID is, and what the host's ID is.

using System;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Sent by the server to each of a new client's existing players to Welcome the new client to the game, and
	///	give the new client its network ID.
	/// </summary>
	public class WelcomeMessage : enMessage
	{
		private int hostNetworkID;
		private int yourNetworkID;

		/// <summary>
		/// Constructor used when the message is received.
		/// </summary>
		public WelcomeMessage(Player sender) :
			base((int)MessageType.Welcome, sender) {}

		/// <summary>
		/// Constructor used for sending messages.
		/// </summary>
		public WelcomeMessage(int hostNetworkID, int yourNetworkID) :
			base((int)MessageType.Welcome, Player.InteractivePlayer)
		{
			this.hostNetworkID = hostNetworkID;
			this.yourNetworkID = yourNetworkID;
		}

		/// <summary>
		/// This is the host's network ID.
		/// </summary>
		public int HostNetworkID { get { return hostNetworkID; } }

		/// <summary>
		/// This is the recipient's network ID.  It is here to help avoid things like reflexive connections.
		/// </summary>
		public int YourNetworkID { get { return yourNetworkID; } }

		#region enMessage Members

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <returns></returns>
		public override uint CalculateSize()
		{
			// Two 4-byte IDs, giving 8 bytes past the base header.
			return base.CalculateSize() + sizeof(int) + sizeof(int);
		}

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
		public override uint WriteToBuffer(ref IntPtr buffer)
		{
			uint retval = base.WriteToBuffer(ref buffer);

			// Host ID first, then the recipient ID; ReadFromBuffer depends on this order.
			retval += enHelpers.Serialize(ref buffer, hostNetworkID);
			retval += enHelpers.Serialize(ref buffer, yourNetworkID);

			return retval;
		}

		/// <summary>
		/// From the IEnMessageParameters interface
		/// </summary>
		/// <param name="buffer"></param>
		/// <returns></returns>
		public override uint ReadFromBuffer(ref IntPtr buffer)
		{
			// Reads in the same order as WriteToBuffer: host ID, then recipient ID.
			uint retval = enHelpers.Deserialize(ref buffer, ref hostNetworkID);
			retval += enHelpers.Deserialize(ref buffer, ref yourNetworkID);

			return retval;
		}

		#endregion
	}
}
