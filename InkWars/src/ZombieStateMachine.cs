/*
 * State machine for zombie units, built from the six common unit states unchanged; CreateState
 * wraps each zombie in a ZombieStateMachineState.
 */
using System.Collections;
using X3D;

namespace InkWars
{
	public class ZombieStateMachine : UnitStateMachine
	{
		public ZombieStateMachine() : base()
		{
		}

		public override enStateMachineState CreateState(enAIObject aiObject)
		{
			return new ZombieStateMachineState((ZombieUnit)aiObject);
		}

		protected override State[] GetStates()
		{
			ArrayList al = GetCommonStates();
			return (State[])al.ToArray(typeof(State));
		}
	}
}
