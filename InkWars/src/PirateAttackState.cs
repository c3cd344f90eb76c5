using System;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for PirateAttackState.
	/// </summary>
	public class PirateAttackState : AttackState
	{
		/// <summary>
		/// Pirate-specific attack: adds a delayed laser beam on top of the base attack behaviour.
		/// </summary>
		public PirateAttackState(PirateStateMachine stateMachine) : base(stateMachine) {}

		// Handles AI messages
		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			// The base state gets first chance at every message; only messages it leaves unhandled
			// reach the laser code below.
			if (base.OnMessageReceived(state, msg))
				return true;

			// Type 3 is the delayed message that Attack schedules for this same pirate.
			if (msg.Type == (int)AIMessageType.FireLaser)
			{
				PirateUnit unit = ((PirateStateMachineState) state).Pirate;

				Vector3 start = unit.Position;
				Vector3 end = unit.CurrentTarget.Position;
				// Both ends are lifted to the same height so the beam runs level above the face,
				// whatever the heights of the two units.
				start.Y = end.Y = 4f;

				// Add a laser particle system to show the attack
				LaserParticleSystem.Instance.AddLaserBeam(
					Vector3.TransformCoordinate(start, unit.CubeFace.FaceToWorldTransform),	//start
					Vector3.TransformCoordinate(end,   unit.CubeFace.FaceToWorldTransform));	//end

				return true;
			}

			// Message wasn't handled
			return false;
		}

		// Sets the animation etc when we actually attack the unit
		protected override void Attack(Unit unit)
		{
			base.Attack(unit);
			// The beam is timed to appear at 80% of the strike time, so it shows just before the
			// blow lands rather than when the animation starts.
			enScheduler.Instance.SendDelayedAIMessage(
				new enAIMessage(unit, (int)AIMessageType.FireLaser, null), 
				unit,											// To
				enGameForm.CurrentGameMode.CurrentTime +		// Delay
				UnitDefinition.Pirate.AttackStrikeTime*0.8f);
		}
	}
}
