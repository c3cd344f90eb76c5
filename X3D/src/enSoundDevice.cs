/*
 * Creates a DirectSound device tied to a window control at priority cooperative level. If creation
 * or setup throws, the error is logged, the device is disposed and the field is left null.
 * IsSoundAvailable then reports false and DirectSoundDevice returns null, so callers must check
 * before use.
 */
using System;
using System.Windows.Forms ;
using Microsoft.DirectX ;
using Microsoft.DirectX.DirectSound ;

namespace X3D
{
	/// <summary>
	/// Summary description for enSoundDevice.
	/// </summary>
	public class enSoundDevice : enDisposableObject
	{
		private Microsoft.DirectX.DirectSound.Device device = null ;

		public bool IsSoundAvailable
		{
			get
			{
				return device != null ;
			}
		}

		public Microsoft.DirectX.DirectSound.Device DirectSoundDevice
		{
			get
			{
				return device ;
			}
		}

		internal enSoundDevice( Control parentControl )
		{
			try
			{
				device = new Microsoft.DirectX.DirectSound.Device() ;
				device.SetCooperativeLevel( parentControl, CooperativeLevel.Priority ) ;
			}
			catch ( Exception e )
			{
				enMessageLog.WriteError( "Unable to initialize DirectSound", e ) ;
				// A device without its cooperative level can't be used, so sound is unavailable.
				enHelpers.SafeDispose( device ) ;
				device = null ;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				enHelpers.SafeDispose( device ) ;
				// Clearing the field makes IsSoundAvailable report false after disposal.
				device = null ;
			}
			base.Dispose( disposing ) ;
		}
	}
}
