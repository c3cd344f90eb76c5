using X3D;
using Microsoft.DirectX;

namespace InkWars
{
	/// <summary>
	/// Summary description for RobotUnit.
	/// </summary>
	public class RobotUnit : Unit
	{
		// The state machine state for this unit
		private RobotStateMachineState smState = null;

		// Sounds
		public enSound gasSound = null;
		/// <summary>
		/// Loops while the robot follows a path.
		/// </summary>
		public enSound walkSound = null;
		public enSound attackInkSound = null;

		// The ink well we're trying to attack
		public InkWell CurrentTargetInkWell = null;

		// For determining if we hit our time limit
		public float LastTearGasTime = -200;

		// Constructors
		public RobotUnit(Player owner) : base(owner, UnitType.Robot, 
			enGameForm.ResourceManager.CreateModel(new enModelID("Models", "Robot.mdl")), UnitStateMachine.Robot)
		{
			if (enGameForm.SoundDevice.IsSoundAvailable)
			{
				attackSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "RobotAttack.wav", 5));
				idleSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "RobotIdle.wav", 2));
				gasSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "RobotGas.wav", 3));
				walkSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "RobotWalk.wav", 3, true));
				attackInkSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "RobotAttackInk.wav", 4));
				dieSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "Robot_Die.wav", 3));
			}
		}

		public RobotUnit(int id, Player owner) : base(
			id, owner, UnitType.Robot,
			enGameForm.ResourceManager.CreateModel(new enModelID("Models", "Robot.mdl")), UnitStateMachine.Robot)
		{
			if (enGameForm.SoundDevice.IsSoundAvailable)
			{
				attackSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "RobotAttack.wav", 5));
				idleSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "RobotIdle.wav", 2));
				gasSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "RobotGas.wav", 3));
				walkSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "RobotWalk.wav", 3, true));
				attackInkSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "RobotAttackInk.wav", 4));
				dieSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "Robot_Die.wav", 3));
			}
		}

		// Whether the robot can fire the tear gas (as opposed to a normal grenade shot)
		public bool CanFireTearGas
		{
			// With LastTearGasTime starting at -200, gas is ready from the start whenever
			// SpecialAttackRate is at most 200 plus the current time.
			get {return (enGameForm.CurrentGameMode.CurrentTime - LastTearGasTime >= UnitDefinition.Robot.SpecialAttackRate);}
		}

		// The state machine state for this unit
		public override enStateMachineState StateMachineState
		{
			get {return smState;}
		}

		// Sound for spraying the tear gas
		public enSound GasSound {get {return gasSound;}}
		
		// Loads resources, sets animations, etc
		public override void Initialize()
		{
			idleMotion = ModelInstance.Model.LoadMotion("Idle");
			walkMotion = ModelInstance.Model.LoadMotion("Walk");
			attackMotion = ModelInstance.Model.LoadMotion("Attack");
			// The special attack plays the same "Attack" motion as the normal attack.
			specialAttackMotion = ModelInstance.Model.LoadMotion("Attack");
			// smState must have been assigned before this call.
			UnitStateMachine.Robot.InitializeState(smState);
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
			// Throws if a state that is not a RobotStateMachineState is passed.
			smState = (RobotStateMachineState) state;
		}
	}
}
