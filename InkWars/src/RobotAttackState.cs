using System;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for RobotAttackState.
	/// </summary>
	public class RobotAttackState : AttackState
	{
		/// <summary>
		/// Robot attack that draws a grenade for type 4 messages and uses the longer tear-gas range
		/// when it applies.
		/// </summary>
		public RobotAttackState(UnitStateMachine stateMachine) : base(stateMachine) {}
		
		// Handles AI messages
		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			if (base.OnMessageReceived(state, msg))
				return true;
			
			if (msg.Type == (int)AIMessageType.FireTearGas)
			{
				// Type 4 arrives after a delay, so by then the target may be dead; that message is
				// then used up with no effect.
				RobotUnit unit = ((RobotStateMachineState) state).Robot;
				
				// If we are attacking a unit and it has died, just ignore this
				if (unit.CurrentTarget.IsDead)
					return true;
				
				Vector3 start = unit.Position;
				Vector3 end = unit.CurrentTarget.Position;
				start.Y = end.Y = 4f;
					
				// Add a grenade explosion at the target point
				GrenadeParticleSystem.Instance.AddGrenade(unit.CurrentTarget.CubeFace, start, end);
				
				return true;
			}
			
			// Message wasn't handled
			return false;
		}

		// Same as base.IsInRange but makes sure the target is close enough for the robot type
		protected override bool IsInRange(Unit unit)
		{
			// Tear gas only works on robots and ninjas, so only those targets get the
			// special-attack range, and only while the gas is ready.
			RobotUnit robot = (RobotUnit) unit;

			if (robot.CanFireTearGas && (robot.CurrentTarget.Type == UnitType.Robot || robot.CurrentTarget.Type == UnitType.Ninja))
				return (robot.Position - robot.CurrentTarget.Position).LengthSq() <= UnitDefinition.Robot.GetSpecialAttackRangeSq();
			else
				return base.IsInRange(robot);
		}
	}
}
