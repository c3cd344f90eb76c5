/*
 * Represents an ink well on a cube face: a world object whose hit points come from
 * InkWellDefinition and which is driven by the shared InkWellStateMachine through the per-well
 * state it stores. AIUpdate runs that machine, which sets Velocity; Update then moves the well by
 * that velocity and places its model on the face. NearbyUnits caches the face's units, sorted by
 * distance, once per frame for the states to scan. PlayerCaptureState records which player is
 * capturing the well, since when, and with how many units.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using X3D;

namespace InkWars
{
	public class InkWell : WorldObject
	{
		/// <summary>
		/// Four ARGB colour values, in the order red, green, blue, yellow.
		/// </summary>
		public static int[] ColorMap = new int[] { System.Drawing.Color.Red.ToArgb(), System.Drawing.Color.Green.ToArgb(), System.Drawing.Color.Blue.ToArgb(), System.Drawing.Color.Yellow.ToArgb() };

		public class PlayerCaptureState
		{
			public Player Player = null;
			public float StartTime = 0.0f;
			public int UnitCount = 0;

			public PlayerCaptureState(Player player, float startTime, int unitCount)
			{
				Player = player;
				StartTime = startTime;
				UnitCount = unitCount;
			}
		}

		private InkColor inkColor;
		private float radiusSq;

		private InkWellStateMachineState smState = null;
		private ArrayList nearbyUnits = null;
		/// <summary>
		/// uint.MaxValue marks the cache as not yet built, so the first read of NearbyUnits fills
		/// it unless the frame number is itself uint.MaxValue.
		/// </summary>
		private uint lastFrameNUCalculated = uint.MaxValue;
		private enSound pushSound = null;

		public InkWell(InkColor inkColor) 
			: base(InkWellStateMachine.Instance, new enModelInstance(enGameForm.ResourceManager.CreateModel(new enModelID("Models", "InkWell.mdl")), enGameForm.CurrentGameMode.CurrentTime))
		{
			this.inkColor = inkColor;
			HitPoints = MaxHitPoints = InkWellDefinition.Instance.MaxHitPoints;

			// At this point the field holds the plain bounding radius; the next line squares it.
			radiusSq = ModelInstance.Model.BoundingSphere.Radius;
			radiusSq *= radiusSq;
		}

		public override enStateMachineState StateMachineState { get { return smState; } }
		public InkColor Color { get { return inkColor; } }
		public bool IsActive = true;
		public PlayerCaptureState CaptureState = null;
		public bool ShowActivationZone = false;
		public enSound PushSound { get { return pushSound; } }
		public float RadiusSq { get { return radiusSq; } }

		public ArrayList NearbyUnits
		{
			get
			{
				if(lastFrameNUCalculated != enGameForm.CurrentGameMode.FrameNumber)
				{
					// Rebuilt at most once per frame number; every later read in the same frame
					// returns the same sorted list.
					nearbyUnits = CubeFace.GetAllUnits();
					DistanceComparer.Sort(nearbyUnits, Position);
					lastFrameNUCalculated = enGameForm.CurrentGameMode.FrameNumber;
				}
				return nearbyUnits;
			}
		}

		public bool ContainsPoint(Vector3 point)
		{
			// Uses the same bound as RadiusSq, but recomputes it from the bounding sphere on each
			// call.
			return (point - Position).LengthSq() <= ModelInstance.Model.BoundingSphere.Radius * ModelInstance.Model.BoundingSphere.Radius;
		}

		public override void Initialize()
		{
			idleMotion = ModelInstance.Model.LoadMotion("Idle");
			// smState is set when an InkWellStateMachineState is built for this well, because that
			// constructor calls SetStateMachineState; until then it is null.
			StateMachine.InitializeState(smState);
			// Runs Update once so the model's world transform is set during initialization.
			Update();
		}

		public override void SetStateMachineState(enStateMachineState state) { smState = (InkWellStateMachineState)state; }

		public override void AIUpdate()
		{
			StateMachine.Update(smState);
		}

		public override void Update()
		{
			UpdateOwnerTagRotation();
			Position += Velocity;
			// Lifts the model to its OriginHeight above the face plane at the well's X and Z, then
			// maps face coordinates to world coordinates.
			ModelInstance.WorldTransform = Matrix.Multiply(Matrix.Translation(Position.X, ModelInstance.Model.OriginHeight, Position.Z), CubeFace.FaceToWorldTransform);
		}
	}
}
