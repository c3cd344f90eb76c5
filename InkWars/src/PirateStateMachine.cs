/*
 * State machine for pirates: the common state table with Idle and Attack replaced by pirate
 * versions, plus a PirateMoveInkWellState appended at index 6.
 */
using System.Collections;
using X3D;

namespace InkWars
{
	public class PirateStateMachine : UnitStateMachine
	{
		public PirateStateMachine() : base()
		{
		}

		public override enStateMachineState CreateState(enAIObject aiObject)
		{
			return new PirateStateMachineState((PirateUnit)aiObject);
		}

		protected override State[] GetStates()
		{
			ArrayList al = GetCommonStates();
			// RemoveAt followed by Insert at the same index swaps one entry while every other
			// index stays where it was.
			al.RemoveAt((int)PirateUnitState.Idle);
			al.Insert((int)PirateUnitState.Idle, new PirateIdleState(this)); // overwrite IdleState

			al.RemoveAt((int)PirateUnitState.Attack);
			al.Insert((int)PirateUnitState.Attack, new PirateAttackState(this)); // overwrite AttackState

			al.Add(new PirateMoveInkWellState(this));	// 6

			return (State[])al.ToArray(typeof(State));
		}
	}
}
