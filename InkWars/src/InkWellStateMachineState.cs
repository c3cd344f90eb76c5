/*
 * Per-well state data that registers itself with its InkWell on construction, so the well's
 * StateMachineState returns it.
 */
using X3D;

namespace InkWars
{
	public class InkWellStateMachineState : enStateMachineState
	{
		private InkWell inkWell;
		public InkWellStateMachineState(InkWell inkWell)
		{
			this.inkWell = inkWell;
			this.inkWell.SetStateMachineState(this);
		}

		public InkWell InkWell { get { return inkWell; } }
	}
}
