/*
 * Creates and owns a Direct3D hardware device built from an adapter description and user settings.
 * The constructor fills the present parameters, chooses the vertex-processing create flags, adds
 * depth clearing when a Z buffer is enabled and then creates the device, logging any failure
 * before rethrowing it. BeginScene clears the frame and opens the scene, and EndScene closes it.
 * The static helpers turn pixel and depth formats into bit counts and return 0 for any format they
 * do not list.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D {

	public class enDevice : enDisposableObject
	{
		#region Fields

		System.Windows.Forms.Control parentControl = null;
		
		enDeviceDescription		description;
		enDeviceSettings		settings;

		PresentParameters	presentParams = new PresentParameters();
		/// <summary>
		/// Starts with only the colour target; the constructor adds ZBuffer so that a depth buffer
		/// is cleared only when one exists.
		/// </summary>
		ClearFlags			clearFlags    = ClearFlags.Target;
		Device				device = null;
		enContext currentContext = null;
		enRenderTarget currentRenderTarget = null;
		
		#endregion
		
		#region Static Methods

		/// <summary>
		/// Returns one colour-channel width, which is the red width for formats with uneven
		/// channels, so R5G6B5 gives 5.
		/// </summary>
		public static int GetColorChannelBits( Format format )
		{
			switch ( format )
			{
				case Format.R8G8B8:
					return 8;

				case Format.A8R8G8B8:
					return 8;

				case Format.X8R8G8B8:
					return 8;

				case Format.R5G6B5:
					return 5;

				case Format.X1R5G5B5:
					return 5;

				case Format.A1R5G5B5:
					return 5;

				case Format.A4R4G4B4:
					return 4;

				case Format.R3G3B2:
					return 2;

				case Format.A8R3G3B2:
					return 2;

				case Format.X4R4G4B4:
					return 4;

				case Format.A2B10G10R10:
					return 10;

				case Format.A2R10G10B10:
					return 10;

				default:
					return 0;
			}
		}
		
		/// <summary>
		/// Padding bits marked X do not count, so X8R8G8B8 gives 0 and A8R8G8B8 gives 8.
		/// </summary>
		public static int GetAlphaChannelBits( Format format )
		{
			switch ( format )
			{
				case Format.R8G8B8:
					return 0;

				case Format.A8R8G8B8:
					return 8;

				case Format.X8R8G8B8:
					return 0;

				case Format.R5G6B5:
					return 0;

				case Format.X1R5G5B5:
					return 0;

				case Format.A1R5G5B5:
					return 1;

				case Format.A4R4G4B4:
					return 4;

				case Format.R3G3B2:
					return 0;

				case Format.A8R3G3B2:
					return 8;

				case Format.X4R4G4B4:
					return 0;

				case Format.A2B10G10R10:
					return 2;

				case Format.A2R10G10B10:
					return 2;

				default:
					return 0;
			}
		}
		
		/// <summary>
		/// Only depth bits are counted, so D24X4S4 gives 24 and its stencil and padding bits are
		/// left out.
		/// </summary>
		public static int GetDepthBits( DepthFormat format )
		{
			switch ( format )
			{
				case DepthFormat.D16:
					return 16;

				case DepthFormat.D15S1:
					return 15;

				case DepthFormat.D24X4S4:
					return 24;

				case DepthFormat.D24S8:
					return 24;

				case DepthFormat.D24X8:
					return 24;

				case DepthFormat.D32:
					return 32;

				default:
					return 0;
			}
		}
		
		/// <summary>
		/// Stencil bits only; D24X4S4 gives 4, D24S8 gives 8, and formats without stencil give 0.
		/// </summary>
		public static int GetStencilBits( DepthFormat format )
		{
			switch ( format )
			{
				case DepthFormat.D16:
					return 0;

				case DepthFormat.D15S1:
					return 1;

				case DepthFormat.D24X4S4:
					return 4;

				case DepthFormat.D24S8:
					return 8;

				case DepthFormat.D24X8:
					return 0;

				case DepthFormat.D32:
					return 0;

				default:
					return 0;
			}
		}
		
		#endregion

		#region Properties

		public enDeviceDescription Description
		{
			get { return description; }
		}
		
		public enDeviceSettings Settings
		{
			get { return settings; }
		}

		public enContext CurrentContext
		{
			get { return currentContext; }
			set { this.currentContext = value; }
		}

		public enRenderTarget CurrentRenderTarget
		{
			get { return currentRenderTarget; }
			set { currentRenderTarget = value; }
		}


		public Device D3DDevice
		{
			get { return device; }
		}
		#endregion

		#region Methods

		/// <summary>
		/// Depth is cleared to 1.0, the far end of the range, and stencil to 0, and each call must
		/// be paired with EndScene.
		/// </summary>
		public void BeginScene( System.Drawing.Color clearColor )
		{
			device.Clear( clearFlags, clearColor, 1.0f, 0 ) ;
			device.BeginScene() ;
		}

		public void EndScene()
		{
			device.EndScene() ;
		}

		#endregion

		#region Internal Constructors

		/// <summary>
		/// The device type is always Hardware; the adapter comes from the description and the
		/// window from parentControl.
		/// </summary>
		internal enDevice( System.Windows.Forms.Control parentControl, enDeviceDescription description, enDeviceSettings settings )
		{
			this.parentControl = parentControl;
			this.description = description;
			this.settings = settings;

			try
			{
				InitPresentParams();
				CreateFlags createFlags = InitCreateFlags();

				// This matches EnableAutoDepthStencil in the present parameters, so a depth clear
				// is requested only when the device has an automatic depth buffer.
				if ( settings.EnableZBuffer )
				{
					clearFlags |= ClearFlags.ZBuffer;
				}

				// Present parameters and create flags must both be prepared before this call.
				this.device = new Device( description.AdapterOrdinal, DeviceType.Hardware, parentControl, createFlags, new PresentParameters[]{ presentParams } );

				this.currentRenderTarget = new enRenderTarget();
			}
			catch ( Exception e )
			{
				enMessageLog.WriteError( "Error creating Direct3D Device", e );
				throw e;
			}
		}
		
		#endregion	
	
		#region Protected Methods

		/// <summary>
		/// The Direct3D device is released only on an explicit dispose, not from a finaliser.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				device.Dispose();
			}

			base.Dispose (disposing);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Windowed mode sizes the back buffer to the control's client area and uses the desktop
		/// format, while full screen takes size, format and refresh rate from the chosen display
		/// mode.
		/// </summary>
		private void InitPresentParams()
		{
			presentParams.Windowed				        = settings.Windowed;
			presentParams.BackBufferCount		        = settings.BackBufferCount;
			presentParams.MultiSample			        = settings.MultiSample;
			presentParams.MultiSampleQuality	        = settings.MultiSampleQuality;
			presentParams.SwapEffect			        = settings.SwapEffect;
			presentParams.EnableAutoDepthStencil	    = settings.EnableZBuffer;
			presentParams.AutoDepthStencilFormat        = settings.ZBufferFormat;
			presentParams.PresentFlag			        = settings.PresentFlag;

			if ( settings.Windowed )
			{
				// A client rectangle with Left 0 and Right 800 gives a back buffer 800 pixels
				// wide.
				presentParams.BackBufferWidth			= parentControl.ClientRectangle.Right - parentControl.ClientRectangle.Left;
				presentParams.BackBufferHeight			= parentControl.ClientRectangle.Bottom - parentControl.ClientRectangle.Top;
				presentParams.BackBufferFormat			= Manager.Adapters[description.AdapterOrdinal].CurrentDisplayMode.Format;
				// Direct3D requires a refresh rate of 0 in windowed mode, and Immediate presents
				// without waiting for vertical sync.
				presentParams.FullScreenRefreshRateInHz = 0;
				presentParams.PresentationInterval      = PresentInterval.Immediate;
				presentParams.DeviceWindow              = parentControl;
			}
			else
			{
				presentParams.BackBufferWidth			= description.DisplayMode.Width;
				presentParams.BackBufferHeight			= description.DisplayMode.Height;
				presentParams.BackBufferFormat			= description.DisplayMode.Format;
				presentParams.FullScreenRefreshRateInHz = description.DisplayMode.RefreshRate;
				presentParams.PresentationInterval      = settings.PresentInterval;
				presentParams.DeviceWindow              = parentControl;
			}
		}

		/// <summary>
		/// Maps the vertex-processing setting to one Direct3D mode and throws for any unlisted
		/// value, then optionally adds the multithreaded flag.
		/// </summary>
		private CreateFlags InitCreateFlags()
		{
			CreateFlags createFlags = new CreateFlags();

			if ( settings.VertexProcessingType == enVertexProcessingType.Software )
			{
				createFlags = CreateFlags.SoftwareVertexProcessing;
			}
			else if ( settings.VertexProcessingType == enVertexProcessingType.Mixed )
			{
				createFlags = CreateFlags.MixedVertexProcessing;
			}
			else if ( settings.VertexProcessingType == enVertexProcessingType.Hardware )
			{
				createFlags = CreateFlags.HardwareVertexProcessing;
			}
			else if ( settings.VertexProcessingType == enVertexProcessingType.PureHardware )
			{
				// A pure device needs hardware vertex processing, so both flags are set together.
				createFlags = CreateFlags.PureDevice | CreateFlags.HardwareVertexProcessing;
			}
			else
			{
				throw new Exception( "Invalid VertextProcessingType" );
			}

			if ( settings.AllowMultipleThreads )
			{
                // MultiThreaded makes Direct3D guard device calls for use from more than one
                // thread.
                createFlags |= CreateFlags.MultiThreaded;
			}

			return createFlags;
		}
		
		#endregion

	}

}
