/*
 * Common base for units and ink wells in the game world. It adds an owner, cube face, path point,
 * hit points and current command to the engine's world object, plus a rotating owner tag.
 * Subclasses provide their state machine state and Initialize. Setting HitPoints fades the model
 * by the fraction of health left, and setting CurrentCommand records the command's start time so
 * the same command is not picked up again.
 */
using System;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	public abstract class WorldObject : enWorldObject
	{
		private const float	OWNER_TAG_ROT_VELOCITY = (float)Math.PI; // (in game time, not system time, so the period is 2 seconds)
		private static Random random = new Random();	// The random # generator

		private Command		currentCommand = null;
		private float		ownerTagRotation;
		private float		hitPoints = 0;

		protected enMotion	idleMotion = null;

		public Player Owner = null;
		public CubeFace CubeFace = null;
		/// <summary>
		/// Public and not set here; StationaryState compares it with the squared activation radius.
		/// </summary>
		public float DistanceSq = 0.0f;
		public float LastCommandStartTime = 0.0f; // Time of previous command execution, so we don't repeat the same command.
		public UnitPath.Point PathPoint = null;

		public WorldObject(enStateMachine stateMachine, enModelInstance modelInstance) 
			: base(Simulation.Instance.GetNextObjectID(), stateMachine, modelInstance)
		{
			// Gives a random start phase of Next(360) degrees times π/180; for example, 90 gives
			// π/2 radians.
			ownerTagRotation = random.Next(360) * OWNER_TAG_ROT_VELOCITY * (1.0f / 180.0f);
		}

		public WorldObject(int id, enStateMachine stateMachine, enModelInstance modelInstance) 
			: base(id, stateMachine, modelInstance)
		{
			ownerTagRotation = random.Next(360) * OWNER_TAG_ROT_VELOCITY * (1.0f / 180.0f);
		}

		public enMotion IdleMotion { get { return idleMotion; } }
		public float OwnerTagRotation { get { return ownerTagRotation; } }

		public void UpdateOwnerTagRotation()
		{
			// Advances π radians per game second, so a full turn takes 2 seconds; passing 2π
			// resets the angle to 0 instead of carrying the overshoot.
			ownerTagRotation += OWNER_TAG_ROT_VELOCITY * X3D.enGameForm.CurrentGameMode.TimeStep;
			if(ownerTagRotation > X3D.Angle.TwoPI)
				ownerTagRotation = 0;
		}

		public float HitPoints
		{
			get { return hitPoints; }
			set
			{
				hitPoints = value;
				if(hitPoints > MaxHitPoints)
					hitPoints = MaxHitPoints;
				// Alpha follows health: 500 of 1000 hit points draws the model at half opacity.
				ModelInstance.AlphaMultiplier = hitPoints / MaxHitPoints;
			}
		}
		public float MaxHitPoints;
		public bool IsDead { get { return HitPoints <= 0; } }
		public Command CurrentCommand
		{
			get { return currentCommand; }
			set
			{
				currentCommand = value;
				// A null command leaves LastCommandStartTime unchanged, so older commands stay
				// blocked after the command is cleared.
				if(currentCommand != null)
					LastCommandStartTime = currentCommand.StartTime;
			}
		}

		public abstract enStateMachineState StateMachineState { get; }
		public abstract void Initialize();
		public abstract void SetStateMachineState(enStateMachineState state);
	}
}
