/*
 * State machine for robots. FollowPath, EngageEnemy and Attack in the common table are replaced by
 * robot versions at the same indexes, and two ink-well states are appended at 6 and 7.
 */
using System.Collections;
using X3D;

namespace InkWars
{
	public class RobotStateMachine : UnitStateMachine
	{
		public RobotStateMachine() : base()
		{
		}

		public override enStateMachineState CreateState(enAIObject aiObject)
		{
			return new RobotStateMachineState((RobotUnit)aiObject);
		}

		protected override State[] GetStates()
		{
			ArrayList al = GetCommonStates();
			al.RemoveAt((int)RobotUnitState.FollowPath);
			al.Insert((int)RobotUnitState.FollowPath, new RobotFollowPathState(this));	// 4

			al.RemoveAt((int)RobotUnitState.EngageEnemy);
			al.Insert((int)RobotUnitState.EngageEnemy, new RobotEngageEnemyState(this));	// 1

			al.RemoveAt((int)RobotUnitState.Attack);
			al.Insert((int)RobotUnitState.Attack, new RobotAttackState(this));		// 2

			// Appended after the six common states, so these land at indexes 6 and 7, the values
			// of UnitStateMachineState.ENGAGE_INK_WELL and ATTACK_INK_WELL.
			al.Add(new RobotEngageInkWellState(this));		// 6
			al.Add(new RobotAttackInkWellState(this));		// 7

			return (State[])al.ToArray(typeof(State));
		}
	}
}
