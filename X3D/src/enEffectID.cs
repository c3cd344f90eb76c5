/*
 * Identifies an effect file plus the shader flags and effect pool used to compile it; flags take
 * part in equality and ordering, the pool does not.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D {
	// effect resource id
	public class enEffectID : enResourceID {
		// member variables
		private ShaderFlags		shaderFlags = 0;
		/// <summary>
		/// Read when each ID is constructed, so the game-wide pool is the default for every
		/// two-argument ID.
		/// </summary>
		private EffectPool		effectPool = enGameForm.EffectPool.D3DEffectPool;
        
		// constructor
		public enEffectID(string directory, string filename) : base(directory, filename) {}
		public enEffectID(string directory, string filename, EffectPool effectPool) : this(directory, filename) {
			this.effectPool = effectPool;
		}
        public enEffectID(string directory, string filename, EffectPool effectPool, ShaderFlags shaderFlags) : 
			this(directory, filename, effectPool) {
            this.shaderFlags |= shaderFlags;
        }

		// only works within same subclass
		public override int CompareTo(object obj) {
			int result = base.CompareTo(obj);
			if (result == 0) {
				result = ((uint)shaderFlags).CompareTo((uint)((enEffectID)obj).shaderFlags);
			}
			return result;
		}

        public override bool Equals(object obj) {
            if (!base.Equals(obj)) {
				return false;
			}
            // The pool is ignored here, so the resource table hands back a cached effect for an ID
            // that differs only in its pool.
            return shaderFlags == ((enEffectID)obj).shaderFlags;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        // properties
        public EffectPool EffectPool {
            get { return effectPool;  }
        }
        public ShaderFlags ShaderFlags {
            get { return shaderFlags; }
        }

	}
}
