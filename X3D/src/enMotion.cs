/*
 * Loads one key-framed motion: its name and total duration, the start time of each frame, and a
 * full vertex buffer per frame, whose 32-byte position-normal-texcoord layout matches each stream
 * of the vertex declaration enModel builds. The parent model and motion name come from the
 * enMotionID that enModel.LoadMotion creates.
 */
using System.IO;
using System.Text;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D {
	// a class to hold the resource (the real motion object holds state)
	public class enMotion : enResource {		
		// member variables
		private string						name = null;
		private	float						duration = 0;
		private float[]						frameTimes = null;
		private VertexBuffer[]				frames = null;
		private float[]						frameDurations = null;

		// properties
		public enModel Parent {
			get { return ((enMotionID)ResourceID).Parent; }
		}

		public string Name {
			get { return name; }
		}

		public float Duration {
			get { return duration; }
		}

		public VertexBuffer[] Frames {
			get { return frames; }
		}

		public float[] FrameTimes {
			get { return frameTimes; }
		}

		public float[] FrameDurations {
			get { return frameDurations; }
		}

		// constructor
		public enMotion(enMotionID resID) : base(enResourceType.Motion, resID) {}

		internal override void Load(Stream stream) {
			BinaryReader reader = new BinaryReader(stream, Encoding.ASCII);
			// name and duration of motion
			name = reader.ReadString();
			duration = reader.ReadSingle();
			// number of frames
			int numFrames = reader.ReadInt32();
			// load the array of frame times
			frameTimes = new float[numFrames];
			for (int i = 0; i < numFrames; i++) {
				frameTimes[i] = reader.ReadSingle();
			}
			// also compute the durations for each frame
			frameDurations = new float[numFrames];
			// Each frame lasts until the next one starts; for example times 0, 0.5 and 1.2 give
			// durations 0.5 and 0.7.
			for (int i = 0; i < numFrames - 1; i++) {
				frameDurations[i] = frameTimes[i + 1] - frameTimes[i];
			}
			// The last frame runs to the end of the motion, so with duration 2 it gets 0.8; a file
			// must hold at least one frame or this index becomes -1.
			frameDurations[numFrames - 1] = duration - frameTimes[numFrames - 1];

			// load each frame
			frames = new VertexBuffer[numFrames];
			for (int i = 0; i < numFrames; i++) {
				// number of vertices in this frame
				int numVertices = reader.ReadInt32();
				frames[i] = new VertexBuffer(typeof(CustomVertex.PositionNormalTextured), numVertices, 
					enGameForm.Device.D3DDevice, 0, CustomVertex.PositionNormalTextured.Format, Pool.Managed);
				CustomVertex.PositionNormalTextured[] vtx = (CustomVertex.PositionNormalTextured[])
					frames[i].Lock(0, 0);
				try {
					// Eight floats per vertex in file order: position, normal, then texture u and
					// v.
					for (int j = 0; j < numVertices; j++) {
						vtx[j].X = reader.ReadSingle();
						vtx[j].Y = reader.ReadSingle();
						vtx[j].Z = reader.ReadSingle();
						vtx[j].Nx = reader.ReadSingle();
						vtx[j].Ny = reader.ReadSingle();
						vtx[j].Nz = reader.ReadSingle();
						vtx[j].Tu = reader.ReadSingle();
						vtx[j].Tv = reader.ReadSingle();
					}
				}
				finally {
					// Unlocking in finally means a short file that makes ReadSingle throw never
					// leaves the buffer locked.
					frames[i].Unlock();
				}
			}
			base.Load(stream);
		}

		internal override void Unload() {
			base.Unload();
			if (frames != null) {
				foreach (VertexBuffer vb in frames) {
					vb.Dispose();
				}
				frames = null;
				frameTimes = null;
			}
		}
	}
}
