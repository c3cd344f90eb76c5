using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	public class FollowPathState : UnitBaseState
	{
		public FollowPathState(UnitStateMachine stateMachine) : base(stateMachine)
		{
		}

		protected override void OnStateEntered(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			unitState.Unit.ModelInstance.PlayMotion(unitState.Unit.WalkMotion, enGameForm.CurrentGameMode.CurrentTime, false, 0, 1);
			// Only robots have a walking sound; it is started here and stopped when the state is
			// left.
			if(unitState.Unit.Type == UnitType.Robot && ((RobotUnit)unitState.Unit).walkSound != null)
				((RobotUnit)unitState.Unit).walkSound.Play(Vector3.TransformCoordinate(unitState.Unit.Position, unitState.Unit.CubeFace.FaceToWorldTransform));
		}

		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			if(base.OnMessageReceived(state, msg))
				return true;

			return false;
		}

		protected override void OnStateLeft(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			if(unitState.Unit.Type == UnitType.Robot && ((RobotUnit)unitState.Unit).walkSound != null)
				((RobotUnit)unitState.Unit).walkSound.Stop();
		}

		/// <summary>
		/// Default end of path returns to idle; subclasses can override it.
		/// </summary>
		protected virtual void OnEndOfPath(Unit unit, UnitStateMachineState state)
		{
			unit.StateMachine.SwitchToState(state, 0);
		}
	}
}
