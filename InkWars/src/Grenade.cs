//	FILE:	Grenade.cs
//	DESC:	Launching a grenade of the grenade particle system.

using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	public partial class GrenadeParticleSystem
	{
		private partial class Grenade
		{
			// Flight speed in units per second
			private const float SPEED = 20.0f;

			/// <summary>
			/// Flies from start to end (both in cubeFace coordinates) in a straight line, tumbling.
			/// </summary>
			public Grenade(CubeFace cubeFace, Vector3 start, Vector3 end, enModel model, enMotion motion)
			{
				this.cubeFace = cubeFace;
				endInFaceCoordinates = end;
				startTime = enGameForm.CurrentGameMode.CurrentTime;

				Position = Vector3.TransformCoordinate(start, cubeFace.FaceToWorldTransform);
				End = Vector3.TransformCoordinate(end, cubeFace.FaceToWorldTransform);
				Velocity = Vector3.Scale(Vector3.Normalize(End - Position), SPEED * enGameForm.CurrentGameMode.TimeStep);
				// radians per update about X, Y and Z
				angularVelocities = Vector3.Scale(new Vector3(3.0f, 2.0f, 1.0f), enGameForm.CurrentGameMode.TimeStep);

				ModelInstance = new enModelInstance(model, startTime);
				ModelInstance.PlayMotion(motion, startTime, false);
				ModelInstance.WorldTransform = Matrix.Translation(Position);
			}
		}
	}
}
