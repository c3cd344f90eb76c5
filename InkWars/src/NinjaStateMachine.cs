/*
 * State machine for ninja units. It uses the six common unit states unchanged and builds a
 * NinjaStateMachineState for each ninja.
 */
using System.Collections;
using X3D;

namespace InkWars
{
	public class NinjaStateMachine : UnitStateMachine
	{
		public NinjaStateMachine() : base()
		{
		}

		public override enStateMachineState CreateState(enAIObject aiObject)
		{
			return new NinjaStateMachineState((NinjaUnit)aiObject);
		}

		protected override State[] GetStates()
		{
			ArrayList al = GetCommonStates();
			return (State[])al.ToArray(typeof(State));
		}
	}
}
