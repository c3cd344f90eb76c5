using System.Windows.Forms;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Entered from StationaryState when a pirate pushes; InkWellBaseState.Update moves the well
	/// and returns it to StationaryState when the pushing stops.
	/// </summary>
	public class MovingState : InkWellBaseState
	{
		public MovingState(InkWellStateMachine stateMachine) : base(stateMachine)
		{

		}

		protected override void OnStateEntered(enStateMachineState state)
		{

		}

		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			if(base.OnMessageReceived(state, msg))
				return true;

			return false;
		}

		protected override void OnStateLeft(enStateMachineState state)
		{

		}
	}
}
