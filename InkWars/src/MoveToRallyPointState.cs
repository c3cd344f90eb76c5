/*
 * Unit state entered for Rally and Attack commands. It plays the walk motion on entry. Update
 * returns after its death check without setting a velocity, and messages are handled by
 * UnitBaseState.
 */
using System.Windows.Forms;
using X3D;

namespace InkWars
{
	public class MoveToRallyPointState : UnitBaseState
	{
		public MoveToRallyPointState(UnitStateMachine stateMachine) : base(stateMachine)
		{
		}

		protected override void OnStateEntered(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			// The walk motion starts at the current game time, the same way the other moving
			// states start it.
			unitState.Unit.ModelInstance.PlayMotion(unitState.Unit.WalkMotion, enGameForm.CurrentGameMode.CurrentTime, false, 0, 1);
		}

		public override void Update(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			if(unitState.Unit.IsDead)
				return;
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
	}
}
