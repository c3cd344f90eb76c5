/*
 * Shared holder for the active camera, which stays null until it is assigned.
 */
namespace X3D {

	public class enContext
	{
		#region Fields

		enCamera camera = null;

		#endregion

		#region Constructors

		public enContext()
		{
		}
		
		#endregion

		#region Properties

		public enCamera Camera
		{
			get { return camera; }
			set { camera = value; }
		}
		

		#endregion
	}
}
