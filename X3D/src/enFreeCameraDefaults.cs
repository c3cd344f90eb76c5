using System;
using Microsoft.DirectX;

namespace X3D
{
	public partial class enFreeCamera : enCamera
	{
		/// <summary>
		/// Not inverted, sensitivity 1 and 10 units a second, looking down +Z from the origin.
		/// </summary>
		public enFreeCamera()
		{
			mouseSensitivity = 1.0f;
			speed = 10.0f;
			RecalculateMembers();
		}
	}
}
