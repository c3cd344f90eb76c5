/*
 * Parks a unit and plays its idle motion until something gives it work. Each Update first looks
 * for a new command for the unit and then for a visible enemy. Only when neither leads elsewhere
 * does it hold position and, rarely, play the idle sound.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	public class IdleState : UnitBaseState
	{
		/// <summary>
		/// One generator shared by every idle unit; it is used only for the chance of playing the
		/// idle sound.
		/// </summary>
		static Random random = new Random();
		public IdleState(UnitStateMachine stateMachine) : base(stateMachine)
		{
		}

		protected override void OnStateEntered(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			unitState.Unit.ModelInstance.PlayMotion(unitState.Unit.IdleMotion, enGameForm.CurrentGameMode.CurrentTime, false, 0, 1);
		}

		public override void Update(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			if(unitState.Unit.IsDead)
				return;

			// First, check whether we have a command to process...
			Command command = FindApplicableCommand(unitState.Unit);
			// The base OnNewCommand always returns true; an override that returns false lets the
			// enemy search below run.
			if((command != null) && OnNewCommand(unitState.Unit, command))
				return;

			// next, do we have a target to attack?
			if(FindTarget(unitState.Unit, state))
				return;

			SetVelocity(unitState.Unit, unitState.Unit.Position);
			// Next(0, 4000) < 1 holds only when the result is 0, a 1-in-4000 chance on each
			// update.
			if((random.Next(0, 4000) < 1) && (unitState.Unit.IdleSound != null))
				unitState.Unit.IdleSound.Play(Vector3.TransformCoordinate(unitState.Unit.Position, unitState.Unit.CubeFace.FaceToWorldTransform));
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
