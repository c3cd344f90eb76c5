using System;
using Microsoft.DirectX;

namespace X3D
{
	public partial class enOrbitCamera : enCamera
	{
		/// <summary>
		/// Not inverted, sensitivity 1 and an orbit radius of 1. RecalculateMembers needs a
		/// position off the origin, so it first runs when the owner moves or turns the camera.
		/// </summary>
		public enOrbitCamera()
		{
			mouseSensitivity = 1.0f;
			speed = 1.0f;
		}
	}
}
