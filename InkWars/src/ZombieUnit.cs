/*
 * Gives a Unit the zombie model, sounds and zombie state machine. The two constructors differ only
 * in whether an ID is passed to the base. The unit's state lives in smState, which
 * SetStateMachineState assigns and which Initialize and AIUpdate hand to the zombie state machine.
 */
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.Direct3DX;
using X3D;

namespace InkWars
{
	public class ZombieUnit : Unit
	{
		public ZombieUnit(Player owner) : base(owner, UnitType.Zombie, enGameForm.ResourceManager.CreateModel(new enModelID("Models", "Zombie.mdl")), UnitStateMachine.Zombie)
		{
			// The sound fields stay null when no sound device is available.
			if (enGameForm.SoundDevice.IsSoundAvailable)
			{
				attackSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "ZombieAttack.wav", 5));
				idleSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "ZombieIdle.wav", 3));
				dieSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "die.wav", 4));
			}
		}

		public ZombieUnit(int id, Player owner) : base(id, owner, UnitType.Zombie, enGameForm.ResourceManager.CreateModel(new enModelID("Models", "Zombie.mdl")), UnitStateMachine.Zombie)
		{
			if (enGameForm.SoundDevice.IsSoundAvailable)
			{
				attackSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "ZombieAttack.wav", 5));
				idleSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "ZombieIdle.wav", 3));
				dieSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "die.wav", 4));
			}
		}

		private ZombieStateMachineState smState = null;

		public override enStateMachineState StateMachineState { get { return smState; } }

		/// <summary>
		/// Motions are loaded before the state machine is initialized, and then Update runs once
		/// straight away.
		/// </summary>
		public override void Initialize()
		{
			idleMotion = this.ModelInstance.Model.LoadMotion("Idle");
			walkMotion = this.ModelInstance.Model.LoadMotion("Walk");
			attackMotion = this.ModelInstance.Model.LoadMotion("Attack");
			UnitStateMachine.Zombie.InitializeState(smState);
			Update();
		}

		public override void AIUpdate()
		{
			StateMachine.Update(smState);
		}

		public override void SetStateMachineState(enStateMachineState state)
		{
			// Any state that is not a ZombieStateMachineState makes the cast throw
			// InvalidCastException.
			smState = (ZombieStateMachineState)state;
		}
	}
}
