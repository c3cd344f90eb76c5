using System.Collections;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	public abstract partial class UnitBaseState
	{
		/// <summary>
		/// One strike: plays the attack motion and sound and sends the damage (MSG_PLAYER_DAMAGE) to
		/// land AttackStrikeTime later, then the next attack tick (MSG_UNIT_ATTACK) to the unit itself
		/// AttackRate later. A robot in the attack-ink-well state strikes its ink well; a robot whose
		/// tear gas is ready fires it at robots and ninjas instead (FireTearGas to itself).
		/// </summary>
		protected virtual void Attack(Unit unit)
		{
			UnitDefinition definition = UnitDefinition.Definitions[(int)unit.Type];
			float currentTime = enGameForm.CurrentGameMode.CurrentTime;
			Vector3 worldPosition = Vector3.TransformCoordinate(unit.Position, unit.CubeFace.FaceToWorldTransform);
			RobotUnit robot = unit as RobotUnit;

			enAIObject target = unit.CurrentTarget;
			enMotion motion = unit.AttackMotion;
			enSound sound = unit.AttackSound;
			enAIMessage strike = null;
			float strikeTime = definition.AttackStrikeTime;
			if(unit.StateMachineState.CurrentState == UnitStateMachineState.ATTACK_INK_WELL)
			{
				// An ink well takes the damage dealt to units of its color
				target = robot.CurrentTargetInkWell;
				sound = robot.attackInkSound;
				strike = new enAIMessage(unit, enAIMessage.MSG_PLAYER_DAMAGE, definition.AttackDamage[(int)Unit.InkColorToTypeMap[(int)robot.CurrentTargetInkWell.Color]]);
			}
			else if((robot != null) && robot.CanFireTearGas && (unit.CurrentTarget.Type == UnitType.Robot || unit.CurrentTarget.Type == UnitType.Ninja))
			{
				// The grenade does no damage; RobotAttackState launches it on the FireTearGas message
				robot.LastTearGasTime = currentTime;
				target = unit;
				motion = unit.SpecialAttackMotion;
				sound = robot.GasSound;
				strike = new enAIMessage(unit, (int)AIMessageType.FireTearGas, null);
				strikeTime = definition.SpecialAttackStrikeTime;
			}
			else
				strike = new enAIMessage(unit, enAIMessage.MSG_PLAYER_DAMAGE, definition.AttackDamage[(int)unit.CurrentTarget.Type]);

			// Played once, then the model returns to its default (idle) motion
			unit.ModelInstance.PlayMotion(motion, currentTime, true, 0, 1);
			unit.ModelInstance.StopCurrentMotion(currentTime);
			if(sound != null)
				sound.Play(worldPosition);

			enScheduler.Instance.SendDelayedAIMessage(strike, target, currentTime + strikeTime);
			enScheduler.Instance.SendDelayedAIMessage(new enAIMessage(unit, enAIMessage.MSG_UNIT_ATTACK, null), unit, currentTime + definition.AttackRate);
		}

		/// <summary>
		/// Lets the unit react to the ink wells it has walked into and to the friendly units closer
		/// than Unit.MIN_DISTANCE_SQ. The handlers get the wanted direction and speed (per update);
		/// the first one that returns true has adjusted the velocity and ends the check.
		/// </summary>
		protected void AdjustVelocityToAvoidObstacles(Unit unit)
		{
			Vector3 unitVelocity = Vector3.Normalize(unit.Velocity);
			float unitSpeed = unit.Velocity.Length();

			ArrayList inkWells = unit.NearbyInkWells;
			for(int i = 0; i < inkWells.Count; i++)
			{
				InkWell inkWell = (InkWell)inkWells[i];
				if(((unit.Position - inkWell.Position).LengthSq() < inkWell.RadiusSq) && OnInkWellCollision(unit, unitVelocity, unitSpeed, inkWell))
					return;
			}

			// Sorted nearest first, and the unit itself is in the list
			ArrayList units = unit.NearbyFriendlyUnits;
			for(int i = 0; i < units.Count; i++)
			{
				Unit other = (Unit)units[i];
				if(object.ReferenceEquals(other, unit))
					continue;
				if((unit.Position - other.Position).LengthSq() >= Unit.MIN_DISTANCE_SQ)
					return;
				if(OnUnitCollision(unit, unitVelocity, unitSpeed, other))
					return;
			}
		}
	}
}
