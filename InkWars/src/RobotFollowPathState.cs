/*
 * Robots following a path that ends on an ink well switch to engaging that well, either when they
 * reach the end of the path or when they bump into a unit already attacking or engaging an ink
 * well. Every other case is handled by FollowPathState.
 */
using X3D;
using Microsoft.DirectX;

namespace InkWars
{
	/// <summary>
	/// Summary description for RobotFollowPathState.
	/// </summary>
	public class RobotFollowPathState : FollowPathState
	{
		public RobotFollowPathState(UnitStateMachine stateMachine) : base(stateMachine) {}

		// Robots REALLY want to get back to their ink wells! :)
		protected override bool OnUnitCollision(Unit unit, Vector3 unitVelocity, float unitSpeed, Unit other)
		{
			// Only the other unit's state is checked here, not which ink well it is after.
			if (other.StateMachineState.CurrentState == UnitStateMachineState.ATTACK_INK_WELL ||
				other.StateMachineState.CurrentState == UnitStateMachineState.ENGAGE_INK_WELL)
			{
				MoveCommand moveCommand = (MoveCommand) unit.CurrentCommand;
				if (moveCommand.Path.EndsOnInkWell)
				{
					((RobotUnit) unit).CurrentTargetInkWell = moveCommand.Path.EndingInkWell;

					enAIObject aiObject = unit;
					// CurrentTargetInkWell must be set before this switch, because
					// RobotEngageInkWellState.OnStateEntered steers toward it at once.
					aiObject.StateMachine.SwitchToState(unit.StateMachineState, UnitStateMachineState.ENGAGE_INK_WELL);
					return true;
				}
			}

			return base.OnUnitCollision(unit, unitVelocity, unitSpeed, other);
		}

		// End of the path is here
		protected override void OnEndOfPath(Unit unit, UnitStateMachineState state)
		{
			MoveCommand moveCommand = (MoveCommand) unit.CurrentCommand;
			// A path without an ending ink well finishes the same way FollowPathState does.
			if (!moveCommand.Path.EndsOnInkWell)
				base.OnEndOfPath(unit, state);
			else
			{
				((RobotUnit) unit).CurrentTargetInkWell = moveCommand.Path.EndingInkWell;

				enAIObject aiObject = unit;
				aiObject.StateMachine.SwitchToState(state, UnitStateMachineState.ENGAGE_INK_WELL);
			}
		}
	}
}
