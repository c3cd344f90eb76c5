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
		public override Unit Unit { get { return robot; } }
	}
}
