/*
 * Abstract per-unit state data for the unit state machines. Subclasses supply Unit, which the
 * shared states read through this type.
 */
using X3D;
using Microsoft.DirectX;

namespace InkWars
{
	public abstract class UnitStateMachineState: enStateMachineState
	{
		// State-table indexes (UnitStateMachine.GetCommonStates, PirateStateMachine, RobotStateMachine)
		public const int IDLE = 0, MOVE_INK_WELL = 6, ENGAGE_INK_WELL = 6, ATTACK_INK_WELL = 7;

		/// <summary>
		/// Public and not set here; RobotStateMachineState clears it.
		/// </summary>
		public Vector3 TangentalVelocity;

		protected UnitStateMachineState()
		{
		}

		public abstract Unit Unit { get; }
	}
}
