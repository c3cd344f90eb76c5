// A small replacement of the UI toolkit's missing classes (namespace
// Microsoft.Samples.DirectX.UtilityToolkit), written for this project from the game's calls:
// the display modes of an adapter as the DirectX stand-in reports them, the word packing of the
// options menu, and the types UtilityToolkitTypes.cs names.
namespace Microsoft.Samples.DirectX.UtilityToolkit
{
	using System;
	using System.Collections;
	using Microsoft.DirectX.Direct3D;

	/// <summary>The display modes (DisplayMode values) of one adapter.</summary>
	public class EnumAdapterInformation
	{
		public ArrayList displayModeList = new ArrayList();
	}

	/// <summary>Reads each adapter's display modes once per Enumerate.</summary>
	public static class Enumeration
	{
		private static Hashtable adapters = new Hashtable();

		/// <summary>Forgets what was read, so the modes are read again. Every mode is acceptable.</summary>
		public static void Enumerate(IDeviceCreation acceptableCallback)
		{
			adapters.Clear();
		}

		public static EnumAdapterInformation GetAdapterInformation(uint adapterOrdinal)
		{
			EnumAdapterInformation info = (EnumAdapterInformation)adapters[adapterOrdinal];
			if (info == null)
			{
				info = new EnumAdapterInformation();
				info.displayModeList.AddRange(Manager.Adapters[(int)adapterOrdinal].SupportedDisplayModes);
				adapters[adapterOrdinal] = info;
			}
			return info;
		}
	}

	/// <summary>Packs two 16-bit words into 32 bits: the low word first, the high word above it.</summary>
	public class NativeMethods
	{
		public enum WindowMessage { }

		public static short LoWord(uint value) { return (short)(value & 0xffff); }
		public static short HiWord(uint value) { return (short)(value >> 16); }
		public static uint MakeUInt32(short low, short high) { return (ushort)low | ((uint)(ushort)high << 16); }
	}

	public class DeviceEventArgs : EventArgs { }

	public class DeviceSettings { }
}
