/*
 * Resting state of an ink well. It plays the idle motion on entry and, after the shared
 * InkWellBaseState update, switches the well to Moving as soon as a pirate within the activation
 * radius is pushing it.
 */
using System;
using System.Windows.Forms;
using X3D;

namespace InkWars
{
	public class StationaryState : InkWellBaseState
	{
		public StationaryState(InkWellStateMachine stateMachine) : base(stateMachine)
		{

		}

		protected override void OnStateEntered(enStateMachineState state)
		{
			InkWell inkWell = ((InkWellStateMachineState)state).InkWell;
			inkWell.ModelInstance.PlayMotion(inkWell.IdleMotion, enGameForm.CurrentGameMode.CurrentTime, false);
		}

		public override void Update(enStateMachineState state)
		{
			// The base update runs first, so capture and velocity are handled even on the frame
			// the well switches to Moving.
			base.Update(state);

			InkWellStateMachineState inkWellState = (InkWellStateMachineState)state;
			if(inkWellState.InkWell.IsDead)
				return;

			System.Collections.ArrayList units = inkWellState.InkWell.NearbyUnits;
			for(int i = 0; i < units.Count; i++)
			{
				Unit unit = (Unit)units[i];
				// Reads each unit's stored DistanceSq field rather than a fresh distance to this
				// well; the return ends Update at the first unit past the radius.
				if(unit.DistanceSq > InkWellDefinition.Instance.GetActivationRadiusSq())
					return;
				if((unit.Type == UnitType.Pirate) && object.ReferenceEquals(inkWellState.InkWell, ((PirateUnit)unit).CurrentTargetInkWell) && ((PirateUnit)unit).IsPushing)
				{
					inkWellState.InkWell.StateMachine.SwitchToState(state, (int)InkWellState.Moving);
					// One pushing pirate is enough to start moving; break ends the scan after the
					// switch.
					break;
				}
			}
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
