using System;
using System.Runtime.InteropServices;

using Microsoft.DirectX;

namespace X3D
{
	#region enHelpers serialization
	/// <summary>
	/// Each overload writes or reads one value at buffer, moves buffer past it and returns the
	/// number of bytes used. The sizes agree with GetStringSize and GetArraySize: int, uint and
	/// float take 4 bytes, bool and byte 1, a Vector3 12, a string a 4-byte length (-1 for null)
	/// and 2 bytes per UTF-16 char, an array a 4-byte count and then its elements.
	/// </summary>
	public partial class enHelpers
	{
		#region Serialize overloads

		public unsafe static uint Serialize(ref IntPtr buffer, int value)
		{
			*(int*)buffer = value;
			return Advance(ref buffer, 4);
		}
		public unsafe static uint Serialize(ref IntPtr buffer, uint value)
		{
			*(uint*)buffer = value;
			return Advance(ref buffer, 4);
		}
		public unsafe static uint Serialize(ref IntPtr buffer, float value)
		{
			*(float*)buffer = value;
			return Advance(ref buffer, 4);
		}
		public unsafe static uint Serialize(ref IntPtr buffer, bool value)
		{
			*(byte*)buffer = (byte)(value ? 1 : 0);
			return Advance(ref buffer, 1);
		}
		public unsafe static uint Serialize(ref IntPtr buffer, byte value)
		{
			*(byte*)buffer = value;
			return Advance(ref buffer, 1);
		}
		public static uint Serialize(ref IntPtr buffer, Vector3 value)
		{
			uint size = Serialize(ref buffer, value.X);
			size += Serialize(ref buffer, value.Y);
			return size + Serialize(ref buffer, value.Z);
		}
		public static uint Serialize(ref IntPtr buffer, string value)
		{
			if(value == null)
				return Serialize(ref buffer, -1);

			uint size = Serialize(ref buffer, value.Length);
			Marshal.Copy(value.ToCharArray(), 0, buffer, value.Length);
			return size + Advance(ref buffer, (uint)(value.Length * 2));
		}
		public static uint Serialize(ref IntPtr buffer, int[] array)
		{
			uint size = Serialize(ref buffer, array.Length);
			foreach(int value in array)
				size += Serialize(ref buffer, value);
			return size;
		}
		public static uint Serialize(ref IntPtr buffer, float[] array)
		{
			uint size = Serialize(ref buffer, array.Length);
			foreach(float value in array)
				size += Serialize(ref buffer, value);
			return size;
		}
		#endregion

		#region Deserialize overloads

		public unsafe static uint Deserialize(ref IntPtr buffer, ref int value)
		{
			value = *(int*)buffer;
			return Advance(ref buffer, 4);
		}
		public unsafe static uint Deserialize(ref IntPtr buffer, ref uint value)
		{
			value = *(uint*)buffer;
			return Advance(ref buffer, 4);
		}
		public unsafe static uint Deserialize(ref IntPtr buffer, ref float value)
		{
			value = *(float*)buffer;
			return Advance(ref buffer, 4);
		}
		public unsafe static uint Deserialize(ref IntPtr buffer, ref bool value)
		{
			value = *(byte*)buffer != 0;
			return Advance(ref buffer, 1);
		}
		public unsafe static uint Deserialize(ref IntPtr buffer, ref byte value)
		{
			value = *(byte*)buffer;
			return Advance(ref buffer, 1);
		}
		public static uint Deserialize(ref IntPtr buffer, ref Vector3 value)
		{
			uint size = Deserialize(ref buffer, ref value.X);
			size += Deserialize(ref buffer, ref value.Y);
			return size + Deserialize(ref buffer, ref value.Z);
		}
		/// <summary>
		/// A length of -1 gives null.
		/// </summary>
		public static uint Deserialize(ref IntPtr buffer, ref string value)
		{
			int length = 0;
			uint size = Deserialize(ref buffer, ref length);
			if(length < 0)
			{
				value = null;
				return size;
			}

			value = Marshal.PtrToStringUni(buffer, length);
			return size + Advance(ref buffer, (uint)(length * 2));
		}
		/// <summary>
		/// The array is replaced by a new one of the count read.
		/// </summary>
		public static uint Deserialize(ref IntPtr buffer, ref int[] array)
		{
			int count = 0;
			uint size = Deserialize(ref buffer, ref count);
			array = new int[count];
			for(int i = 0; i < count; i++)
				size += Deserialize(ref buffer, ref array[i]);
			return size;
		}
		public static uint Deserialize(ref IntPtr buffer, ref float[] array)
		{
			int count = 0;
			uint size = Deserialize(ref buffer, ref count);
			array = new float[count];
			for(int i = 0; i < count; i++)
				size += Deserialize(ref buffer, ref array[i]);
			return size;
		}
		#endregion

		// moves buffer on by size bytes and returns size
		private unsafe static uint Advance(ref IntPtr buffer, uint size)
		{
			buffer = (IntPtr)((byte*)buffer + size);
			return size;
		}
	}
	#endregion
}
