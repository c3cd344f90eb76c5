/*
 * Implements a fly-through camera driven by held movement keys and mouse deltas. The Move* setters
 * set or clear bits in a button mask, and LookLR/LookUD accumulate yaw and pitch. Each call to
 * RecalculateMembers rebuilds the forward and left vectors from that rotation and places Target
 * one forward step ahead of Position. Update, called once per frame, turns the held buttons into a
 * direction and moves by speed times the seconds since the previous call.
 */
using System;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D
{
	public partial class enFreeCamera : enCamera
	{	
		[Flags]
		private enum Buttons 
		{
			Forward		= 0x00000001,
			Backward	= 0x00000002,
			Left		= 0x00000004,
			Right		= 0x00000008,
			Up			= 0x00000010,
			Down		= 0x00000020,
		};

		public enFreeCamera(bool inverted)
			: this()
		{	
			this.inverted = inverted;
		}
		public enFreeCamera(bool inverted, float mouseSensitivity)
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
			float y;
			
			// Restoring Y around the add keeps forward and backward motion horizontal, so looking
			// up or down does not make the camera climb; vertical motion comes only from Up and
			// Down.
			if((buttons & Buttons.Forward) > 0)
			{
				y = v.Y;
				v.Add(forward);
				v.Y = y;
			}
			if((buttons & Buttons.Left) > 0)
				v.Add(left);
			if((buttons & Buttons.Backward) > 0)
			{
				y = v.Y;
				v.Subtract(forward);
				v.Y = y;
			}
			if((buttons & Buttons.Right) > 0)
				v.Subtract(left);
			if((buttons & Buttons.Down) > 0)
				v.Y -= speed;
			if((buttons & Buttons.Up) > 0)
				v.Y += speed;

			// lastTick is zero until the first Update, so that call only records the time. Elapsed
			// milliseconds use unchecked uint subtraction, so a TickCount wraparound still gives a
			// small positive gap. For example, speed 10 with 50 ms elapsed moves 10 * 0.05 = 0.5
			// units.
			if(lastTick > 0)
			{			
				// normalize the pos direction vector
				v.Normalize();

				// move
				v.Scale(speed * (unchecked((uint)System.Environment.TickCount - lastTick) * 0.001f));

				// move the eye now
				this.Position = Vector3.Add(this.Position, v);

				// move the target now
				this.Target = Vector3.Add(this.Position, forward);
			}
			
			lastTick = unchecked((uint)System.Environment.TickCount);
		}

		
		public bool MoveForward		{ set { if(value) buttons |= Buttons.Forward; else buttons &= ~Buttons.Forward; } }
		public bool MoveBackward	{ set { if(value) buttons |= Buttons.Backward; else buttons &= ~Buttons.Backward; } }
		public bool MoveLeft		{ set { if(value) buttons |= Buttons.Left; else buttons &= ~Buttons.Left; } }
		public bool MoveRight		{ set { if(value) buttons |= Buttons.Right; else buttons &= ~Buttons.Right; } }
		public bool MoveUp			{ set { if(value) buttons |= Buttons.Up; else buttons &= ~Buttons.Up; } }
		public bool MoveDown		{ set { if(value) buttons |= Buttons.Down; else buttons &= ~Buttons.Down; } }	

		public void LookLR(int delta)
		{
			// The factor converts degrees to radians (pi/180), so a delta of 10 with sensitivity 1
			// adds about 0.1745 radians of yaw.
			rotation.Y += mouseSensitivity * (delta * 0.017453292f);
			RecalculateMembers();
		}
		public void LookUD(int delta)
		{
			// Without inversion the delta is negated, so a positive delta lowers the pitch.
			if(!inverted)
				delta *= -1;

			rotation.X += mouseSensitivity * (delta * 0.017453292f);

			// clamp it to 90 degrees
			if(rotation.X > (float)Math.PI / 2.0f)
				rotation.X = (float)Math.PI / 2.0f;
			else if(rotation.X < (float)-Math.PI / 2.0f)
				rotation.X = (float)-Math.PI / 2.0f;

			RecalculateMembers();
		}

		public void CalculateRotationFromCurrentTarget()
		{
			// Pitch is the angle between the look vector and its XZ projection, negated when
			// looking up. Yaw is the angle of that projection from +Z, negated when X is negative.
			Vector3 look = Target - Position;
			Vector3 lookXZ = new Vector3(look.X, 0, look.Z);

			look.Normalize();
			lookXZ.Normalize();

			rotation.X = (float)-Math.Acos(Vector3.Dot(lookXZ, look));

			// check looking up/down
			if(look.Y > 0)
				rotation.X *= -1;

			look = new Vector3(0, 0, 1);

			rotation.Y = (float)Math.Acos(Vector3.Dot(lookXZ, look));
			if(lookXZ.X < 0)
				rotation.Y *= -1;
			
			RecalculateMembers();
		}

		/// <summary>
		/// forward and left are scaled by the current speed, so a later change to Speed only takes
		/// effect after the next look change or recalculation.
		/// </summary>
		private void RecalculateMembers()
		{
			float cy = (float)Math.Cos(rotation.Y);
			float sy = (float)-Math.Sin(rotation.Y);
			float cx = (float)-Math.Cos(rotation.X);
			float sx = (float)Math.Sin(rotation.X);

			// these are the fwd/left vectors based upon our current rotation
			forward.X = sy * cx;
			forward.Y = sx;
			forward.Z = cx * -cy;
			// left is perpendicular to both forward and the camera's Up vector, so strafing stays
			// level with that Up.
			left = Vector3.Cross(forward, Up);
			
			// premul the fwd/left now by speed so we don't have to later
			left.Scale(speed);
			forward.Scale(speed);

			// create the current target now
			this.Target = Vector3.Add(this.Position, forward);
		}

		private bool inverted;
		private float mouseSensitivity;
		private float speed;
		private Vector3 forward, left, rotation;
		private Buttons buttons;
		private uint lastTick;
	}
}
