using System;
using Microsoft.DirectX;

namespace X3D {

	public partial class enCamera
	{
		#region Constructors

		/// <summary>
		/// Starts with Y up and a 45 degree, 4:3 frustum clipping from 1 to 1000.
		/// </summary>
		public enCamera()
		{
			up = new Vector3( 0f, 1f, 0f );
			SetFrustum( 1.0f, 1000.0f, (float)Math.PI / 4.0f, 4.0f / 3.0f );
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Takes the frustum planes from the rows of the view-projection matrix: a point v is inside
		/// when -w <= x <= w, -w <= y <= w and 0 <= z <= w, with (x, y, z, w) = v * combined. Each
		/// plane is normalized and faces inward.
		/// </summary>
		private static void CalculateClipPlanes( Matrix m, enPlane[] planes )
		{
			planes[(int)Planes.Left]	= new enPlane( new Vector3( m.M14 + m.M11, m.M24 + m.M21, m.M34 + m.M31 ), m.M44 + m.M41 );
			planes[(int)Planes.Right]	= new enPlane( new Vector3( m.M14 - m.M11, m.M24 - m.M21, m.M34 - m.M31 ), m.M44 - m.M41 );
			planes[(int)Planes.Top]		= new enPlane( new Vector3( m.M14 - m.M12, m.M24 - m.M22, m.M34 - m.M32 ), m.M44 - m.M42 );
			planes[(int)Planes.Bottom]	= new enPlane( new Vector3( m.M14 + m.M12, m.M24 + m.M22, m.M34 + m.M32 ), m.M44 + m.M42 );
			planes[(int)Planes.Near]	= new enPlane( new Vector3( m.M13, m.M23, m.M33 ), m.M43 );
			planes[(int)Planes.Far]		= new enPlane( new Vector3( m.M14 - m.M13, m.M24 - m.M23, m.M34 - m.M33 ), m.M44 - m.M43 );

			for ( int i = 0; i < (int)Planes.NumPlanes; i++ )
				planes[i].Normalize();
		}

		#endregion
	}

}
