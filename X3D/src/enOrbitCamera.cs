/*
 * Implements a camera that circles the origin. MoveLR and MoveUD each set a single angle for one
 * step and zero the other. RecalculateMembers then rotates the position, first around Up and then
 * around the left axis, re-derives Up, and rescales the position to length speed. JumpFace snaps
 * the camera onto one of six axis-aligned positions. GetActiveSide maps a position back to the
 * same face number by its dominant axis.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D
{
	public partial class enOrbitCamera : enCamera
	{
		public enOrbitCamera(bool inverted)
			: this()
		{	
			this.inverted = inverted;
		}
		public enOrbitCamera(bool inverted, float mouseSensitivity)
			: this()
		{
			this.inverted = inverted;
			this.mouseSensitivity = mouseSensitivity;
		}

		
		public bool Inverted				{ get { return inverted; }				set { inverted = value; } }
		public float MouseSensitivity		{ get { return mouseSensitivity; }		set { mouseSensitivity = value; } }
		public float Speed					{ get { return speed; }					set { speed = value; } }


		// call this once a frame
		public void Update()
		{
			Vector3 v = new Vector3(0, 0, 0);
			
			if(lastTick > 0)
			{			
				// normalize the pos direction vector
				v.Normalize();

				// move
				v.Scale(speed * (unchecked((uint)System.Environment.TickCount - lastTick) * 0.001f));
			}
			
			lastTick = unchecked((uint)System.Environment.TickCount);
		}

		
		public void MoveLR(int delta)
		{
			// Each call replaces the angle rather than adding to it, so every delta is applied as
			// one incremental rotation; zeroing angleX keeps the pitch step from being applied
			// again.
			angleY = mouseSensitivity * (delta * 0.017453292f);
			angleX = 0;
			RecalculateMembers();
		}
		public void MoveUD(int delta)
		{
			if(!inverted)
				delta *= -1;

			angleX = mouseSensitivity * (delta * 0.017453292f);
			angleY = 0;

			RecalculateMembers();
		}
		public void JumpFace(int face)
		{
			// Faces map to axes as 1 -Z, 2 -X, 3 +Z, 4 +X, 5 -Y, 6 +Y, matching GetActiveSide. The
			// Y faces use a Z up vector because a Y up vector would be parallel to the view.
			// MoveUD(0) rotates by zero and only rescales the position and rebuilds the axes.
			switch(face)
			{
				case 6:
					Position = new Vector3(0, 1, 0);
					Up = new Vector3(0, 0, 1);
					MoveUD(0);
					break;

				case 3:
					Position = new Vector3(0, 0, 1);
					Up = new Vector3(0, 1, 0);
					MoveUD(0);
					break;

				case 2:
					Position = new Vector3(-1, 0, 0);
					Up = new Vector3(0, 1, 0);
					MoveUD(0);
					break;

				case 1:
					Position = new Vector3(0, 0, -1);
					Up = new Vector3(0, 1, 0);
					MoveUD(0);
					break;

				case 4:
					Position = new Vector3(1, 0, 0);
					Up = new Vector3(0, 1, 0);
					MoveUD(0);
					break;

				case 5:
					Position = new Vector3(0, -1, 0);
					Up = new Vector3(0, 0, -1);
					MoveUD(0);
					break;
			}
		}

		public int GetActiveSide()
		{
			float x = Math.Abs(Position.X);
			float y = Math.Abs(Position.Y);
			float z = Math.Abs(Position.Z);
			// The largest absolute coordinate wins, and ties go to X, then Z. For example, (0.5,
			// -0.2, -0.7) has Z dominant and negative, so it returns 1.
			if(x >= y && x >= z)
			{
				if(Position.X > 0)
					return 4;
				else
					return 2;
			}
			else if(z >= y && z >= x)
			{
				if(Position.Z > 0)
					return 3;
				else
					return 1;
			}
			else if(y >= x && y >= z)
			{
				if(Position.Y > 0)
					return 6;
				else
					return 5;
			}

			// Only reached when a coordinate is NaN, since every comparison then fails.
			return 1;
		}

		public void CalculateRotationFromCurrentTarget()
		{
			Vector3 look = Target - Position;
			Vector3 lookXZ = new Vector3(look.X, 0, look.Z);

			look.Normalize();
			lookXZ.Normalize();

			rotation.X = -(float)Math.Acos(Vector3.Dot(lookXZ, look));

			// check looking up/down
			if(look.Y > 0)
				rotation.X *= -1;

			look = new Vector3(0, 0, 1);

			rotation.Y = (float)Math.Acos(Vector3.Dot(lookXZ, look));
			if(lookXZ.X < 0)
				rotation.Y *= -1;
			
			RecalculateMembers();
		}
		private void RecalculateMembers()
		{
			// Normalizing first makes the final scale set the distance from the origin to exactly
			// speed.
			this.Position = Vector3.Normalize(Position);
			Matrix matRot = Matrix.RotationAxis(Up, angleY);
			this.Position = Vector3.TransformCoordinate(Position, matRot);
			forward = Vector3.Subtract(Target, Position);
			left = Vector3.Cross(forward, Up);
			Matrix matRot2 = Matrix.RotationAxis(left, angleX);
			this.Position = Vector3.TransformCoordinate(Position, matRot2);
			forward = Vector3.Subtract(Target, Position);
			// Up is rebuilt from left and forward so that the three axes stay perpendicular after
			// the pitch rotation.
			Up = Vector3.Cross(left, forward);
			Position = Vector3.Scale(Position, speed);
		}
		

		private bool inverted;
		private float mouseSensitivity;
		private float speed;
		private float angleX, angleY;
		private Vector3 forward, left, rotation;
		private uint lastTick;
	}
}
