/*
 * Base for the per-type unit state machines, which are kept in a static table indexed by UnitType
 * and filled by Create. Each subclass supplies its state table through GetStates, usually starting
 * from GetCommonStates and replacing or appending entries. The constructor installs that table
 * with state 0 as the starting state.
 */
using System.Collections;
using X3D;

namespace InkWars
{
	public abstract class UnitStateMachine : enStateMachine
	{
		/// <summary>
		/// Sized by UnitType.NumTypes; entries stay null until Create runs, so the typed accessors
		/// return null before then.
		/// </summary>
		private static UnitStateMachine[] stateMachines = new UnitStateMachine[(int)UnitType.NumTypes];

		public static PirateStateMachine Pirate { get { return (PirateStateMachine)stateMachines[(int)UnitType.Pirate]; } }
		public static NinjaStateMachine Ninja { get { return (NinjaStateMachine)stateMachines[(int)UnitType.Ninja]; } }
		public static RobotStateMachine Robot { get { return (RobotStateMachine)stateMachines[(int)UnitType.Robot]; } }
		public static ZombieStateMachine Zombie { get { return (ZombieStateMachine)stateMachines[(int)UnitType.Zombie]; } }

		protected abstract State[] GetStates();

		public static void Create()
		{
			stateMachines[(int)UnitType.Pirate] = new PirateStateMachine();
			stateMachines[(int)UnitType.Ninja] = new NinjaStateMachine();
			stateMachines[(int)UnitType.Robot] = new RobotStateMachine();
			stateMachines[(int)UnitType.Zombie] = new ZombieStateMachine();
		}

		protected UnitStateMachine()
		{
			// GetStates is a virtual call made from the base constructor, so it runs before the
			// subclass constructor body; the subclasses here keep no fields it depends on.
			Initialize(GetStates(), 0);
		}

		protected ArrayList GetCommonStates()
		{
			// The order of entries sets the state indexes that the UnitState values refer to; the
			// capacity of 7 is only a starting size.
			ArrayList al = new ArrayList(7);
			al.Add(new IdleState(this));				// 0
			al.Add(new EngageEnemyState(this));			// 1
			al.Add(new AttackState(this));				// 2
			al.Add(new MoveToPathState(this));			// 3
			al.Add(new FollowPathState(this));			// 4
			al.Add(new MoveToRallyPointState(this));	// 5
			return al;
		}
	}
}
