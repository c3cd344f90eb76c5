using Microsoft.DirectX.Direct3D;

namespace X3D
{
	/// <summary>
	/// Options read by enDevice at creation. The defaults ask for a full-screen pure hardware
	/// device with a 16-bit Z buffer and one back buffer.
	/// </summary>
	public class enDeviceSettings
	{
		#region Fields
		
		public bool					Windowed = false;					// Whether to run in windowed mode
		public int					BackBufferCount = 1;
		public MultiSampleType		MultiSample = MultiSampleType.None;					// Multisampling type
		public int					MultiSampleQuality = 0;				// Multisampling quality (0 to max-1)
		public SwapEffect			SwapEffect = SwapEffect.Discard;	// SwapEffect 
		public bool					EnableZBuffer = true;				// Whether to enable the Z buffer
		public DepthFormat			ZBufferFormat = DepthFormat.D16;	// Z buffer format
		public PresentFlag			PresentFlag = PresentFlag.None;		// Present flags
		public PresentInterval		PresentInterval = PresentInterval.Default; // PresentInterval
		/// <summary>
		/// A value outside the four handled kinds makes device creation throw.
		/// </summary>
		public enVertexProcessingType VertexProcessingType = enVertexProcessingType.PureHardware; // The type of vertex processing
		public bool					ShowCursorWhenFullScreen = true;	// Whether to show cursor when fullscreen
		public bool					AllowMultipleThreads = false;       // Whether to use multiple threads
		
		#endregion

	}
}
