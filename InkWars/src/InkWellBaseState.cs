using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.DirectX;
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

		/// <summary>
		/// Pirates pushing this well from within the activation radius move it toward their path
		/// points at SpeedPerPirate each, and show its activation zone. The player of the nearest
		/// pusher captures it after TimeToCapture seconds of pushing, unless already its owner; a
		/// well nobody pushes comes to rest (StationaryState).
		/// </summary>
		public override void Update(enStateMachineState state)
		{
			InkWellStateMachineState inkWellState = (InkWellStateMachineState)state;
			InkWell inkWell = inkWellState.InkWell;
			if(inkWell.IsDead)
				return;

			Vector3 push = new Vector3();
			Player capturer = null;
			int numCapturers = 0;
			ArrayList units = inkWell.NearbyUnits;
			for(int i = 0; i < units.Count; i++)
			{
				Unit unit = (Unit)units[i];
				// sorted by distance, so we can break out if we pass the activation radius
				if((unit.Position - inkWell.Position).LengthSq() > InkWellDefinition.Instance.GetActivationRadiusSq())
					break;
				if((unit.Type == UnitType.Pirate) && object.ReferenceEquals(inkWell, ((PirateUnit)unit).CurrentTargetInkWell) && ((PirateUnit)unit).IsPushing)
				{
					push += Vector3.Normalize(unit.PathPoint.Vector3 - inkWell.Position);
					if(capturer == null)
						capturer = unit.Owner;
					if(object.ReferenceEquals(unit.Owner, capturer))
						numCapturers++;
				}
			}
			inkWell.Velocity = Vector3.Scale(push, InkWellDefinition.Instance.SpeedPerPirate * enGameForm.CurrentGameMode.TimeStep);
			inkWell.ShowActivationZone = (capturer != null);

			if((capturer == null) && (state.CurrentState == (int)InkWellState.Moving))
				StateMachine.SwitchToState(state, (int)InkWellState.Stationary);
			if((capturer == null) || object.ReferenceEquals(capturer, inkWell.Owner))
			{
				StopCapture(inkWell);
				return;
			}

			// A new capturer starts the time over
			if((inkWell.CaptureState == null) || !object.ReferenceEquals(inkWell.CaptureState.Player, capturer))
			{
				StopCapture(inkWell);
				inkWell.CaptureState = new InkWell.PlayerCaptureState(capturer, enGameForm.CurrentGameMode.CurrentTime, numCapturers);
				capturer.AddInkWellBeingCaptured(inkWell);
			}
			inkWell.CaptureState.UnitCount = numCapturers;
			if(enGameForm.CurrentGameMode.CurrentTime - inkWell.CaptureState.StartTime >= InkWellDefinition.Instance.TimeToCapture)
			{
				if(inkWell.Owner != null)
					inkWell.Owner.RemoveInkWell(inkWell);
				capturer.AddInkWell(inkWell);
				StopCapture(inkWell);
			}
		}

		private void StopCapture(InkWell inkWell)
		{
			if(inkWell.CaptureState != null)
			{
				inkWell.CaptureState.Player.RemoveInkWellBeingCaptured(inkWell);
				inkWell.CaptureState = null;
			}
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
					InGameMode.Instance.GameStats.RecordInkWellDeath(inkWellState.InkWell, unit);
					StopCapture(inkWellState.InkWell);
					Simulation.Instance.AddDeadWorldObject(inkWellState.InkWell);
					inkWellState.InkWell.CubeFace.RemoveInkWell(inkWellState.InkWell);
				}
				return true;
			}

			return false;
		}
	}
}
