//	FILE:	TearGasCloud.cs
//	DESC:	Creation of a tear gas cloud.

using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	public partial class TearGasParticleSystem
	{
		/// <summary>
		/// A cloud around center (in cubeFace coordinates, raised by the cloud radius) that lasts
		/// TearGasDuration seconds. Center is kept on the face plane, where the units stand, for the
		/// Unit.IsAffectedByTearGas test.
		/// </summary>
		public TearGasParticleSystem(CubeFace cubeFace, Vector3 center)
		{
			this.cubeFace = cubeFace;
			this.center = new Vector3(center.X, 0.0f, center.Z);
			centerInWorldCoordinates = Vector3.TransformCoordinate(center, cubeFace.FaceToWorldTransform);
			startTime = enGameForm.CurrentGameMode.CurrentTime;

			InitializeDeviceObject(enGameForm.Device);
			cubeFace.AddGasCloud(this);
		}
	}
}
