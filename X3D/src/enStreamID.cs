namespace X3D
{
	// none of these resource ids have member variables, 
	// so there's no compare function.
	public class enStreamID : enResourceID {
        public enStreamID(string directory, string filename) : base(directory, filename) {}
	}
}
