using X3D;
using Microsoft.DirectX;

namespace InkWars
{
	/// <summary>
	/// Summary description for Pirate.
	/// </summary>
	public class PirateUnit : Unit
	{
		// The state machine state for this unit
		private PirateStateMachineState smState = null;

		// The ink well we're trying to attack
		public InkWell CurrentTargetInkWell = null;
		/// <summary>
		/// Set by the ink-well collision handlers; PirateMoveInkWellState clears it when a living
		/// pirate leaves that state.
		/// </summary>
		public bool IsPushing = false;

		// Constructors
		public PirateUnit(Player owner) : base(owner, UnitType.Pirate, 
			enGameForm.ResourceManager.CreateModel(new enModelID("Models", "Pirate.mdl")), UnitStateMachine.Pirate)
		{
			// Sounds are created only when a sound device is available; otherwise they stay null.
			if (enGameForm.SoundDevice.IsSoundAvailable)
			{
				attackSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "PirateAttack.wav", 5));
				idleSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "PirateIdle.wav", 2));
				// The pirate reuses the ninja death sound.
				dieSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "ninja_die.wav", 4));
			}
		}

		public PirateUnit(int id, Player owner) : base(
			id, owner, UnitType.Pirate,
			enGameForm.ResourceManager.CreateModel(new enModelID("Models", "Pirate.mdl")), UnitStateMachine.Pirate)
		{
			if (enGameForm.SoundDevice.IsSoundAvailable)
			{
				attackSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "PirateAttack.wav", 5));
				idleSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "PirateIdle.wav", 2));
				// The pirate reuses the ninja death sound.
				dieSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "ninja_die.wav", 4));
			}
		}

		// The state machine state for this unit
		public override enStateMachineState StateMachineState
		{
			get {return smState;}
		}
		
		// Loads resources, sets animations, etc
		public override void Initialize()
		{
			idleMotion = ModelInstance.Model.LoadMotion("Idle");
			walkMotion = ModelInstance.Model.LoadMotion("Walk");
			attackMotion = ModelInstance.Model.LoadMotion("Attack");
			// smState must be set before this; the load order matches NinjaUnit.Initialize.
			UnitStateMachine.Pirate.InitializeState(smState);
			Update();
		}
		
		// Runs the AI state machine for this unit
		public override void AIUpdate()
		{
			StateMachine.Update(smState);
		}

		// Implements Unit.SetStateMachineState
		public override void SetStateMachineState(enStateMachineState state)
		{
			smState = (PirateStateMachineState) state;
		}
	}
}
