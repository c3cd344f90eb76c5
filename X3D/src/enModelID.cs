/*
 * Model file ID: equality comes solely from directory and filename.
 */
namespace X3D
{
	// model resource id
	public class enModelID : enResourceID {
        public enModelID(string directory, string filename) : base(directory, filename) {}
	}
}
