/*
 * Defines plain value types for spheres and planes. enPlane.Normalize divides both the normal and
 * the distance by the normal's length, so the plane keeps its position: normal (0,3,0) with
 * distance 6 becomes (0,1,0) with 2.
 */
using Microsoft.DirectX;

namespace X3D
{
	#region enSphere
	public struct enSphere
	{
		// members
		public Vector3 Center;
		public float Radius;


		// methods
		public enSphere(Vector3 center, float radius)
		{
			this.Center = center;
			this.Radius = radius;
		}
	}
	#endregion

	#region enPlane
	public struct enPlane
	{
		// members
		public Vector3 Normal;
		public float Distance;

		
		// methods
		public enPlane(Vector3 normal, float distance)
		{
			this.Normal = normal;
			this.Distance = distance;
		}

		public void Normalize()
		{
			float length = Normal.Length();

			Distance /= length;
			Normal.Scale(1 / length);
		}

		public Microsoft.DirectX.Plane ToDirectXPlane()
		{
			// The constructor takes a, b, c, d in that order, so Distance becomes the plane's d
			// term.
			return new Microsoft.DirectX.Plane(Normal.X, Normal.Y, 
				Normal.Z, Distance);
		}
	}
	#endregion
}
