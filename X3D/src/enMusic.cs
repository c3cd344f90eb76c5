/*
 * Wraps one audio clip from a file for playback. The constructor opens the clip, sets its volume
 * and hooks its end event. If any of these steps throws, the error is logged and the clip is left
 * null, so Play and Stop then do nothing.
 */
using System;
using Microsoft.DirectX.DirectSound ;
using Microsoft.DirectX.AudioVideoPlayback ;

namespace X3D
{
	/// <summary>
	/// Summary description for enMusic.
	/// </summary>
	public class enMusic : enDisposableObject
	{
		private Audio audio = null ;
		private string filename ;

		public enMusic( string fileName, int volume )
		{
			try
			{
				filename = fileName ;
				audio = new Audio( fileName, false ) ;
				audio.Volume = volume ;
				audio.Ending += new System.EventHandler( this.ClipEnded ) ;
			}
			catch ( Exception e )
			{
				enMessageLog.WriteError( "Unable to initialize AudioVideoPlayback", e ) ;
				audio = null ;
			}
		}

		public string FileName
		{
			get
			{
				return System.IO.Path.GetFileName( filename ) ;
			}
		}

		public void Play()
		{
			if ( audio != null )
			{
				audio.Play() ;
			}
		}

		public void Stop()
		{
			if ( audio != null )
			{
				audio.Stop() ;
			}
		}

		/// <summary>
		/// Rewinds to the start when the clip ends, so a later Play begins from the top.
		/// </summary>
		private void ClipEnded( object sender, EventArgs e )
		{
			audio.CurrentPosition = 0 ;
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				if ( audio != null )
				{
					audio.Dispose() ;
				}
			}
		}

	}
}
