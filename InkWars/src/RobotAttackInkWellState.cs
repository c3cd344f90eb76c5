using System;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for RobotAttackInkWellState.
	/// </summary>
	public class RobotAttackInkWellState : UnitBaseState
	{
		/// <summary>
		/// Robot state for attacking an ink well that is in range. It repeats every time a type 2
		/// message arrives.
		/// </summary>
		public RobotAttackInkWellState(UnitStateMachine stateMachine) : base(stateMachine) {}
		
		// State was entered
		protected override void OnStateEntered(enStateMachineState state)
		{
			// The well is told first, with message type 0 sent from the robot, and then the first
			// attack starts.
			RobotStateMachineState stateMachineState = (RobotStateMachineState) state;
			
			// Send an AI message telling the ink well we're attacking it, and start attacking
			enScheduler.Instance.SendAIMessage(
				new enAIMessage(stateMachineState.Robot, enAIMessage.MSG_UNIT_ENGAGED, stateMachineState.Robot), 
				stateMachineState.Robot.CurrentTargetInkWell);
			Attack(stateMachineState.Robot);
		}

		// Nothing to update while attacking
		public override void Update(enStateMachineState state) 
		{
		}
	
		// Handles the AI message
		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			// Type 2 messages are the repeat attack cycle; each one checks again whether the
			// attack should continue.
			if (base.OnMessageReceived(state, msg))
				return true;
			
			if (msg.Type == enAIMessage.MSG_UNIT_ATTACK)
			{
				// Assumes CurrentTargetInkWell is still set, since the engage state put it there
				// before switching here.
				RobotStateMachineState robotState = (RobotStateMachineState) state;
				
				// If the ink well is dead, or is no longer on the same face as us, 
				// go back to the idle state.
				if (robotState.Robot.CurrentTargetInkWell.IsDead ||
					robotState.Robot.CubeFace.ID != robotState.Robot.CurrentTargetInkWell.CubeFace.ID)
				{
					enAIObject aiObject = robotState.Robot;
					aiObject.StateMachine.SwitchToState(state, UnitStateMachineState.IDLE);
				}
				else
				{
					// Check to see if we have a new command - cancel the attack to do it
					Command newCommand = FindApplicableCommand(robotState.Robot);
					// A waiting command cancels the attack: the robot goes to idle, which then
					// picks the command up.
					if (newCommand != null)
					{
						enAIObject aiObject = robotState.Unit;
						aiObject.StateMachine.SwitchToState(state, UnitStateMachineState.IDLE);
					}
						// If we're not in range, go back to engaging the ink well
					else if ((robotState.Robot.Position - robotState.Robot.CurrentTargetInkWell.Position).LengthSq() > 
						UnitDefinition.Robot.GetAttackRangeSq() + robotState.Robot.CurrentTargetInkWell.RadiusSq)
					{
						// Range counts the well's size: the squared attack range plus the well's
						// squared radius is compared with the squared distance.
						enAIObject aiObject = robotState.Robot;
						aiObject.StateMachine.SwitchToState(state, UnitStateMachineState.ENGAGE_INK_WELL);
					}
					else
						Attack(robotState.Robot);
				}

				return true;
			}
			
			// Message wasn't handled
			return false;
		}
		
		// State was left
		protected override void OnStateLeft(enStateMachineState state)
		{
		}
	}
}
