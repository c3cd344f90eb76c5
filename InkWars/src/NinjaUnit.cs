using X3D;
using Microsoft.DirectX;

namespace InkWars
{
	/// <summary>
	/// Summary description for NinjaUnit.
	/// </summary>
	public class NinjaUnit : Unit
	{
		// The state machine state for this unit
		private NinjaStateMachineState smState = null;

		// Constructors
		public NinjaUnit(Player owner) : base(owner, UnitType.Ninja, 
			enGameForm.ResourceManager.CreateModel(new enModelID("Models", "Ninja.mdl")), UnitStateMachine.Ninja)
		{
			// Without a sound device no sounds are created, and the sound fields stay null.
			if (enGameForm.SoundDevice.IsSoundAvailable)
			{
				attackSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "NinjaAttack.wav", 5));
				dieSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "ninja_die.wav", 4));
			}
		}

		public NinjaUnit(int id, Player owner) : base(
			id, owner, UnitType.Ninja,
			enGameForm.ResourceManager.CreateModel(new enModelID("Models", "Ninja.mdl")), UnitStateMachine.Ninja)
		{
			if (enGameForm.SoundDevice.IsSoundAvailable)
			{
				attackSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "NinjaAttack.wav", 5));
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
			// Motions are loaded before the state machine starts so that its first state can play
			// them.
			idleMotion = ModelInstance.Model.LoadMotion("Idle");
			walkMotion = ModelInstance.Model.LoadMotion("Walk");
			attackMotion = ModelInstance.Model.LoadMotion("Attack");
			// smState must already have been set through SetStateMachineState, or this initializes
			// null.
			UnitStateMachine.Ninja.InitializeState(smState);
			// Placing the model right away keeps it from drawing at the origin before the first
			// frame.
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
			// The cast throws if a state from another unit type is passed.
			smState = (NinjaStateMachineState) state;
		}
	}
}
