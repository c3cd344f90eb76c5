using System;

namespace X3D
{
	/// <summary>
	/// Values start at 0 and follow declaration order, so reordering changes what is written to
	/// packets.
	/// </summary>
	public enum PacketControlCode
	{
		InfoRequest = 0,
		InfoResponse,
		JoinRequest,
		JoinResponse,
		Message,
	} ;

	/// <summary>
	/// A simple interface to be implemented in all serializable structures
	/// </summary>
	public interface enISerializable
	{
		// calculate the size of this structure including the size of the variables of a given object
		uint CalculateSize() ;
		// write this structure to a buffer, modifying ref pointer
		uint WriteToBuffer( ref IntPtr buffer ) ;
		// read from buffer
		uint ReadFromBuffer( ref IntPtr buffer ) ;
	}
}
