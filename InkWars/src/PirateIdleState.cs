using System;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for PirateIdleState.
	/// </summary>
	public class PirateIdleState : IdleState
	{
		// Constructor
		public PirateIdleState(UnitStateMachine stateMachine) : base(stateMachine) {}

		// Handle the new command.  Check to see if we can attack the ink well
		// instead of handling commands normally.
		protected override bool OnNewCommand(Unit unit, Command command)
		{
			// Only a move whose path starts on an ink well is turned into pushing that well; every
			// other command goes to the normal idle handling.
			if (command.Type == CommandType.Move && ((MoveCommand) command).Path.StartsOnInkWell)
			{
				// Save the current command, in case we get interrupted
				unit.CurrentCommand = command;
				((PirateUnit) unit).CurrentTargetInkWell = ((MoveCommand) command).Path.StartingInkWell;
				// The state switch goes through the enAIObject view of the unit, as the other unit
				// states do.
				enAIObject aiObject = unit;
				aiObject.StateMachine.SwitchToState(unit.StateMachineState, UnitStateMachineState.MOVE_INK_WELL);
				return true;
			}

			// Not an ink-well move, so the idle state handles it as usual.
			return base.OnNewCommand(unit, command);
		}
	}
}
