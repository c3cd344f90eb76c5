namespace X3D
{
	// motion resource id
	public class enMotionID : enResourceID {
		// member variables inside resource id
		public readonly enModel Parent;
		public readonly string Name;
		// constructor
		internal enMotionID(enModel parent, string name, string directory, string filename) 
			: base(directory, filename) { 
			// Parent is not part of equality, so two models that name the same motion file share
			// one motion resource.
			Parent = parent;
			Name = name;
		}
	}
}
