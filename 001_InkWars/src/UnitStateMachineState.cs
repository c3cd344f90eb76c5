using X3D;
using Microsoft.DirectX;

namespace InkWars
{
	/// <summary>
	/// Base for per-unit state records; TangentalVelocity is shared across all unit types.
	/// </summary>
	public abstract class UnitStateMachineState: enStateMachineState
	{
		public Vector3 TangentalVelocity;

		protected UnitStateMachineState()
		{
		}

		public abstract Unit Unit { get; }
	}
}
