/*
 * Loads a sound into a DirectSound buffer with frequency, pan, notify and volume control, then
 * clones it into as many buffers as the enSoundID asks for so several copies can play at once.
 * Play starts the first idle clone at a distance-based volume; Stop halts every clone that is
 * playing.
 */
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectSound;

namespace X3D {
	// Resource class for sounds
	public class enSound : enResource {
        // member variables
        Microsoft.DirectX.DirectSound.SecondaryBuffer   original;
		SecondaryBuffer[]                   buffers = null;
        public SecondaryBuffer[]  secondaryBuffers() {
            return buffers; 
        }

		// constructor
		public enSound(enSoundID resID) : base(enResourceType.Sound, resID) {}

		internal override void Load(System.IO.Stream stream) {
			BufferDescription	desc = new BufferDescription();
            desc.ControlFrequency = true;
            desc.ControlPan = true;
            desc.ControlPositionNotify = true;
            desc.ControlVolume = true;
            // Only the clones in buffers are played; the original is kept just to clone from and
            // is disposed in Unload.
            original = new SecondaryBuffer(stream, desc, enGameForm.SoundDevice.DirectSoundDevice);
            buffers = new SecondaryBuffer[((enSoundID)ResourceID).NumBuffers];
            for (int i = 0; i < buffers.Length; i++) {
                buffers[i] = original.Clone(enGameForm.SoundDevice.DirectSoundDevice);
            }
			base.Load(stream);
		}

        internal override void Unload() {
            foreach (SecondaryBuffer buffer in buffers) {
                buffer.Dispose();
            }
            original.Dispose();
            base.Unload();
        }

        public void Play(Vector3 unitPosition) {
            enCamera c = enGameForm.Device.CurrentContext.Camera;
            // find position of player 
            Vector3 v = Vector3.Subtract(c.Position, unitPosition);
            // attenuate based on distance
            float distance = v.Length(); 
            // don't bother playing unless we're closer than 250.
            if (distance < 250) {
                // If every clone is already playing, the call plays nothing.
                foreach (SecondaryBuffer buffer in buffers) {
                    if (!buffer.Status.Playing) {
                        // Volume is in hundredths of a decibel with 0 as full: distance 75 gives
                        // 0, 150 gives -2500, 240 gives -5500, and anything under 75 comes out
                        // positive and is clamped to 0.
                        int att = (int)(distance / 300 * -10000) + 2500;
                        att = att > 0 ? 0 : att;
                        buffer.Volume = att;
						BufferPlayFlags flags = 0;
						if (((enSoundID)ResourceID).Loop) {
							flags = BufferPlayFlags.Looping;
						}
                        buffer.Play(0, flags);
						return;
                    }
                }
            }
        }

        public void Stop() {
            foreach (SecondaryBuffer buffer in buffers) {
                if (buffer.Status.Playing) {
                    buffer.Stop();
                }
            }
        }

	}
}
