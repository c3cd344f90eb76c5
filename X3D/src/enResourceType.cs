using System.IO ;
using System.Windows.Forms ;

namespace X3D
{
	/// <summary>
	/// All the resources supported and reported / handled by resource manager
	/// </summary>
	public enum enResourceType
	{
		Stream = 0,	// generic stream
		Texture, // texture
		Model, // 3d model
		Motion, // 3d model's motion information
		Effect, // FX file
		Sound, // s_sound / music
		/// <summary>
		/// Count of the types listed above; it must stay last.
		/// </summary>
		NumTypes
	} ;

}
