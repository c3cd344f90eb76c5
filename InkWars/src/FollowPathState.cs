using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	public class FollowPathState : UnitBaseState
	{
		public FollowPathState(UnitStateMachine stateMachine) : base(stateMachine)
		{
		}

		protected override void OnStateEntered(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			unitState.Unit.ModelInstance.PlayMotion(unitState.Unit.WalkMotion, enGameForm.CurrentGameMode.CurrentTime, false, 0, 1);
			// Only robots have a walking sound; it is started here and stopped when the state is
			// left.
			if(unitState.Unit.Type == UnitType.Robot && ((RobotUnit)unitState.Unit).walkSound != null)
				((RobotUnit)unitState.Unit).walkSound.Play(Vector3.TransformCoordinate(unitState.Unit.Position, unitState.Unit.CubeFace.FaceToWorldTransform));
		}

		/// <summary>
		/// Walks from path point to path point; a point on another face takes the unit over the
		/// edge onto that face. An attack-move stops for the enemies on the way.
		/// </summary>
		public override void Update(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			Unit unit = unitState.Unit;
			if(unit.IsDead)
				return;

			// Check whether we need to interrupt our current state because of a new command
			if(FindApplicableCommand(unit) != null)
			{
				unit.StateMachine.SwitchToState(state, (int)UnitState.Idle);
				return;
			}
			if((unit.CurrentCommand.Type == CommandType.AttackMove) && FindTarget(unit, state))
				return;

			UnitPath path = ((MoveCommand)unit.CurrentCommand).Path;
			while((unit.Position - unit.PathPoint.Vector3).LengthSq() <= Unit.CLOSE_ENOUGH_FOR_PATHS_SQUARED)
			{
				if(path.GetNextPoint(unit.PathPoint) == null)
				{
					OnEndOfPath(unit, unitState);
					return;
				}
				if(unit.PathPoint.Face.ID != unit.CubeFace.ID)
				{
					// Onto the next face from where the unit stands near the edge (on that face's plane)
					Vector3 worldPosition = Vector3.TransformCoordinate(unit.Position, unit.CubeFace.FaceToWorldTransform);
					unit.CubeFace.RemoveUnit(unit);
					unit.PathPoint.Face.AddUnit(unit);
					unit.Position = Vector3.TransformCoordinate(worldPosition, unit.CubeFace.InvFaceToWorldTransform);
					unit.Position.Y = 0;
				}
			}
			SetVelocity(unit, unit.PathPoint.Vector3);
		}

		protected override bool OnMessageReceived(enStateMachineState state, enAIMessage msg)
		{
			if(base.OnMessageReceived(state, msg))
				return true;

			return false;
		}

		protected override void OnStateLeft(enStateMachineState state)
		{
			UnitStateMachineState unitState = (UnitStateMachineState)state;
			if(unitState.Unit.Type == UnitType.Robot && ((RobotUnit)unitState.Unit).walkSound != null)
				((RobotUnit)unitState.Unit).walkSound.Stop();
		}

		/// <summary>
		/// Default end of path returns to idle; subclasses can override it.
		/// </summary>
		protected virtual void OnEndOfPath(Unit unit, UnitStateMachineState state)
		{
			unit.StateMachine.SwitchToState(state, (int)UnitState.Idle);
		}
	}
}
