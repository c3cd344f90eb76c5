using System.Windows.Forms;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Heads for the closest point on the command's path.
	/// </summary>
	public class MoveToPathState : UnitBaseState
	{
		public MoveToPathState(UnitStateMachine stateMachine) : base(stateMachine)
		{
		}

		protected override void OnStateEntered(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			// Cleared so the unit counts as off the path until it reaches it.
			unitState.Unit.OnThePath = false;
			unitState.Unit.ModelInstance.PlayMotion(unitState.Unit.WalkMotion, enGameForm.CurrentGameMode.CurrentTime, false, 0, 1);

			UpdateTargetAndVelocity(unitState.Unit);
		}

		/// <summary>
		/// Once within reach of the closest path point the unit is on the path and follows it
		/// (state 4). An attack-move stops for the enemies on the way.
		/// </summary>
		public override void Update(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			if(unitState.Unit.IsDead)
				return;

			// Check whether we need to interrupt our current state because of a new command
			if(FindApplicableCommand(unitState.Unit) != null)
			{
				unitState.Unit.StateMachine.SwitchToState(state, (int)UnitState.Idle);
				return;
			}
			if((unitState.Unit.CurrentCommand.Type == CommandType.AttackMove) && FindTarget(unitState.Unit, state))
				return;

			UpdateTargetAndVelocity(unitState.Unit);
			if((unitState.Unit.Position - unitState.Unit.PathPoint.Vector3).LengthSq() <= Unit.CLOSE_ENOUGH_FOR_PATHS_SQUARED)
			{
				unitState.Unit.OnThePath = true;
				unitState.Unit.StateMachine.SwitchToState(state, (int)UnitState.FollowPath);
			}
		}

		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			if(base.OnMessageReceived(state, msg))
				return true;

			return false;
		}

		protected override void OnStateLeft(enStateMachineState state)
		{

		}

		private void UpdateTargetAndVelocity(Unit unit)
		{
			// The cast assumes the current command is a MoveCommand; OnNewCommand sends only Move
			// and AttackMove here.
			MoveCommand command = (MoveCommand)unit.CurrentCommand;
			unit.PathPoint = command.Path.GetClosestPoint(unit.CubeFace, unit.Position);
			SetVelocity(unit, unit.PathPoint.Vector3);
		}
	}
}
