using Microsoft.Samples.DirectX.UtilityToolkit;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using X3D;

namespace InkWars.User_Interfaces
{
	/// <summary>
	/// Background for the in game screens.  We do not want want the background to forever be assailed ... keep it so gameplay
	/// is enjoyable.  NOT HARDWARE MANAGED.
	/// </summary>
	internal class InGameBackground : HUD
	{
		/// <summary>
		/// A single full-screen window that builds its own shared buffer on construction.
		/// </summary>
		public InGameBackground ()
		{
			// Register things.
			enGameForm.Instance.RegisterDeviceObject (this);

			// solo is true here, while the other windows use constructors without this flag.
			UIWindows.Add (new UIWindow (true, //solo = true
										null,
										0f,
										0f,
										enGameForm.Device.CurrentRenderTarget.Width,
										enGameForm.Device.CurrentRenderTarget.Height,
										"trapper1024.jpg",
										UIWindow.Snap.CenterH | UIWindow.Snap.CenterV));

			// Must run after the window is added, or the buffer gets no quad.
			InitializeDeviceObject (enGameForm.Device);
		}

		/// <summary>
		/// Render the background.
		/// </summary>
		public override void Render ()
		{
			// Grab the device
			Device device = enGameForm.Device.D3DDevice;

			// The following happens in a game loop

			// Set the vertex type
			device.VertexFormat = CustomVertex.TransformedTextured.Format;
			// Set the buffer
			device.SetStreamSource (0, vertexBuffer, 0);

			// Backfaces are looking victimous.  So we cull the lights off of them.
			// WAY Cool.
			device.RenderState.CullMode = Cull.CounterClockwise;
			// We do not want any screen transformations, so use the Identity matrix.
			device.Transform.World = Matrix.Identity;
			// Unlike the base class, this sets no alpha blending. It draws with whatever blending
			// the device already holds.
			device.Transform.View = Matrix.Identity;
			device.Transform.Projection = Matrix.Identity;
			// We don't want lighting (Light People!) when we aren't using models,
			// since we have no normal vectors set in our vertex.
			device.RenderState.Lighting = false;

			// Render the windows.
			RecurseRender (UIWindows[0] as UIWindow, device);
		}
	}
}
