//	FILE:	ProgressBar.cs
//	DESC:	Renders a rectangle with a black outline and a colored bar that goes from left to right.

using System;
using System.Drawing;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Progress bar used to show missile lock and proximity alarm strength.
	/// </summary>
	public class ProgressBar : enDisposableObject, enIDeviceObject
	{
		private const float WIDTH  = 6.0f;
		private const float HEIGHT = 1.5f;

		private const float WIDTH_DIV_2  = WIDTH/2;
		private const float HEIGHT_DIV_2 = HEIGHT/2;

		private VertexBuffer vb = null;

		public ProgressBar()
		{
			// Registration lets the device rebuild the vertex buffer after a reset.
			enGameForm.Instance.RegisterDeviceObject(this);
			RestoreDeviceObject(enGameForm.Device);
		}

		public void BeginRender()
		{
			Device device = enGameForm.Device.D3DDevice;
			device.VertexFormat = VertexFormats.Diffuse | VertexFormats.Position;
			device.SetStreamSource(0, vb, 0);

			device.SetTexture(0, null);	
			device.Transform.World = Matrix.Identity;
			device.Transform.Projection = Matrix.Identity;
			device.RenderState.Lighting = false;
		}

		/// <summary>
		/// Renders the progress bar at the given position.
		/// </summary>
		/// <param name="position">Where to render the progress bar.</param>
		/// <param name="progress">Amount of progress bar to render.</param>
		/// <param name="color">The color of the bar.</param>
		public void Render(Vector3 position, float progress, Color color)
		{
			// Nine vertices: four for the filled quad and five for the closed border outline.
			CustomVertex.PositionColored[] verts = (CustomVertex.PositionColored[])vb.Lock(0, LockFlags.Discard);
			
			// super awesomeness, is that we are in Local face coordinates right now and will be transforming these out
			// in order to render them on the faces in the world
			try
			{
				int VertexNum = 0;
				// the fill
				verts[VertexNum].Position = new Vector3(-WIDTH_DIV_2, HEIGHT_DIV_2, 0.0f);
				verts[VertexNum++].Color = color.ToArgb();

				// The bar's right edge is at -3 + progress*6, so progress 0.5 ends at 0; values
				// outside 0 to 1 go past the frame.
				verts[VertexNum].Position = new Vector3(-WIDTH_DIV_2 + progress*WIDTH, HEIGHT_DIV_2, 0.0f);
				verts[VertexNum++].Color = color.ToArgb();

				verts[VertexNum].Position = new Vector3(-WIDTH_DIV_2 + progress*WIDTH, -HEIGHT_DIV_2, 0.0f);
				verts[VertexNum++].Color = color.ToArgb();

				verts[VertexNum].Position = new Vector3(-WIDTH_DIV_2, -HEIGHT_DIV_2, 0.0f);
				verts[VertexNum++].Color = color.ToArgb();

				// the border
				verts[VertexNum].Position = new Vector3(-WIDTH_DIV_2, HEIGHT_DIV_2, -0.01f);
				verts[VertexNum++].Color = Color.Black.ToArgb();

				verts[VertexNum].Position = new Vector3(WIDTH_DIV_2, HEIGHT_DIV_2, -0.01f);
				verts[VertexNum++].Color = Color.Black.ToArgb();

				verts[VertexNum].Position = new Vector3(WIDTH_DIV_2, -HEIGHT_DIV_2, -0.01f);
				verts[VertexNum++].Color = Color.Black.ToArgb();

				verts[VertexNum].Position = new Vector3(-WIDTH_DIV_2, -HEIGHT_DIV_2, -0.01f);
				verts[VertexNum++].Color = Color.Black.ToArgb();

				// Repeats the first corner so the line strip closes the rectangle.
				verts[VertexNum].Position = new Vector3(-WIDTH_DIV_2, HEIGHT_DIV_2, -0.01f);
				verts[VertexNum++].Color = Color.Black.ToArgb();
			} finally
			{
				vb.Unlock();
			}

			// super awesomeness part deuce
			Device device = enGameForm.Device.D3DDevice;
			// Transformed into view space so the bar keeps facing the camera.
			Vector3 screenCoordPos = Vector3.TransformCoordinate(position, enGameForm.Device.CurrentContext.Camera.ViewTransform);
			device.Transform.View = Matrix.Multiply(Matrix.Translation(screenCoordPos),
				enGameForm.Device.CurrentContext.Camera.ProjectionTransform);

			device.DrawPrimitives(PrimitiveType.TriangleFan, 0, 2);
			// Four lines over vertices 4 to 8 draw the border.
			device.DrawPrimitives(PrimitiveType.LineStrip, 4, 4);
		}

		public void EndRender() {}

		#region enIDeviceObject Members

		/// <summary>
		/// From the enIDeviceObject Interface
		/// </summary>
		/// <param name="device"></param>
		public void InitializeDeviceObject(enDevice device) {}

		/// <summary>
		/// From the enIDeviceObject Interface
		/// </summary>
		/// <param name="device"></param>
		public void RestoreDeviceObject(enDevice device)
		{
			// Guarded so a second call does not leak an existing buffer.
			if (vb == null)
			{
				vb = new VertexBuffer(typeof(CustomVertex.PositionColored), 9, device.D3DDevice, Usage.Dynamic | Usage.WriteOnly,
					VertexFormats.Diffuse | VertexFormats.Position, Pool.Default);
			}
		}

		/// <summary>
		/// From the enIDeviceObject Interface
		/// </summary>
		/// <param name="device"></param>
		public void InvalidateDeviceObject(enDevice device)
		{
			enHelpers.SafeDispose(vb);
			vb = null;
		}

		/// <summary>
		/// From the enIDeviceObject Interface
		/// </summary>
		/// <param name="device"></param>
		public void DeleteDeviceObject(enDevice device) {}

		#endregion
 
		protected override void Dispose(bool disposing)
		{
			InvalidateDeviceObject(enGameForm.Device);
			DeleteDeviceObject(enGameForm.Device);
			base.Dispose (disposing);
		}
	}
}
