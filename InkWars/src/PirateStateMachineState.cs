/*
 * Per-pirate state data. Its constructor registers it with the PirateUnit, and Unit returns that
 * pirate so the shared unit states can reach it.
 */
using X3D;

namespace InkWars
{
	public class PirateStateMachineState : UnitStateMachineState
	{
		private PirateUnit pirate;

		public PirateStateMachineState(PirateUnit pirate)
		{
			this.pirate = pirate;
			this.pirate.SetStateMachineState(this);
		}
		
		public PirateUnit Pirate { get { return pirate; } }
		public override Unit Unit { get { return pirate; } }
	}
}
