//	FILE:	OwnerTag.cs
//	DESC:	Renders and animates owner tag boxes above vehicles.

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Owner tags are boxes of your player's color that hove over your vehicle.
	/// </summary>
	public class OwnerTag : enDisposableObject
	{
		/// <summary>
		/// Half-extents of the tag quad, so the quad spans 3.5 by 3.5 units centered on its local
		/// origin.
		/// </summary>
		private const float WIDTH_DIV_2 = 1.75f;
		private const float HEIGHT_DIV_2 = 1.75f;

		private VertexBuffer vb = null;
		/// <summary>
		/// Holds one icon per starting face, indexed by Owner.StartingFace in RenderTag; the
		/// constructor fills slots 0 through 5.
		/// </summary>
		private enTexture[] textures = new enTexture[World.NUM_FACES];

		/// <summary>
		/// Remembers which face's icon is currently bound so consecutive tags of the same owner
		/// skip SetTexture; -1 matches no face, so the first RenderTag after BeginRender always
		/// binds.
		/// </summary>
		private int lastFaceID = -1;

		public OwnerTag()
		{
			textures[0] = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "SportsCar_Icon.png", Usage.None));
			textures[1] = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "BulletBike_Icon.png", Usage.None));
			textures[2] = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "Guitar_Icon.png", Usage.None));
			textures[3] = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "Jet_Icon.png", Usage.None));
			textures[4] = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "MonsterTruck_Icon.png", Usage.None));
			textures[5] = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "NinjaStars_Icon.png", Usage.None));

			// Uses the managed pool so the four corners are written once here and survive a device
			// reset without being refilled.
			vb = new VertexBuffer(typeof(CustomVertex.PositionTextured), 4, enGameForm.Device.D3DDevice, Usage.None,
				VertexFormats.Position | VertexFormats.Texture1, Pool.Managed);

			CustomVertex.PositionTextured[] verts = (CustomVertex.PositionTextured[])vb.Lock(0, LockFlags.None);
			try
			{
				int VertexNum = 0;
				// Corners go top-left, top-right, bottom-right, bottom-left, with texture
				// coordinates pinned to the matching image corners, which is the order a
				// two-triangle TriangleFan needs.
				verts[VertexNum].Position = new Vector3(-WIDTH_DIV_2, HEIGHT_DIV_2, 0.0f);
				verts[VertexNum].Tu = 0.0f; verts[VertexNum++].Tv = 0.0f;

				verts[VertexNum].Position = new Vector3(WIDTH_DIV_2, HEIGHT_DIV_2, 0.0f);
				verts[VertexNum].Tu = 1.0f; verts[VertexNum++].Tv = 0.0f;
			
				verts[VertexNum].Position = new Vector3(WIDTH_DIV_2, -HEIGHT_DIV_2, 0.0f);
				verts[VertexNum].Tu = 1.0f; verts[VertexNum++].Tv = 1.0f;

				verts[VertexNum].Position = new Vector3(-WIDTH_DIV_2, -HEIGHT_DIV_2, 0.0f);
				verts[VertexNum].Tu = 0.0f; verts[VertexNum++].Tv = 1.0f;
			} finally
			{
				vb.Unlock();
			}
		}

		/// <summary>
		/// Sets the state shared by a batch of tags; call it before any RenderTag and close the
		/// batch with EndRender, which undoes the culling change.
		/// </summary>
		public void BeginRender()
		{
			Device device = enGameForm.Device.D3DDevice;
			device.VertexFormat = VertexFormats.Position | VertexFormats.Texture1;
			device.SetStreamSource(0, vb, 0);

			device.RenderState.Lighting = false;
			device.RenderState.SourceBlend = Blend.SourceAlpha;
			device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			device.RenderState.AlphaBlendEnable = true;
			device.RenderState.CullMode = Cull.None; // render both sides of the tag
			// Resets the cache so the first tag of this pass rebinds its icon even if other
			// drawing changed the texture since the last pass.
			lastFaceID = -1;
		}

		public void RenderTag(WorldObject obj)
		{
			Device device = enGameForm.Device.D3DDevice;

			if (obj.Owner.StartingFace != lastFaceID)
			{
				lastFaceID = obj.Owner.StartingFace;
				device.SetTexture(0, textures[lastFaceID].D3DTexture);
			}

			// like the progress bar, we want this in local face coordinates, with rotation to account for the cube rotation ga-ga
			Vector3 position = new Vector3(obj.Position.X, obj.ModelInstance.Model.Height + 1.0f, obj.Position.Z);
			// Applied first, so the tag spins about its own vertical axis before being lifted to
			// Model.Height plus one above the object and carried onto its cube face.
			Matrix rotation = Matrix.RotationY(obj.OwnerTagRotation);
			Matrix transform = Matrix.Multiply(rotation, Matrix.Multiply(Matrix.Translation(position), obj.CubeFace.FaceToWorldTransform));

			// The whole object-to-screen chain is packed into the View transform, the tag's
			// transform followed by the camera's combined matrix.
			device.Transform.View = Matrix.Multiply(transform, enGameForm.Device.CurrentContext.Camera.CombinedMatrix);	
			device.DrawPrimitives(PrimitiveType.TriangleFan, 0, 2);
		}

		public void EndRender()
		{
			Device device = enGameForm.Device.D3DDevice;
			// Puts back counter-clockwise culling, which BeginRender switched off so both sides of
			// the tag show.
			device.RenderState.CullMode = Cull.CounterClockwise;
		}

		protected override void Dispose(bool disposing)
		{
			// Textures are released only on an explicit dispose; the vertex buffer below is
			// disposed on both paths.
			if (disposing)
			{
				// dispose relevant stuff
				for (int i = 0; i < textures.Length; i++)
				{
					enHelpers.SafeRelease(textures[i]);
					textures[i] = null;
				}
			}

			enHelpers.SafeDispose(vb);
			vb = null;

			base.Dispose (disposing);
		}
	}
}
