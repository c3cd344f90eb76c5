/*
 * Holds one network packet's header fields and a pointer to its payload, with size counting the
 * header plus the payload. The size-only constructor leaves the other fields for a later read to
 * fill. CopyForReceiver duplicates an already written packet byte array and changes only its
 * receiver.
 */
using System;
using System.Runtime.InteropServices;

namespace X3D
{
	#region Packet
	internal partial class Packet : enISerializable
	{
		private const int NUM_INTS_IN_HEADER = 4;

		private uint size;
		private PacketControlCode code;
		private int sender; 
		private int receiver;
		private IntPtr data;
		private uint dataLen;


		public Packet(uint size)
		{
			this.size = size;
		}
		public Packet(PacketControlCode code, int sender, int receiver, IntPtr data, uint dataLen)
		{
			this.code = code;
			this.sender = sender;
			this.receiver = receiver;
			this.data = data;
			this.dataLen = dataLen;

			// The header is four 4-byte ints. For example, 100 data bytes gives a size of 116.
			size = NUM_INTS_IN_HEADER * 4 + dataLen;
		}

		/// <summary>
		/// Overwrites the int at byte offset 12, which is the receiver slot. The data must be at
		/// least 16 bytes long, and an empty array throws at &amp;buffer[0].
		/// </summary>
		public unsafe static byte[] CopyForReceiver(byte[] data, int receiver)
		{
			byte[] buffer = new byte[data.Length];
			fixed(byte* pBuf = &buffer[0])
			{
				// copy the data
				Marshal.Copy(data, 0, new IntPtr(pBuf), buffer.Length);
				
				// write the new receiver into its slot in the header
				*(int*)(pBuf + 12) = receiver;
			}

			return buffer;
		}
		

		public PacketControlCode ControlCode	{ get { return code; } }
		public uint Size						{ get { return size; } }
		public int Sender		{ get { return sender; } }
		public int Receiver		{ get { return receiver; } }
		public IntPtr Data		{ get { return data; } }
		public uint DataLength	{ get { return dataLen; } }

		#region enISerializeable Members

		/// <summary>
		/// Returns the stored size, which is the same count WriteToBuffer reports.
		/// </summary>
		public uint CalculateSize()
		{
			return size;
		}
		#endregion
	}
	#endregion
}
