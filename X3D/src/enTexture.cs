/*
 * Creates a Direct3D texture from the file stream in the managed pool, with the usage taken from
 * its enTextureID, and disposes it on Unload.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D
{
	// Resource class for Textures
	public class enTexture : enResource {		
        // member variables
		private		Texture		texture = null;

		// constructor
		public enTexture(enTextureID resID) : base(enResourceType.Texture, resID) {}

		// resource loading
		internal override void Load(System.IO.Stream stream) {
			texture = Texture.FromStream(enGameForm.Device.D3DDevice, stream, 
				((enTextureID)ResourceID).Usage, Pool.Managed);
			base.Load(stream);
		}

		// resource unload
		internal override void Unload() {
			base.Unload();
			// base.Unload raises Unloaded first, so its handlers still see the texture before it
			// is disposed.
			enHelpers.SafeDispose(texture);
			texture = null;
		}
        // properties
        public Texture D3DTexture {
            get { return texture; }
        }

	}
}
