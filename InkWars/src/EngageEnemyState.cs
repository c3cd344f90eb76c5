/*
 * Walks a unit toward its current target until it is within attack range, then hands over to
 * Attack. Each Update checks in this order: a dead or off-face target (go Idle), being in range
 * (go Attack), a new command (go Idle). If none of these applies, it searches again for the best
 * visible enemy and steers toward CurrentTarget.
 */
using System;
using System.Windows.Forms;
using X3D;

namespace InkWars
{
	public class EngageEnemyState : UnitBaseState
	{
		public EngageEnemyState(UnitStateMachine stateMachine) : base(stateMachine)
		{
		}

		protected override void OnStateEntered(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			// The walk motion starts at the current game time.
			unitState.Unit.ModelInstance.PlayMotion(unitState.Unit.WalkMotion, enGameForm.CurrentGameMode.CurrentTime, false, 0, 1);
			SetVelocity(unitState.Unit, unitState.Unit.CurrentTarget.Position);
		}

		public override void Update(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			if(unitState.Unit.IsDead)
				return;
			if(unitState.Unit.CurrentTarget.IsDead || (unitState.Unit.CubeFace.ID != unitState.Unit.CurrentTarget.CubeFace.ID))
			{
				unitState.Unit.StateMachine.SwitchToState(state, (int)UnitState.Idle);
				return;
			}
			if(IsInRange(unitState.Unit))
			{
				unitState.Unit.StateMachine.SwitchToState(state, (int)UnitState.Attack);
				return;
			}
			
			// Check whether we need to interrupt our current state because of a new command
			Command newCommand = FindApplicableCommand(unitState.Unit);
			if(newCommand != null)
			{
				unitState.Unit.StateMachine.SwitchToState(state, (int)UnitState.Idle);
				return;
			}
			// FindTarget may choose a different enemy by TargetComparer order and requests
			// EngageEnemy again; if it finds no enemy, CurrentTarget stays as it was.
			FindTarget(unitState.Unit, state);
			SetVelocity(unitState.Unit, unitState.Unit.CurrentTarget.Position);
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

		protected virtual bool IsInRange(Unit unit)
		{
			// Uses the same squared-range test as AttackState.IsInRange, so the hand-off to Attack
			// and the return to EngageEnemy agree on the boundary.
			return (unit.Position - unit.CurrentTarget.Position).LengthSq() <= UnitDefinition.Definitions[(int)unit.Type].GetAttackRangeSq();
		}
	}
}
