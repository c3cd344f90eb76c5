using System;

namespace X3D
{
	#region Packet
	/// <summary>
	/// The wire form of a packet: the header of size, code, sender and receiver (four 4-byte ints,
	/// receiver at offset 12 as CopyForReceiver expects), then dataLen payload bytes.
	/// </summary>
	internal partial class Packet
	{
		#region enISerializeable Members

		public unsafe uint WriteToBuffer(ref IntPtr buffer)
		{
			enHelpers.Serialize(ref buffer, size);
			enHelpers.Serialize(ref buffer, (int)code);
			enHelpers.Serialize(ref buffer, sender);
			enHelpers.Serialize(ref buffer, receiver);

			Buffer.MemoryCopy((void*)data, (void*)buffer, dataLen, dataLen);
			buffer = (IntPtr)((byte*)buffer + dataLen);

			return size;
		}
		/// <summary>
		/// Data is left pointing at the payload inside the buffer read from; nothing is copied.
		/// </summary>
		public unsafe uint ReadFromBuffer(ref IntPtr buffer)
		{
			int c = 0;
			enHelpers.Deserialize(ref buffer, ref size);
			enHelpers.Deserialize(ref buffer, ref c);
			code = (PacketControlCode)c;
			enHelpers.Deserialize(ref buffer, ref sender);
			enHelpers.Deserialize(ref buffer, ref receiver);

			data = buffer;
			dataLen = size - NUM_INTS_IN_HEADER * 4;
			buffer = (IntPtr)((byte*)buffer + dataLen);

			return size;
		}
		#endregion
	}
	#endregion
}
