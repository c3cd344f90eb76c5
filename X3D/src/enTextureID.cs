/*
 * Texture ID whose usage flags join directory and filename in equality and ordering, so one file
 * loaded with two usages gives two cached textures.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D {
	public class enTextureID : enResourceID {
		// member variables
		public Usage			usage = 0;

		// constructor
		public enTextureID(string directory, string filename) : base(directory, filename) {}
		public enTextureID(string directory, string filename, Usage usage) : base(directory, filename) {
			this.usage = usage;
		}

        // properties
        public Usage Usage {
            get { return usage; }
        }

		// only works within same subclass
		public override int CompareTo(object obj) {
			int result = base.CompareTo(obj);
			if (result == 0) {
				result = ((uint)usage).CompareTo((uint)((enTextureID)obj).usage);
			}
			return result;
		}

        public override bool Equals(object obj) {
            if (!base.Equals(obj)) {
				return false;
			}
            return usage == ((enTextureID)obj).usage;
        }

        /// <summary>
        /// Hashing the path alone stays consistent with Equals: IDs differing only in usage share a
        /// bucket but are not equal.
        /// </summary>
        public override int GetHashCode() {
            return base.GetHashCode();
        }
	}
}
