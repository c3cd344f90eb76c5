using X3D;

namespace InkWars
{
	/// <summary>
	/// Per-robot state record; its constructor registers itself with the unit.
	/// </summary>
	public class RobotStateMachineState : UnitStateMachineState
	{
		private RobotUnit robot;

		public RobotStateMachineState(RobotUnit robot)
		{
			this.robot = robot;
			this.robot.SetStateMachineState(this);
		}
		
		public RobotUnit Robot { get { return robot; } }

		/// <summary>
		/// Forgets the sideways direction chosen for going around obstacles.
		/// </summary>
		public void ResetTangentalVelocity()
		{
			TangentalVelocity = new Microsoft.DirectX.Vector3();
		}
		public override Unit Unit { get { return robot; } }
	}
}
