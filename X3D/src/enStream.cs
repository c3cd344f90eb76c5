/*
 * Reads a whole file into memory and serves it as a read-only MemoryStream that all holders of the
 * resource share.
 */
using System.IO;
using System.Text;
using System.Drawing.Imaging;

namespace X3D
{
	// Resource class which wraps a stream
	public class enStream : enResource {
		// member variables
		private MemoryStream stream = null;
		public MemoryStream Stream {
			get {
				if (stream != null) {
					// Rewinding on every get lets each caller read from the start, though callers
					// still share one position.
					stream.Position = 0;
				}
				return stream; 
			}
		}	

		// constructor
		public enStream(enStreamID resID) : base(enResourceType.Stream, resID) {}

		internal override void Load(Stream stream) {
			using (BinaryReader reader = new BinaryReader(stream, Encoding.ASCII)) {
				byte[] buffer = reader.ReadBytes((int)stream.Length);
				this.stream = new MemoryStream(buffer, 0, buffer.Length, false, true);
			}
		}

		internal override void Unload() {
			if (stream != null) {
				stream.Close();
				stream = null;
			}
		}
	}
}
