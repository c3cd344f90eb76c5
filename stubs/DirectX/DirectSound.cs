// Stand-in for Managed DirectX 1.1's Microsoft.DirectX.DirectSound, written from this project's callers: nothing is heard.
// The device is always available; a buffer keeps its status as Play and Stop set it.
using System;
using System.IO;
using System.Windows.Forms;

namespace Microsoft.DirectX.DirectSound
{
	public enum CooperativeLevel { Priority = 2 }
	[Flags] public enum BufferPlayFlags { Looping = 1 }

	public class Device : IDisposable
	{
		public void SetCooperativeLevel(Control owner, CooperativeLevel level) { }
		public void Dispose() { }
	}

	public class BufferDescription
	{
		public bool ControlFrequency { get; set; }
		public bool ControlPan { get; set; }
		public bool ControlPositionNotify { get; set; }
		public bool ControlVolume { get; set; }
	}

	public struct BufferStatus { public bool Playing; }

	public class SecondaryBuffer : IDisposable
	{
		BufferStatus status;
		public SecondaryBuffer(Stream source, BufferDescription desc, Device parent) { }
		SecondaryBuffer() { }
		public SecondaryBuffer Clone(Device parent) { return new SecondaryBuffer(); }
		public BufferStatus Status { get { return status; } }
		public int Volume { get; set; }
		public void Play(int priority, BufferPlayFlags flags) { status.Playing = true; }
		public void Stop() { status = new BufferStatus(); }
		public void Dispose() { }
	}
}
