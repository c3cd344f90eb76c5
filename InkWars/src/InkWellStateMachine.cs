/*
 * Singleton state machine shared by all ink wells, with a Stationary and a Moving state. Create
 * must run before any InkWell is built, because the InkWell constructor passes Instance to its
 * base.
 */
using X3D;

namespace InkWars
{
	public class InkWellStateMachine : enStateMachine
	{
		private static InkWellStateMachine instance = null;

		public static void Create()
		{
			instance = new InkWellStateMachine();
		}

		public static InkWellStateMachine Instance { get { return instance; } }

		public override enStateMachineState CreateState(enAIObject aiObject)
		{
			return new InkWellStateMachineState((InkWell)aiObject);
		}

		private InkWellStateMachine()
		{
			// The array positions must match the InkWellState values used with SwitchToState.
			enStateMachine.State[] states = new enStateMachine.State[]
				{
					new StationaryState(this),	// 0
					new MovingState(this)		// 1
				};

			Initialize(states, (int)InkWellState.Stationary);
		}
	}
}
