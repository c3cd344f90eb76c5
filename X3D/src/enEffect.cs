/*
 * Wraps a compiled Direct3D effect as a reloadable resource: Load compiles it from the file stream
 * with the flags and pool carried by its enEffectID, and Unload disposes it together with the
 * vertex declaration that enModel attaches to its default effect when Loaded fires.
 */
using System;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D {
	// Resource class for Effects
	public class enEffect : enResource {      
        // member variables
		private Effect			effect = null;
		public VertexDeclaration VertexDeclaration = null;

		// constructor
		public enEffect(enEffectID resID) : base(enResourceType.Effect, resID) {}

		// resource loading
		internal override void Load(Stream stream) {
			string compilationErrors = null;
            effect = Effect.FromStream(enGameForm.Device.D3DDevice, stream, null, null, null, 
				((enEffectID)ResourceID).ShaderFlags, ((enEffectID)ResourceID).EffectPool, 
				out compilationErrors);
			// On a null effect the compiler text is appended, logged and thrown, so base.Load is
			// skipped and Loaded never fires.
			if (effect == null) {
				string errMsg = "Error creating Effect";
				if (compilationErrors != null) {
					errMsg += ":\r\n" + compilationErrors;
				}
				enMessageLog.WriteError(errMsg, null);
				throw new Exception(errMsg);
			}
			base.Load(stream);
		}

		// resource unload
		internal override void Unload() {
			base.Unload();
			enHelpers.SafeDispose(effect);
			effect = null;
			enHelpers.SafeDispose(VertexDeclaration);
			VertexDeclaration = null;
		}

        // properties
        public Effect D3DEffect {
            get { return effect; }
        }

	}
}
