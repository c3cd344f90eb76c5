using System;
using System.Windows.Forms;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Shared damage handling for ink well states; subclasses call base first and stop if it
	/// returns true.
	/// </summary>
	public abstract class InkWellBaseState : enStateMachine.State
	{
		protected InkWellBaseState(InkWellStateMachine stateMachine) : base(stateMachine)
		{
		}

		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			InkWellStateMachineState inkWellState = (InkWellStateMachineState)state;
			// Once dead, messages are swallowed so a kill is recorded and removed only once.
			if(inkWellState.InkWell.IsDead)
				return true; // ignore messages now

			if(msg.Type == enAIMessage.MSG_PLAYER_DAMAGE)
			{
				Unit unit = (Unit)msg.Sender;
				// Damage from a sender that has already died is dropped.
				if(unit.IsDead) // ignore if already dead
					return true;

				int damage = (int)msg.Data;

				inkWellState.InkWell.HitPoints -= damage;

				if(inkWellState.InkWell.IsDead)
				{
					// Stats are recorded before removal so the killing unit is credited.
					IxdaNo.Instance.GameStats.RecordInkWellDeath(inkWellState.InkWell, unit);
					Simulation.Instance.AddDeadWorldObject(inkWellState.InkWell);
					inkWellState.InkWell.CubeFace.RemoveInkWell(inkWellState.InkWell);
				}
				return true;
			}

			return false;
		}
	}
}
