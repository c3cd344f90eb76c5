/*
 * Per-ninja state data that registers itself with its NinjaUnit when built and exposes it both as
 * a NinjaUnit and as a Unit.
 */
using X3D;

namespace InkWars
{
	public class NinjaStateMachineState : UnitStateMachineState
	{
		private NinjaUnit ninja;

		public NinjaStateMachineState(NinjaUnit ninja)
		{
			this.ninja = ninja;
			this.ninja.SetStateMachineState(this);
		}
		
		public NinjaUnit Ninja { get { return ninja; } }
		public override Unit Unit { get { return ninja; } }
	}
}
