using System;
using System.IO;
using System.Collections;
using Microsoft.Samples.DirectX.UtilityToolkit;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using X3D;

/// <summary>
/// This is the player Heads up Display.  This is the HUD that will be shown to players in-game.
/// This will take care of display and user input on their ships and other things.
/// </summary>

namespace InkWars.User_Interfaces
{
	/// <summary>
	/// Base screen overlay. It keeps top-level windows in UIWindows and packs their quads into one
	/// shared vertex buffer. It also owns a modal error box whose Ok and Cancel buttons both end
	/// the error state.
	/// </summary>
	public class HUD : enDisposableObject, enIDeviceObject
	{
		// Device state
		protected VertexBuffer vertexBuffer = null;
		protected System.Collections.ArrayList UIWindows;
		// Vertices for the HUD elements
		protected CustomVertex.TransformedTextured[] vertices;
		// ID for the error component
		protected const int errorText = 10;
		protected const int errorOk = 11;
		protected const int errorCancel = 11;
		/// <summary>
		/// Error display
		/// </summary>
		protected Dialog errorDialog = null;
		protected StaticText errorStatic;
		protected Button EokButton = null, EcancelButton = null;
		protected bool showError = false, showCancel = false;
		protected UIWindow errorWindow;

		public HUD ()
		{
			// The most recently constructed HUD, or subclass, becomes the one returned by
			// Instance.
			instance = this;
			UIWindows = new ArrayList ();
		}

		/// <summary>
		/// Load the error button stuff.  Some of this has to be explicit, as we don't
		/// need some of the fancy stuff that comes with Dialog, so we have to do it this way.
		/// </summary>
		public void LoadErrorComponents ()
		{
			// Create the Error Window.
			errorWindow = new UIWindow (false,
				null,
				0.65f,
				0.28f,
				500,
				250,
				"ErrorDialog.png");


			// Create the Error Dialog.
			errorDialog = new Dialog ();

			// With a zero location and size, each control is placed by its relative anchor plus
			// its pixel offset, not relative to the dialog box.
			errorDialog.SetLocation (0, 0);
			errorDialog.SetSize (0, 0);

			errorStatic = errorDialog.AddStatic (errorText, "Error", 0.5f, 0.3f, 500, 100);
			errorStatic.SetFont (1);
			// Moving back half of the 500-pixel width centres the text on the 0.5 anchor.
			errorStatic.SetOffset (-250, 0);

			// Ok Button
			EokButton = errorDialog.AddButton (errorOk, "Ok", 0.5f, 0.5f, 73, 31);
			// Shifting back about half of the 73-pixel width roughly centres Ok on the anchor, and
			// Cancel sits to its right.
			EokButton.SetOffset (-36, 0);
			EokButton.Click += new EventHandler (OnErrorClicked);

			// Cancel Button
			EcancelButton = errorDialog.AddButton (errorCancel, "Cancel", 0.5f, 0.5f, 73, 31);
			EcancelButton.SetOffset (75, 0);
			EcancelButton.Click += new EventHandler (OnErrorClicked);
		}

		/// <summary>
		/// The instance getter.  To prevent a bunch of initializations of the HUD. Multiple HUD <- Bad!
		/// </summary>
		public static HUD Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Render the HUD.
		/// </summary>
		public virtual void Render ()
		{
			float elapsedTime = (float) FrameworkTimer.GetElapsedTime ();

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
			device.Transform.View = Matrix.Identity;
			device.Transform.Projection = Matrix.Identity;
			// We don't want lighting (Light People!) when we aren't using models,
			// since we have no normal vectors set in our vertex.
			device.RenderState.Lighting = false;

			// Set up alpha blending
			device.RenderState.SourceBlend = Blend.SourceAlpha;
			device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			device.RenderState.AlphaBlendEnable = true;

			// While an error is up, only the error window and its dialog draw, and all normal
			// windows are hidden.
			if (showError)
			{
				RecurseRender (errorWindow, device);

				errorDialog.OnRender (elapsedTime);
			}
			else
			{
				foreach (UIWindow window in UIWindows)
				{
					if (window.Visible)
					{
						RecurseRender (window, device);
					}
				}
			}
		}

		/// <summary>
		/// Render a window and its visible children.
		/// </summary>
		/// <param name="window"></param>
		/// <param name="device"></param>
		protected void RecurseRender (UIWindow window, Device device)
		{
			// Windows without their own vertex array draw from the shared buffer, starting at
			// their stored Index. Four vertices make a fan of two triangles.
			device.SetTexture (0, window.Texture.D3DTexture);
			if (window.Vertices == null)
			{
				device.DrawPrimitives (PrimitiveType.TriangleFan, window.Index, 2);
			}
			else
			{
				device.DrawUserPrimitives (PrimitiveType.TriangleFan,
											2,
											window.Vertices);
			}
			foreach (UIWindow child in window.GetChildren ())
			{
				if (child.Visible)
				{
					RecurseRender (child, device);
				}
			}
		}

		/// <summary>
		/// Initialize the device.
		/// </summary>
		/// <param name="device"></param>
		public void InitializeDeviceObject (enDevice device)
		{
			// Only windows without their own Vertices count. A window that has its own array is
			// skipped together with its subtree. For example, 3 such windows need 3 * 4 = 12
			// vertices.
			int count = 0;

			// Count out the number of HUD elements.
			foreach (UIWindow window in UIWindows)
			{
				if (window.Vertices == null)
				{
					count = RecurseCount (window, count);
				}
			}

			// make sure we only do the following if we actually have some UI Windows OUTSIDE
			// of the renders.
			if (count > 0)
			{
				// Create the vertex buffer.
				vertexBuffer = new VertexBuffer (typeof (CustomVertex.TransformedTextured), count * 4, device.D3DDevice,
																				Usage.WriteOnly, CustomVertex.TransformedTextured.Format,
																				Pool.Managed);
				// lock the buffer.
				vertices = (CustomVertex.TransformedTextured[]) vertexBuffer.Lock (0, 0);
			}

			// The finally block unlocks the buffer even if filling it throws, so it never stays
			// locked.
			try
			{
				// Just to create the vertices. one for each 4 points
				int i = 0;
				foreach (UIWindow window in UIWindows)
				{
					if (window.Vertices == null)
					{
						// This internal call does the actual vertex setuping
						i = RecurseVertices (window, i);
					}
					else
					{
						SoloVertices (window);
					}
				}
			}
			finally
			{
				// Make sure we unlock things, if they are locked IFF we had some that needed locking.
				// This means some of our UIElements were not complete.
				if (count > 0)
				{
					vertexBuffer.Unlock ();
				}
			}
		}

		private int RecurseVertices (UIWindow window, int i)
		{
			// Assign the top-left texture coordinate.
			window.Index = i;
			// Corners go top-left, top-right, bottom-right, bottom-left. That is clockwise on
			// screen, which survives counter-clockwise culling. The same order must be kept in
			// RecurseCount's traversal so that Index values line up.
			vertices[i].X = window.RX;
			vertices[i].Y = window.RY;
			vertices[i].Z = 0.0f;
			vertices[i].Tu = 0.0f;
			vertices[i++].Tv = 0.0f;
			// Top-right
			vertices[i].X = window.RX + window.Width;
			vertices[i].Y = window.RY;
			vertices[i].Z = 0.0f;
			vertices[i].Tu = 1.0f;
			vertices[i++].Tv = 0.0f;
			// Bottom-right
			vertices[i].X = window.RX + window.Width;
			vertices[i].Y = window.RY + window.Height;
			vertices[i].Z = 0.0f;
			vertices[i].Tu = 1.0f;
			vertices[i++].Tv = 1.0f;
			// Bottom-left
			vertices[i].X = window.RX;
			vertices[i].Y = window.RY + window.Height;
			vertices[i].Z = 0.0f;
			vertices[i].Tu = 0.0f;
			vertices[i++].Tv = 1.0f;

			foreach (UIWindow child in window.GetChildren ())
			{
				if (child.Vertices == null)
				{
					i = RecurseVertices (child, i);
				}
				else
				{
					SoloVertices (child);
				}
			}
			// Returns the next free vertex slot, 4 past the last quad written.
			return i;
		}

		private int RecurseCount (UIWindow window, int count)
		{
			count++;
			foreach (UIWindow child in window.GetChildren ())
			{
				if (child.Vertices == null)
				{
					count = RecurseCount (child, count);
				}
			}
			return count;
		}

		public void SoloVertices (UIWindow window)
		{
			// Writes into the window's own array, which must hold at least 4 vertices. These quads
			// use Z = 1, while shared-buffer quads use Z = 0.
			CustomVertex.TransformedTextured[] newVertices = window.Vertices;

			int i = 0;
			// Assign the top-left texture coordinate.
			newVertices[i].X = window.RX;
			newVertices[i].Y = window.RY;
			newVertices[i].Z = 1f;
			newVertices[i].Tu = 0.0f;
			newVertices[i++].Tv = 0.0f;
			// Top-right
			newVertices[i].X = window.RX + window.Width;
			newVertices[i].Y = window.RY;
			newVertices[i].Z = 1f;
			newVertices[i].Tu = 1.0f;
			newVertices[i++].Tv = 0.0f;
			// Bottom-right
			newVertices[i].X = window.RX + window.Width;
			newVertices[i].Y = window.RY + window.Height;
			newVertices[i].Z = 1f;
			newVertices[i].Tu = 1.0f;
			newVertices[i++].Tv = 1.0f;
			// Bottom-left
			newVertices[i].X = window.RX;
			newVertices[i].Y = window.RY + window.Height;
			newVertices[i].Z = 1f;
			newVertices[i].Tu = 0.0f;
			newVertices[i++].Tv = 1.0f;
		}

		/// <summary>
		/// Nothing to do where we initialize it ... This probably is not needed.
		/// </summary>
		/// <param name="device"></param>
		public void RestoreDeviceObject (enDevice device)
		{
			// Handled by initialize.
		}

		/// <summary>
		/// Only used if things like renderstates change.
		/// </summary>
		/// <param name="device"></param>
		public void InvalidateDeviceObject (enDevice device)
		{
			// Nothing here.
		}

		/// <summary>
		/// We need to delete the vertex buffer.
		/// </summary>
		/// <param name="device"></param>
		public void DeleteDeviceObject (enDevice device)
		{
			// The buffer is nulled so that a later Dispose does not release it twice.
			enHelpers.SafeDispose (vertexBuffer);
			vertexBuffer = null;
		}

		public event EventHandler ErrorOkButtonClicked;
		
		/// <summary>
		/// OK button clicked for the error File not Found type thing.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		protected void OnErrorClicked (object sender, EventArgs args)
		{
			// Ok and Cancel share this handler, so Cancel also clears the error and raises
			// ErrorOkButtonClicked.
			showError = false;
			if (ErrorOkButtonClicked != null)
			{
				ErrorOkButtonClicked (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Puts an error on the screen.
		/// </summary>
		/// <param name="text"></param>
		/// <param name="cancel"></param>
		public void ShowError (string text, bool cancel)
		{
			// LoadErrorComponents must have run first, or the buttons and the text are still null.
			EcancelButton.IsVisible = cancel;
			showError = true;
			errorStatic.SetText (text);
		}

		/// <summary>
		/// Clean up.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
			{
				InvalidateDeviceObject (enGameForm.Device);
				DeleteDeviceObject (enGameForm.Device);
			}
			base.Dispose (disposing);
		}

		/// <summary>
		/// Set by the constructor and never cleared.
		/// </summary>
		private static HUD instance = null;
	}
}
