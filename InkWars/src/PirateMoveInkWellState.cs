using System;
using X3D;
using Microsoft.DirectX;

namespace InkWars
{
	/// <summary>
	/// Summary description for PirateMoveInkWellState.
	/// </summary>
	public class PirateMoveInkWellState : UnitBaseState
	{
		/// <summary>
		/// Pirate state for walking to an ink well and pushing it along the path of the current
		/// move command.
		/// </summary>
		public PirateMoveInkWellState(UnitStateMachine stateMachine) : base(stateMachine) {}

		// State was entered
		protected override void OnStateEntered(enStateMachineState state)
		{
			// Entering this state assumes CurrentCommand is a MoveCommand and CurrentTargetInkWell
			// is set, as PirateIdleState arranges before switching here.
			PirateStateMachineState stateMachineState = (PirateStateMachineState) state;

			// Set the movement animation
			stateMachineState.Pirate.ModelInstance.PlayMotion(stateMachineState.Pirate.WalkMotion, 
				enGameForm.CurrentGameMode.CurrentTime, false, 0f, 1f);

			// Find the closest point on the path
			stateMachineState.Pirate.PathPoint = ((MoveCommand) stateMachineState.Pirate.CurrentCommand).Path.GetClosestPoint(
				stateMachineState.Pirate.CubeFace, 
				stateMachineState.Pirate.Position);

			// Set the direction we're heading
			SetVelocity(stateMachineState.Pirate, GetInkWellTarget(stateMachineState.Pirate));
		}

		// Updates the unit
		public override void Update(enStateMachineState state)
		{
			// InkWellBaseState moves the pushed well toward the path point and hands it to the
			// pushers' player; here the pirate keeps behind the well and moves the path point on.
			// The push ends at the end of the path or where the path leaves the well's face.
			PirateStateMachineState stateMachineState = (PirateStateMachineState) state;
			PirateUnit pirate = stateMachineState.Pirate;

			// If we are already dead, don't bother with this garbage
			if (pirate.IsDead)
				return;

			enAIObject aiObject = pirate;
			// A dead ink well, a well on another face or a new command: go back to idle
			if (pirate.CurrentTargetInkWell.IsDead || pirate.CubeFace.ID != pirate.CurrentTargetInkWell.CubeFace.ID ||
				FindApplicableCommand(pirate) != null)
			{
				aiObject.StateMachine.SwitchToState(state, UnitStateMachineState.IDLE);
				return;
			}

			UnitPath path = ((MoveCommand) pirate.CurrentCommand).Path;
			while ((pirate.CurrentTargetInkWell.Position - pirate.PathPoint.Vector3).LengthSq() <= Unit.CLOSE_ENOUGH_FOR_PATHS_SQUARED)
			{
				if (path.GetNextPoint(pirate.PathPoint) == null || pirate.PathPoint.Face.ID != pirate.CubeFace.ID)
				{
					aiObject.StateMachine.SwitchToState(state, UnitStateMachineState.IDLE);
					return;
				}
			}

			// Head for the far side of the ink well
			SetVelocity(pirate, GetInkWellTarget(pirate));
		}

		// Set our rotation matrix
		protected override void SetRotationMatrix(Unit unit)
		{
			// Off the ink well's face the base rotation is kept; on its face the pirate faces the
			// way the well is moving.
			PirateUnit pirate = (PirateUnit) unit;

			// If we're on the cube face with the ink well, rotate it instead
			if (pirate.CubeFace.ID == pirate.CurrentTargetInkWell.CubeFace.ID)
			{
				// Acos of X gives 0 to pi only, so a negative Z is mirrored to pi..2pi to get the
				// full heading. The well's velocity must be nonzero here, or the normalize yields
				// an invalid direction.
				Vector3 dir = Vector3.Normalize(pirate.CurrentTargetInkWell.Velocity);
				float angle = (float) Math.Acos(dir.X);
				if (dir.Z < 0)
					angle = (float) (Math.PI * 2) - angle;
				unit.RotationMatrix = Matrix.RotationY(-(angle - unit.CubeFace.DefaultAngle));
			}
		}

		// Get our target
		private Vector3 GetInkWellTarget(PirateUnit pirate)
		{
			// The target is on the far side of the well from the path point, one bounding radius
			// out. For example, a well at (10,0,0), a path point at (0,0,0) and radius 2 give
			// (12,0,0), so walking there pushes the well toward the path.
			Vector3 offset = Vector3.Normalize(pirate.CurrentTargetInkWell.Position - pirate.PathPoint.Vector3);
			offset = Vector3.Scale(offset, pirate.CurrentTargetInkWell.ModelInstance.Model.BoundingSphere.Radius);
			return pirate.CurrentTargetInkWell.Position + offset;
		}
		
		// Handles the AI message
		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			// No messages of its own; whatever the base does not handle is reported as unhandled.
			if (base.OnMessageReceived(state, msg))
				return true;
			
			// Message wasn't handled
			return false;
		}
		
		// State was left
		protected override void OnStateLeft(enStateMachineState state)
		{
			// A dead pirate's target fields are left alone.
			PirateStateMachineState stateMachineState = (PirateStateMachineState) state;

			// If we are already dead, don't bother with this garbage
			if (stateMachineState.Pirate.IsDead)
				return;
			// Clearing the target and the push flag keeps later states from acting on a well this
			// pirate no longer pushes.
			stateMachineState.Pirate.CurrentTargetInkWell = null;
			stateMachineState.Pirate.IsPushing = false;
		}

		// Handle a collision with another unit
		protected override bool OnUnitCollision(Unit unit, Vector3 unitVelocity, float unitSpeed, Unit other)
		{
			// Robots are treated as obstacles while pushing; any other unit goes to the base
			// collision handling.
			PirateUnit pirateUnit = (PirateUnit) unit;

			// Handle a collision with a robot
			if (other.Type == UnitType.Robot)
			{
				// The target is worked out here but not used. The pirate is only pushed away from
				// the robot at its own speed.
				pirateUnit.IsPushing = true;
				// Avoid the part of the ink well that we were heading toward
				Vector3 target = GetInkWellTarget(pirateUnit);
			
				unit.Velocity += Vector3.Scale(Vector3.Normalize(unit.Position - other.Position), unitSpeed);

				return true;
			}
			else
				return base.OnUnitCollision(unit, unitVelocity, unitSpeed, other);
		}
		
		// Handle a collision with an ink well
		protected override bool OnInkWellCollision(Unit unit, Vector3 unitVelocity, float unitSpeed, InkWell inkWell)
		{
			// Only the well being pushed counts. Collisions with other wells return false so that
			// other code handles them.
			if (object.ReferenceEquals(((PirateUnit) unit).CurrentTargetInkWell, inkWell))
			{
				((PirateUnit) unit).IsPushing = true;

				// Move in the other direction
				unit.Velocity += Vector3.Scale(Vector3.Normalize(unit.Position - inkWell.Position), unitSpeed);
				return true;
			}
			else
				return false;
		}
	}
}
