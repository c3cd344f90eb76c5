/*
 * Keeps a left-handed look-at camera and perspective projection, rebuilding the view matrix, the
 * view-projection product and the world clip planes only when a setter has marked them dirty.
 * Position, Target, Up and SetFrustum set the matrixDirty flag, and CalculateViewMatrix or the
 * CombinedMatrix getter clears it. CheckVisibility reads worldClipPlanes as they were last
 * computed, so the matrices must be refreshed before culling.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D {

	public partial class enCamera
	{
		#region Enums

		public enum Visibility
		{
			OutsideFrustum,
			IntersectsFrustum,
			InsideFrustum
		}

		private enum Planes
		{
			Left,
			Right,
			Top,
			Bottom,
			Near,
			Far,
			NumPlanes
		};

		#endregion

		#region Fields

		/// <summary>
		/// Starts true so the first CalculateViewMatrix call builds the matrices even if no setter
		/// has run.
		/// </summary>
		bool matrixDirty = true;
		Vector3 position = new Vector3( 0f, 0f, 0f );
		Vector3 target = new Vector3( 0f, 0f, 0f );
		Vector3 up = new Vector3( 0f, 0f, 0f );
		
		float nearClip;
		float farClip;
		float fov;
		float aspectRatio;

		Matrix viewMatrix;
		Matrix projMatrix;
		Matrix combinedMatrix;

		enPlane[] worldClipPlanes = new enPlane[(int)Planes.NumPlanes];
		
		#endregion

		#region Properties

		public Vector3 Position
		{
			get { return position; }
			set 
			{
				// Comparing first means that assigning an unchanged vector does not force the
				// matrices and clip planes to be rebuilt.
				if ( position != value )
				{
					position = value;
					matrixDirty = true;
				}
			}
		}
		
		public Vector3 Target
		{
			get { return target; }
			set 
			{
				if ( target != value )
				{
					target = value;
					matrixDirty = true;
				}
			}
		}
		
		public Vector3 Up
		{
			get { return up; }
			set 
			{
				if ( up != value )
				{
					up = value;
					matrixDirty = true;
				}
			}
		}

		public void GetFrustum( out float nearClip, out float farClip, out float fieldOfView, out float aspectRatio )
		{
			nearClip		= this.nearClip;
			farClip			= this.farClip;
			fieldOfView		= fov;
			aspectRatio		= this.aspectRatio;
		}

		public void SetFrustum( float nearClip, float farClip, float fieldOfView, float aspectRatio )
		{
			this.nearClip		= nearClip;
			this.farClip		= farClip;
			this.fov			= fieldOfView;
			this.aspectRatio	= aspectRatio;

            // PerspectiveFovLH takes the field of view in radians; the projection is built at
            // once, but the combined matrix waits for the dirty flag.
            projMatrix = Matrix.PerspectiveFovLH( fieldOfView, aspectRatio, nearClip, farClip );
			matrixDirty	= true;
		}

		public Matrix ViewTransform
		{
			get { return viewMatrix; }
		}

		public Matrix ProjectionTransform
		{
			get { return projMatrix; }
		}

		public Matrix CombinedMatrix
		{
			get
			{
				// Refreshing here keeps the combined matrix current, whereas ViewTransform returns
				// the view matrix without checking the dirty flag.
				CalculateViewMatrix();
				return combinedMatrix;
			}
		}
		
		#endregion

		#region Methods

		public void CalculateViewMatrix()
		{
			if ( matrixDirty )
			{
                viewMatrix = Matrix.LookAtLH( position, target, up );

                // View is applied before projection, so the product maps world space straight to
                // clip space, and the clip planes are taken from it.
                combinedMatrix = Matrix.Multiply( viewMatrix, projMatrix );

				CalculateWorldClipPlanes();

				matrixDirty = false;
			}
		}


		/// <summary>
		/// Planes are tested in enum order, and an Outside result returns at once even after an
		/// earlier plane found an intersection. With radius 3, a distance of -5 is Outside and a
		/// distance of 2 is Intersects.
		/// </summary>
		public enCamera.Visibility CheckVisibility( enSphere sphere )
		{
			enCamera.Visibility visibility = enCamera.Visibility.InsideFrustum;

			// Check each plane of the frustum except the far plane.
			for ( int i = 0; i < (int)Planes.Far; i++ )
			{
				// Signed distance from the sphere centre to the plane; a positive value lies on
				// the side of the normal.
				float distance = Vector3.Dot( worldClipPlanes[i].Normal, sphere.Center ) + worldClipPlanes[i].Distance;

				// Sphere is entirely behind the plane. Therefore it must be
				// outside the frustum.
				if ( distance < -sphere.Radius )
				{
					return enCamera.Visibility.OutsideFrustum;
				}

				// Sphere is half-in, half-out of frustum
				if ( Math.Abs( distance ) < sphere.Radius )
				{
					visibility = enCamera.Visibility.IntersectsFrustum;
				}
			}

			return visibility;
		}

		#endregion

		#region Private Methods

        private void CalculateWorldClipPlanes()
		{
			CalculateClipPlanes( combinedMatrix, worldClipPlanes );
		}
		
		#endregion
		

	}

}
