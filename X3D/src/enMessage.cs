/*
 * Defines the join handshake payload and the base for game messages, both serialized through
 * enHelpers in a fixed field order. JoinRequestArgs carries the joining machine's IP in the
 * request and the accept flag with a rejection reason in the reply. enMessage writes only its
 * 4-byte type and leaves subclasses to append their own fields.
 */
using System;

namespace X3D
{
	#region JoinRequestArgs
	public class JoinRequestArgs :enISerializable
	{
		public JoinRequestArgs(string ip)
		{
			this.ip = ip;
		}
		public JoinRequestArgs()
		{
		}

		public string IP			{ get { return ip; } }

		public bool AcceptIt = false;
		public string RejectionReason = "";

		private string ip;

		#region enISerializeable Members

		public uint CalculateSize()
		{
			// IP + AcceptIt + RejectionReason
			return enHelpers.GetStringSize(ip) +
					1 +
					enHelpers.GetStringSize(RejectionReason);
		}
		public uint WriteToBuffer(ref IntPtr buffer)
		{
			uint size = enHelpers.Serialize(ref buffer, ip);
			size += enHelpers.Serialize(ref buffer, AcceptIt);
			size += enHelpers.Serialize(ref buffer, RejectionReason);
			return size;
		}
		public uint ReadFromBuffer(ref IntPtr buffer)
		{
			uint size = enHelpers.Deserialize(ref buffer, ref ip);
			size += enHelpers.Deserialize(ref buffer, ref AcceptIt);
			size += enHelpers.Deserialize(ref buffer, ref RejectionReason);
			return size;
		}

		#endregion
}
	#endregion
	
	#region enMessage
	public abstract class enMessage : enISerializable
	{
		private int type;
		private enPlayer sender;

		protected enMessage(int type, enPlayer sender)
		{
			this.type = type;
			this.sender = sender;
		}

		public int Type					{ get { return type; } }
		public enPlayer Sender			{ get { return sender; } }

		#region ISerializable Members

		public virtual uint CalculateSize()
		{
			return 4;
		}
		/// <summary>
		/// Subclasses write their own fields after this 4-byte type.
		/// </summary>
		public virtual uint WriteToBuffer(ref IntPtr buffer)
		{
			return enHelpers.Serialize(ref buffer, type);
		}
		/// <summary>
		/// Reading starts after the type, because the receiver reads the type first to choose the
		/// subclass.
		/// </summary>
		public abstract uint ReadFromBuffer(ref IntPtr buffer);

		#endregion
	}
	#endregion
}
