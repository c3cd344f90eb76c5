/*
 * Small types shared by the DirectX sample toolkit: structs that record how an effect or texture
 * was created, items for list and combo boxes, and enums for controls, camera keys, mouse buttons
 * and device matching. Also declares its callback delegates and the interfaces a program
 * implements for device checks and per-frame work.
 */
using System;
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace Microsoft.Samples.DirectX.UtilityToolkit
{
	internal struct CachedEffect
	{
		/// <summary>
		/// Records the source an effect came from and the shader flags it was built with.
		/// </summary>
		public string Source;
		public ShaderFlags Flags;
	}

	/// <summary>
	/// Records the source and every creation setting of a texture.
	/// </summary>
	internal struct CachedTexture
	{
		public string Source;
		public int Width;
		public int Height;
		public int Depth;
		public int MipLevels;
		public Usage Usage;
		public Format Format;
		public Pool Pool;
		public ResourceType Type;
	}

	public enum CameraKeys : byte
	{
		StrafeLeft = 0,
		StrafeRight,
		MoveForward,
		MoveBackward,
		MoveUp,
		MoveDown,
		Reset,
		ControlDown,
		/// <summary>
		/// MaxKeys is the count of real camera keys, 8; Unknown, 0xff, lies outside that range.
		/// </summary>
		MaxKeys,
		Unknown = 0xff
	}

	public struct ComboBoxItem
	{
		public string ItemText;
		public object ItemData;
		public Rectangle ItemRect;
		public bool IsItemVisible;
	}

	public enum ControlState : int
	{
		Normal = 0,
		Disabled,
		Hidden,
		Focus,
		MouseOver,
		Pressed,
		/// <summary>
		/// LastState is the count of states, 6, not a state itself.
		/// </summary>
		LastState
	}

	public enum ControlType : int
	{
		StaticText = 0,
		Button,
		CheckBox,
		RadioButton,
		ComboBox,
		Slider,
		ListBox,
		EditBox,
		Scrollbar,
		NewButton,
		ColorCheckbox
	}

	public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);

	public struct ElementHolder
	{
		public ControlType ControlType;
		public uint ElementIndex;
		public Element Element;
	}

	public struct EnumDepthStencilMultisampleConflict
	{
		public DepthFormat DepthStencilFormat;
		public MultiSampleType MultisampleType;
	}

	public interface IDeviceCreation
	{
		bool IsDeviceAcceptable(Caps caps, Format adapterFormat, Format backBufferFormat, bool isWindowed);
		void ModifyDeviceSettings(DeviceSettings settings, Caps caps);
	}

	public interface IFrameworkCallback
	{
		void OnFrameMove(Device device, double totalTime, float elapsedTime);
		void OnFrameRender(Device device, double totalTime, float elapsedTime);
	}

	public struct ListBoxItem
	{
		public string ItemText;
		public object ItemData;
		public Rectangle ItemRect;
		public bool IsItemSelected;
	}

	public enum ListBoxStyle : int
	{
		SingleSelection = 0,
		Multiselection
	}

	/// <summary>
	/// One MatchType per device setting, stating whether that setting is ignored, kept as given or
	/// matched as closely as possible.
	/// </summary>
	public struct MatchOptions
	{
		public MatchType AdapterOrdinal;
		public MatchType DeviceType;
		public MatchType Windowed;
		public MatchType AdapterFormat;
		public MatchType VertexProcessing;
		public MatchType Resolution;
		public MatchType BackBufferFormat;
		public MatchType BackBufferCount;
		public MatchType MultiSample;
		public MatchType SwapEffect;
		public MatchType DepthFormat;
		public MatchType StencilFormat;
		public MatchType PresentFlags;
		public MatchType RefreshRate;
		public MatchType PresentInterval;
	}

	public enum MatchType : int
	{
		IgnoreInput = 0,
		PreserveInput,
		ClosestToInput
	}

	/// <summary>
	/// A flags enum, so buttons combine bitwise, e.g. Left | Right is 0x05.
	/// </summary>
	[Flags]
	public enum MouseButtonMask : byte
	{
		None = 0,
		Left = 0x01,
		Middle = 0x02,
		Right = 0x04,
		Wheel = 0x08
	}

	public delegate void TimerCallback(uint eventId);

	public struct TimerData
	{
		public TimerCallback callback;
		public float TimeoutInSecs;
		public float Countdown;
		public bool IsEnabled;
	}

	/// <summary>
	/// The ref bool lets a callback report whether the window message needs any further handling.
	/// </summary>
	public delegate IntPtr WndProcCallback(IntPtr hWnd, NativeMethods.WindowMessage msg, IntPtr wParam, IntPtr lParam, ref bool NoFurtherProcessing);
}
