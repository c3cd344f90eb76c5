/*
 * Per-zombie state data that registers itself with its ZombieUnit on construction and returns that
 * zombie as its Unit for the shared unit states.
 */
using X3D;

namespace InkWars
{
	public class ZombieStateMachineState : UnitStateMachineState
	{
		private ZombieUnit zombie;

		public ZombieStateMachineState(ZombieUnit zombie)
		{
			this.zombie = zombie;
			this.zombie.SetStateMachineState(this);
		}
		
		public ZombieUnit Zombie { get { return zombie; } }
		public override Unit Unit { get { return zombie; } }
	}
}
