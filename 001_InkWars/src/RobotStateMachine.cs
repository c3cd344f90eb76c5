using System.Collections;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Robots replace follow path, engage and attack, and add states 6 and 7 for attacking ink
	/// wells.
	/// </summary>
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
			// Each replacement is a remove then insert at one index, so the order of these pairs
			// does not shift any state numbers.
			al.RemoveAt(4);
			al.Insert(4, new RobotFollowPathState(this));	// 4

			al.RemoveAt(1);
			al.Insert(1, new RobotEngageEnemyState(this));	// 1

			al.RemoveAt(2);
			al.Insert(2, new RobotAttackState(this));		// 2

			al.Add(new RobotEngageInkWellState(this));		// 6
			al.Add(new RobotAttackInkWellState(this));		// 7

			return (State[])al.ToArray(typeof(State));
		}
	}
}
