/*
 * Base for all unit states, holding the behaviour they share: damage and death handling for
 * MSG_PLAYER_DAMAGE, picking up new player commands, choosing an enemy, and turning a destination
 * into a scaled, obstacle-adjusted velocity and a facing. Derived states call
 * FindApplicableCommand and FindTarget from Update and switch state on the results, and they call
 * SetVelocity to steer. When a unit dies, the host also records the kill. If a zombie killed a
 * non-zombie, the host creates a zombie for the killer's owner at the victim's position.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	public abstract partial class UnitBaseState : enStateMachine.State
	{
		protected UnitBaseState(UnitStateMachine stateMachine) : base(stateMachine)
		{
		}

		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			// Returning true for a dead unit swallows every message, so derived states never act
			// on one.
			if(unitState.Unit.IsDead)
				return true; // ignore messages now

			if(msg.Type == enAIMessage.MSG_PLAYER_DAMAGE)
			{
				// Damage can take HitPoints below zero, since the setter caps only the top; IsDead
				// becomes true at zero or less.
				unitState.Unit.HitPoints -= (int)msg.Data;

				if(unitState.Unit.IsDead)
				{
					Simulation.Instance.AddDeadWorldObject(unitState.Unit);
					unitState.Unit.Owner.RemoveUnit(unitState.Unit);
					if(unitState.Unit.dieSound != null)
						unitState.Unit.dieSound.Play(Vector3.TransformCoordinate(unitState.Unit.Position, unitState.Unit.CubeFace.FaceToWorldTransform));

					// The death stats are recorded and a zombie is created only on the host.
					if(((MultiplayerGameMode)enGameForm.CurrentGameMode).Network.IsHost) // Host adds the zombie
					{
						Unit killer = (Unit)msg.Sender;
						InGameMode.Instance.GameStats.RecordDeath(unitState.Unit, killer); // record who really did it

						// All three conditions are needed: the owner has room for another unit,
						// the killer is a zombie, and the victim is not already one.
						if(killer.Owner.CanHaveMoreUnits && (killer.Type == UnitType.Zombie) && (unitState.Unit.Type != UnitType.Zombie))
						{
							// convert to zombie at the location of the victim
							ZombieUnit zombie = new ZombieUnit(killer.Owner);
							zombie.Position = unitState.Unit.Position;

							// The zombie is placed on the killer's cube face and then registered
							// with the simulation.
							killer.Owner.AddUnit(zombie, killer.CubeFace);
							Simulation.Instance.AddNewUnit(zombie);
							InGameMode.Instance.GameStats.RecordZombieConversion(zombie);
						}
					}
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Scans the owner's active commands from the end backward and returns the first one found
		/// that started after the unit's LastCommandStartTime and applies to the unit; null means
		/// there is no new command. For example, with LastCommandStartTime 5, commands starting at
		/// 3 and 8 that both apply yield the one at 8.
		/// </summary>
		protected Command FindApplicableCommand(Unit unit)
		{
			ArrayList commands = unit.Owner.ActiveCommands;
			for(int i = commands.Count - 1; i >= 0; i--)
			{
				Command command = (Command)commands[i];

				// if we haven't executed this command before and the command pertains to us
				if((command.StartTime > unit.LastCommandStartTime) && command.AppliesToUnit(unit))
					return command;
			}

			// reached the end of the list w/o finding a command
			return null;
		}

		/// <summary>
		/// Setting CurrentCommand also sets LastCommandStartTime, so FindApplicableCommand will not
		/// return this command again. Move and AttackMove lead to MoveToPath, and Rally and Attack
		/// lead to MoveToRallyPoint; any other type switches nothing but still returns true.
		/// </summary>
		protected virtual bool OnNewCommand(Unit unit, Command command)
		{
			unit.CurrentCommand = command;
			switch(command.Type)
			{
				case CommandType.Move:
				case CommandType.AttackMove:
					unit.StateMachine.SwitchToState(unit.StateMachineState, (int)UnitState.MoveToPath);
					break;
				case CommandType.Rally:
				case CommandType.Attack:
					unit.StateMachine.SwitchToState(unit.StateMachineState, (int)UnitState.MoveToRallyPoint);
					break;
			}
			return true;
		}

		/// <summary>
		/// Builds a direction around an obstacle from two parts. The first is the side of the
		/// unit-to-obstacle line the velocity leans toward, weighted by k, the velocity's component
		/// toward the obstacle. The second is a push away from the obstacle, weighted by 1 - k.
		/// With a unit-length velocity aimed straight at the obstacle, k is 1 and the result is
		/// purely sideways; with a velocity at right angles, k is 0 and the result points straight
		/// away.
		/// </summary>
		protected Vector3 GoAroundObstacle(Vector3 obstaclePos, float radiusSq, Vector3 unitVelocity, Vector3 unitPos)
		{
			// Determine surface orientation
			Vector3 surfacePointerUnit = Vector3.Normalize(obstaclePos - unitPos);	// Normalized pointer from the unit to obstacle
			// Crossing with the up axis gives a horizontal vector at right angles to the line to
			// the obstacle; negating it gives the other side.
			Vector3 crossprod0 = Vector3.Cross(surfacePointerUnit, new Vector3(0, 1, 0));
			Vector3 crossprod1 = Vector3.Scale(crossprod0, -1);
			Vector3 perpendicular = crossprod0;
			if(Vector3.Dot(unitVelocity, crossprod1) > Vector3.Dot(unitVelocity, crossprod0))
				perpendicular = crossprod1;

			// Calculate resulting velocity vector
			// of the unit when moving around obstacle
			// with collision perpendicular to the surface
			float k = Vector3.Dot(unitVelocity, surfacePointerUnit);
			float k_inv = 1.0f - k;
			Vector3 avoidanceVelocity = Vector3.Scale(perpendicular, k) + Vector3.Scale(surfacePointerUnit, -k_inv);

			return avoidanceVelocity;
		}

		protected virtual bool OnUnitCollision(Unit unit, Vector3 unitVelocity, float unitSpeed, Unit other)
		{
			// Only the lower-priority unit gives way: it is pushed directly away from the other
			// unit at its own speed. Returns false when this unit has priority.
			if(other.IsHigherPriority(unit))
			{
				unit.Velocity += Vector3.Scale(Vector3.Normalize(unit.Position - other.Position), unitSpeed);
				return true;
			}
			return false;
		}

		protected virtual bool OnInkWellCollision(Unit unit, Vector3 unitVelocity, float unitSpeed, InkWell inkWell)
		{
			// Steers around the well at twice the unit's speed and always reports the collision as
			// handled.
			unit.Velocity += Vector3.Scale(GoAroundObstacle(inkWell.Position, inkWell.RadiusSq, unitVelocity, unit.Position), unitSpeed * 2);
			return true;
		}

		protected void SetVelocity(Unit unit, Vector3 point)
		{
			// Normalized first so SetRotationMatrix sees a unit-length direction, keeping X within
			// -1..1 for Acos.
			unit.Velocity = Vector3.Normalize(point - unit.Position);
			SetRotationMatrix(unit);
			// Scales the direction to a distance per update: the type's Speed times the game time
			// step.
			unit.Velocity = Vector3.Scale(unit.Velocity, UnitDefinition.Definitions[(int)unit.Type].Speed * enGameForm.CurrentGameMode.TimeStep);
			AdjustVelocityToAvoidObstacles(unit);

			// Tear gas slows the final velocity, after obstacle adjustment.
			if(unit.IsAffectedByTearGas)
				unit.Velocity = Vector3.Scale(unit.Velocity, GameSettings.Instance.TearGasMovementModifier);
		}

		protected virtual void SetRotationMatrix(Unit unit)
		{
			// Idle units keep their current facing.
			if(unit.StateMachineState.CurrentState == (int)UnitState.Idle)
				return;

			// A unit with a path leader copies the leader's rotation instead of computing its own.
			if(unit.HasPathLeader)
			{
				unit.RotationMatrix = unit.PathLeader.RotationMatrix;
				return;
			}

			// Normal behavior:
			// Make the unit "look" toward motion direction.
			// It looks inside the box, thus, rotations are reverse.
			float fAngle = (float)Math.Acos(unit.Velocity.X);
			// Acos gives only 0..π, so a negative Z moves the angle past π; for example, velocity
			// (0.6,0,-0.8) gives about 0.927, which becomes about 5.356.
			if(unit.Velocity.Z < 0)
				fAngle = Angle.TwoPI - fAngle;
			unit.RotationMatrix = Matrix.RotationY(-(fAngle - unit.CubeFace.DefaultAngle));
		}

		protected bool FindTarget(Unit unit, enStateMachineState state)
		{
			ArrayList targets = unit.CubeFace.GetAllVisibleUnitsForPlayer(unit.Owner, true);
			if(targets.Count > 0)
			{
				// TargetComparer orders the candidates relative to this unit, and the first one
				// after sorting becomes the target.
				TargetComparer.Sort(targets, unit);
				unit.CurrentTarget = (Unit)targets[0];
				// Finding a target always switches to EngageEnemy, so callers return immediately
				// after a true result.
				unit.StateMachine.SwitchToState(state, (int)UnitState.EngageEnemy);
				return true;
			}

			return false;
		}
	}
}
