using System;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for RobotEngageEnemyState.
	/// </summary>
	public class RobotEngageEnemyState : EngageEnemyState
	{
		/// <summary>
		/// Uses the same range rule as RobotAttackState, so engaging stops at the distance from
		/// which the attack can fire.
		/// </summary>
		public RobotEngageEnemyState(UnitStateMachine stateMachine) : base(stateMachine) {}

		// Same as base.IsInRange but makes sure the target is close enough for the robot type
		protected override bool IsInRange(Unit unit)
		{
			// Keep this in step with RobotAttackState.IsInRange. If they differ, the robot can
			// switch back and forth between engaging and attacking.
			RobotUnit robot = (RobotUnit) unit;

			if (robot.CanFireTearGas && (robot.CurrentTarget.Type == UnitType.Robot || robot.CurrentTarget.Type == UnitType.Ninja))
				return (robot.Position - robot.CurrentTarget.Position).LengthSq() <= UnitDefinition.Robot.GetSpecialAttackRangeSq();
			else
				return base.IsInRange(robot);
		}
	}
}
