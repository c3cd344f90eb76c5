using System;
using X3D;
using Microsoft.DirectX;

namespace InkWars
{
	/// <summary>
	/// Summary description for RobotEngageInkWellState.
	/// </summary>
	public class RobotEngageInkWellState : UnitBaseState
	{
		/// <summary>
		/// Robot state for walking straight at a target ink well until it is in attack range.
		/// </summary>
		public RobotEngageInkWellState(UnitStateMachine stateMachine) : base(stateMachine) {}
		
		// State was entered
		protected override void OnStateEntered(enStateMachineState state)
		{
			// A tangential velocity left over from an earlier collision would otherwise keep
			// bending the new approach.
			RobotStateMachineState stateMachineState = (RobotStateMachineState) state;

			// Reset any tangental velocity we used for navigation
			stateMachineState.ResetTangentalVelocity();

			// Set the animation
			stateMachineState.Robot.ModelInstance.PlayMotion(stateMachineState.Robot.WalkMotion, 
				enGameForm.CurrentGameMode.CurrentTime, false, 0f, 1f);

			// The robot heads for the well's centre. The range check in Update stops it before it
			// gets there.
			SetVelocity(stateMachineState.Robot, stateMachineState.Robot.CurrentTargetInkWell.Position);
		}
		
		// Updates the unit
		public override void Update(enStateMachineState state)
		{
			// Checks run in order: dead well or different face, then in range, then a waiting
			// command, then steering.
			RobotStateMachineState robotState = (RobotStateMachineState) state;
			
			// If we are already dead, don't bother with this garbage
			if (robotState.Robot.IsDead)
				return;
			
			// If the ink well we are engaging has gone away, 
			// or we have turned off of its cube face, then go back to the idle state.
			if (robotState.Robot.CurrentTargetInkWell.IsDead ||
				robotState.Robot.CubeFace.ID != robotState.Robot.CurrentTargetInkWell.CubeFace.ID)
			{
				// A well that has left this face can't be reached from here, so the robot gives up
				// and goes idle.
				enAIObject aiObject = robotState.Robot;
				aiObject.StateMachine.SwitchToState(state, UnitStateMachineState.IDLE);
			}
			// Enter state and attack the well if we are close enough to it
			else if ((robotState.Robot.Position - robotState.Robot.CurrentTargetInkWell.Position).LengthSq() <= 
				UnitDefinition.Definitions[(int)robotState.Robot.Type].GetAttackRangeSq() + robotState.Robot.CurrentTargetInkWell.RadiusSq)
			{
				// This uses the same range rule as RobotAttackInkWellState, so the attack state
				// does not send the robot straight back.
				enAIObject aiObject = robotState.Robot;
				aiObject.StateMachine.SwitchToState(state, UnitStateMachineState.ATTACK_INK_WELL);
			}
			else
			{
				// Check to see if there's a new command - cancel this and execute it
				Command newCommand = FindApplicableCommand(robotState.Robot);
				if (newCommand != null)
				{
					// Going idle lets the idle state start the new command.
					enAIObject aiObject = robotState.Unit;
					aiObject.StateMachine.SwitchToState(state, UnitStateMachineState.IDLE);
				}
				else
					// Change our velocity and rotation to be heading toward our target
					SetVelocity(robotState.Robot, robotState.Robot.CurrentTargetInkWell.Position);
			}
		}
		
		// Handle a collision with another unit
		protected override bool OnUnitCollision(Unit unit, Vector3 unitVelocity, float unitSpeed, Unit other)
		{
			// Units in the same state go to the base handling. Others are steered around.
			RobotStateMachineState robotState = (RobotStateMachineState) unit.StateMachineState;

			if (robotState.CurrentState != other.StateMachineState.CurrentState)
			{
				// The sideways direction is chosen only once and kept, so the robot doesn't switch
				// sides on later collisions; it is reset when the state is entered.
				if (robotState.TangentalVelocity.LengthSq() == 0)
				{
					// Despite its name this value starts as a plain radius. It is squared on the
					// next line before GoAroundObstacle uses it.
					float radiusSq = other.ModelInstance.Model.BoundingSphere.Radius;
					radiusSq *= radiusSq;

					// Check to see which direction around the unit is shorter
					// and go in that direction.  Remember it for the next collision
					robotState.TangentalVelocity = Vector3.Scale(
						GoAroundObstacle(other.Position, radiusSq, unitVelocity, unit.Position), 
						unitSpeed*2f);
				}

				// Go around the unit we're colliding with
				unit.Velocity += robotState.TangentalVelocity;
				// On top of the sideways push, a push straight away from the obstacle at the
				// unit's own speed stops it from cutting into the other unit.
				unit.Velocity += Vector3.Scale(Vector3.Normalize(unit.Position - other.Position), unitSpeed);
				return true;
			}
			else
				return base.OnUnitCollision(unit, unitVelocity, unitSpeed, other);
		}
		
		// State was left
		protected override void OnStateLeft(enStateMachineState state)
		{
		}
		
		// Handles the AI message
		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			// Handles no messages of its own.
			if (base.OnMessageReceived(state, msg))
				return true;
			
			// Message wasn't handled
			return false;
		}
	}
}
