/*
 * Holds a viewport as fractions of the render target's size and converts it to a pixel viewport
 * each time it is set. Width, Height and Format read the device's back buffer and are virtual.
 */
using System.Drawing;
using Microsoft.DirectX.Direct3D;

namespace X3D
{
	public class enRenderTarget
	{
		public RectangleF Viewport
		{	get { return viewport; }
			set {
				viewport = value;
				// Pixel values come from the size at the moment of the set. A fraction of 0.5 on a
				// 1024-wide buffer gives 512, and a later size change is not reflected until
				// Viewport is assigned again.
				d3dViewport.X = (int)(viewport.X * this.Width);
				d3dViewport.Y = (int)(viewport.Y * this.Height);
				d3dViewport.Width = (int)(viewport.Width * this.Width);
				d3dViewport.Height = (int)(viewport.Height * this.Height);
			}
		}
		public float MinZ
		{	get { return d3dViewport.MinZ; }
			set { d3dViewport.MinZ = value; }
		}
		public float MaxZ
		{	get { return d3dViewport.MaxZ; }
			set { d3dViewport.MaxZ = value; }
		}

		/// <summary>
		/// Copying the fractional viewport rescales it to this target's own Width and Height; MinZ
		/// and MaxZ are copied as they are.
		/// </summary>
		public void CopyDisplaySettings(enRenderTarget other)
		{
			// copy the viewport
			this.Viewport = other.Viewport;
			
			// copy the minZ and maxZ
			this.MinZ = other.MinZ;
			this.MaxZ = other.MaxZ;
		}
		 
		public virtual int Width			{ get { return enGameForm.Device.D3DDevice.PresentationParameters.BackBufferWidth; } }
		public virtual int Height			{ get { return enGameForm.Device.D3DDevice.PresentationParameters.BackBufferHeight; } }
		public virtual Format Format		{ get { return enGameForm.Device.D3DDevice.PresentationParameters.BackBufferFormat; } }
		
		
		private Viewport d3dViewport;
		private RectangleF viewport;
	}
}
