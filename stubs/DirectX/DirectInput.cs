// Stand-in for Managed DirectX 1.1's Microsoft.DirectX.DirectInput, written from this project's callers: no input is read,
// the mouse state stays at rest.
using System;

namespace Microsoft.DirectX.DirectInput
{
	public class InputException : Exception { }

	public struct MouseState
	{
		public int X { get { return 0; } }
		public int Y { get { return 0; } }
		public int Z { get { return 0; } }
		public byte[] GetMouseButtons() { return new byte[8]; }
	}

	public static class SystemGuid { public static readonly Guid Mouse = Guid.NewGuid(); }
	public enum DeviceDataFormat { Mouse }
	[Flags] public enum CooperativeLevelFlags { NonExclusive = 1, Foreground = 2 }

	public class Device : IDisposable
	{
		public Device(Guid deviceGuid) { }
		public void SetDataFormat(DeviceDataFormat format) { }
		public void SetCooperativeLevel(System.Windows.Forms.Control control, CooperativeLevelFlags flags) { }
		public void SetEventNotification(System.Threading.WaitHandle deviceEvent) { }
		public MouseState CurrentMouseState { get { return new MouseState(); } }
		public void Acquire() { }
		public void Poll() { }
		public void Dispose() { }
	}
}
