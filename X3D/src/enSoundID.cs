/*
 * Sound ID carrying a usage, a clone count and a looping flag; only usage joins directory and
 * filename in equality and ordering.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D {
	// sound resource id
	public class enSoundID : enResourceID {
		// member variables
		public Usage			usage = 0;
        /// <summary>
        /// Read by enSound.Load as the number of cloned buffers, so it caps how many copies play at
        /// once.
        /// </summary>
        public int numBuffers = 1;
        public bool loop = false;
        
        // constructor
		public enSoundID(string directory, string filename, int numBuffers, bool loop) : base(directory, filename) {
            this.numBuffers = numBuffers;
            this.loop = loop;
        }

        public enSoundID(string directory, string filename, int numBuffers) : base(directory, filename) {
            this.numBuffers = numBuffers;
        }

        /// <summary>
        /// This form leaves one buffer and no looping.
        /// </summary>
        public enSoundID(string directory, string filename, Usage usage) : base(directory, filename) {
			this.usage = usage;
		}

        // properties
        public Usage Usage {
            get { return usage; }
        }
        public int NumBuffers {
            get { return numBuffers; }
        }
        public bool Loop {
            get { return loop; }
        }

		// only works within same subclass
		public override int CompareTo(object obj) {
			int result = base.CompareTo(obj);
			if (result == 0) {
				result = ((uint)usage).CompareTo((uint)((enSoundID)obj).usage);
			}
			return result;
		}

        public override bool Equals(object obj) {
            if (!base.Equals(obj)) {
				return false;
			}
            // numBuffers and loop are ignored, so a second request for the same file and usage
            // returns the cached sound with its first settings.
            return usage == ((enSoundID)obj).usage;
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }
	}
}
