/*
 * Keeps a unit fighting its current target on the same cube face. Entering the state sends the
 * target MSG_UNIT_ENGAGED and calls Attack. Each later MSG_UNIT_ATTACK message either calls Attack
 * again or sends the unit to Idle or EngageEnemy. Between messages, Update holds the unit's spot
 * and leaves for Idle once a ninja target has stopped attacking.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	public partial class AttackState : UnitBaseState
	{
		public AttackState(UnitStateMachine stateMachine) : base(stateMachine)
		{
		}

		protected override void OnStateEntered(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			// The message goes to CurrentTarget and carries this unit as both its sender and its
			// data.
			enScheduler.Instance.SendAIMessage(new enAIMessage(unitState.Unit, enAIMessage.MSG_UNIT_ENGAGED, unitState.Unit), unitState.Unit.CurrentTarget);

			Attack(unitState.Unit);
		}

		public override void Update(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			if(unitState.Unit.IsDead)
				return;
			// A ninja target that has left its own Attack state makes this unit give up and go
			// Idle; targets of other types are not checked here.
			if((unitState.Unit.CurrentTarget.Type == UnitType.Ninja) && (unitState.Unit.CurrentTarget.StateMachineState.CurrentState != (int)UnitState.Attack))
			{
				unitState.Unit.StateMachine.SwitchToState(state, (int)UnitState.Idle);
				return;
			}

			// Aims the velocity at the unit's own position rather than the enemy's, so it holds
			// its spot; SetVelocity still calls the overridden SetRotationMatrix, which faces the
			// target.
			SetVelocity(unitState.Unit, unitState.Unit.Position);
		}

		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			if(base.OnMessageReceived(state, msg))
				return true;

			if(msg.Type == enAIMessage.MSG_UNIT_ATTACK)
			{
				UnitStateMachineState unitState = (UnitStateMachineState)state;
				// The order of checks matters: a dead target, or one on another face, ends the
				// fight before new commands or range are looked at.
				if(unitState.Unit.CurrentTarget.IsDead || 
					(unitState.Unit.CubeFace.ID != unitState.Unit.CurrentTarget.CubeFace.ID))
				{
					unitState.Unit.StateMachine.SwitchToState(state, (int)UnitState.Idle);
					return true;
				}
				
				// Check whether we need to interrupt our current state because of a new command
				Command newCommand = FindApplicableCommand(unitState.Unit);
				if(newCommand != null)
				{
					unitState.Unit.StateMachine.SwitchToState(state, (int)UnitState.Idle);
					return true;
				}

				// The target is alive and on this face but beyond attack range, so the unit goes
				// back to chasing it.
				if(!IsInRange(unitState.Unit))
				{
					unitState.Unit.StateMachine.SwitchToState(state, (int)UnitState.EngageEnemy);
					return true;
				}

				Attack(unitState.Unit);
				return true;
			}

			return false;
		}

		protected override void OnStateLeft(enStateMachineState state)
		{
		}

		protected override void SetRotationMatrix(Unit unit)
		{
			// When attacking, always face the target
			Vector3 forward = Vector3.Normalize(unit.CurrentTarget.Position - unit.Position);
			// Acos of X gives 0..π, and a negative Z mirrors it into π..2π; for example, forward
			// (0,0,-1) gives π/2, which becomes 3π/2.
			float fAngle = (float)Math.Acos(forward.X);
			if(forward.Z < 0)
				fAngle = Angle.TwoPI - fAngle;
			// Subtracts the face's DefaultAngle and negates the result, in the same way as
			// UnitBaseState.SetRotationMatrix.
			unit.RotationMatrix = Matrix.RotationY(-(fAngle - unit.CubeFace.DefaultAngle));
		}

		protected virtual bool IsInRange(Unit unit)
		{
			// Compares squared distances, so no square root is needed; the squared range comes
			// from the definition for the unit's type.
			return (unit.Position - unit.CurrentTarget.Position).LengthSq() <= UnitDefinition.Definitions[(int)unit.Type].GetAttackRangeSq();
		}
	}
}
