//	FILE:	TearGasParticleSystem.cs
//	DESC:	System for rendering tear gas.

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Draws the clouds of tear gas that in the system.
	/// </summary>
	public partial class TearGasParticleSystem : enParticleSystem
	{
		/// <summary>
		/// Shared by every cloud: Initialize must load it before any cloud renders, and Destroy
		/// releases it for all of them.
		/// </summary>
		private static enTexture texture = null;

		/// <summary>
		/// Elapsed time for expiry in Update is measured from this value.
		/// </summary>
		private float startTime = 0.0f;
		private CubeFace cubeFace = null;
		private Vector3 center;
		private Vector3 centerInWorldCoordinates;
		private VertexBuffer vb;
		/// <summary>
		/// Only drawing is gated by this flag; Update keeps ageing and expiring the cloud while it
		/// is hidden.
		/// </summary>
		public bool Visible = false; // turns the rendering of this cloud on and off

		public static void Initialize()
		{
			texture = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "cloud2.png", Usage.None));
		}

		public static void Destroy()
		{
			enHelpers.SafeRelease(texture);
			texture = null;
		}

		public Vector3 Center { get { return center; } }

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
		}

		/// <summary>
		/// The quad is sized from TearGasCloudRadius when built, so a radius of 2 gives a 4 by 4
		/// square; later changes to the setting do not resize existing buffers.
		/// </summary>
		public override void InitializeDeviceObject(enDevice device)
		{
			vb = new VertexBuffer(typeof(CustomVertex.PositionTextured), 4, device.D3DDevice, Usage.None,
				VertexFormats.Position | VertexFormats.Texture1, Pool.Managed);

			CustomVertex.PositionTextured[] verts = (CustomVertex.PositionTextured[])vb.Lock(0, LockFlags.None);
			try
			{
				float size = GameSettings.Instance.TearGasCloudRadius;
				verts[0].Position = new Vector3(-size, size, 0.0f);
				verts[0].Tu = 0.0f; verts[0].Tv = 0.0f;

				verts[1].Position = new Vector3(size, size, 0.0f);
				verts[1].Tu = 1.0f; verts[1].Tv = 0.0f;

				verts[2].Position = new Vector3(size, -size, 0.0f);
				verts[2].Tu = 1.0f; verts[2].Tv = 1.0f;

				verts[3].Position = new Vector3(-size, -size, 0.0f);
				verts[3].Tu = 0.0f; verts[3].Tv = 1.0f;
			} finally
			{
				vb.Unlock();
			}
		}
		/// <summary>
		/// Restore and Invalidate do nothing because the managed-pool buffer survives a device
		/// reset; only DeleteDeviceObject frees it.
		/// </summary>
		public override void RestoreDeviceObject(enDevice device) {}
		public override void InvalidateDeviceObject(enDevice device) {}
		public override void DeleteDeviceObject(enDevice device)
		{
			enHelpers.SafeDispose(vb);
			vb = null;
		}
      
		protected override void Render()
		{
			if (!Visible) return;

			// Moving the center into view space and drawing the quad unrotated there keeps the
			// cloud facing the camera; the projection is then folded into the View slot, and
			// Projection is set to identity.
			Vector3 screenCoordPos = Vector3.TransformCoordinate(centerInWorldCoordinates, enGameForm.Device.CurrentContext.Camera.ViewTransform);

			Device device = enGameForm.Device.D3DDevice;
			device.VertexFormat = VertexFormats.Position | VertexFormats.Texture1;
			device.SetStreamSource(0, vb, 0);

			device.SetTexture(0, texture.D3DTexture);		
			device.Transform.World = Matrix.Identity;
			device.Transform.View = Matrix.Multiply(Matrix.Translation(screenCoordPos), enGameForm.Device.CurrentContext.Camera.ProjectionTransform);
			device.Transform.Projection = Matrix.Identity;
			device.RenderState.Lighting = false;
			device.RenderState.SourceBlend = Blend.SourceAlpha;
			device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			device.RenderState.AlphaBlendEnable = true;
			device.DrawPrimitives(PrimitiveType.TriangleFan, 0, 2);
		}

		/// <summary>
		/// Returns true if the tear gas cloud should be removed.
		/// </summary>
		protected override bool Update()
		{
			// Strict comparison: the cloud survives until elapsed time exceeds TearGasDuration,
			// then leaves its face's list before returning true to be removed.
			if (enGameForm.CurrentGameMode.CurrentTime - startTime > GameSettings.Instance.TearGasDuration)
			{
				cubeFace.RemoveGasCloud(this);
				return true;
			}

			return false;
		}
	}
}
