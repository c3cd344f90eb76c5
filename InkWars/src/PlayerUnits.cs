using System;
using Microsoft.DirectX;
using X3D;

namespace InkWars
{
	/// <summary>
	/// The player's units, commands and ink
	/// </summary>
	public partial class Player
	{
		/// <summary>
		/// Creates a unit of this player; a negative id takes the next object ID
		/// </summary>
		internal Unit CreateUnit(UnitType type, int id)
		{
			switch (type)
			{
				case UnitType.Pirate:	return (id < 0) ? new PirateUnit(this) : new PirateUnit(id, this);
				case UnitType.Ninja:	return (id < 0) ? new NinjaUnit(this) : new NinjaUnit(id, this);
				case UnitType.Robot:	return (id < 0) ? new RobotUnit(this) : new RobotUnit(id, this);
				default:				return (id < 0) ? new ZombieUnit(this) : new ZombieUnit(id, this);
			}
		}

		/// <summary>
		/// Puts a unit (its position already set in face coordinates) on a face and into the game
		/// </summary>
		public void AddUnit(Unit unit, CubeFace face)
		{
			face.AddUnit(unit);
			unit.Initialize();
			enScheduler.Instance.ScheduleForWorldUpdates(unit);
			enScheduler.Instance.ScheduleForAIUpdates(unit);

			++numUnits;
			++numUnitsByType[(int)unit.Type];
		}

		/// <summary>
		/// Takes a dying unit off its face and out of the unit counts.
		/// The simulation stops updating it at the next sync frame.
		/// </summary>
		public void RemoveUnit(Unit unit)
		{
			unit.CubeFace.RemoveUnit(unit);

			--numUnits;
			--numUnitsByType[(int)unit.Type];
		}

		/// <summary>
		/// Runs a command on the frame it is scheduled for. Null commands only keep the
		/// lockstep going; a build command spends ink and builds the unit at once; every
		/// other command stays active for the units until it times out.
		/// </summary>
		public void ExecuteCommand(Command command)
		{
			if (command.Type == CommandType.BuildUnit)
			{
				BuildUnitCommand build = (BuildUnitCommand)command;
				int color = (int)build.Color;
				int cost = UnitDefinition.Definitions[(int)build.UnitType].Cost;

				// Ink and unit limit may have changed since the command was drawn
				if (InkReserves[color] < cost || !CanHaveMoreUnits)
					return;

				InkReserves[color] -= cost;
				Unit unit = CreateUnit(build.UnitType, -1);
				unit.Position = build.Location;
				AddUnit(unit, World.Instance.GetFaceByID(build.FaceID));

				if (PlayerStats != null)
				{
					PlayerStats.InkSpent[color] += cost;
					++PlayerStats.UnitsBuilt[color];
				}

				if (createSound != null)
					createSound.Play(Vector3.TransformCoordinate(unit.Position, unit.CubeFace.FaceToWorldTransform));

				// Artificial players build on the host only (SpawnUnits),
				// the clients get these units through the sync messages
				if (!isHuman)
					Simulation.Instance.AddNewUnit(unit);
			}
			else if (command.Type != CommandType.Null)
			{
				command.StartCountdown();
				activeCommands.Add(command);
			}
		}

		/// <summary>
		/// Each owned ink well produces ink of its color
		/// </summary>
		public void UpdateInkReserves()
		{
			int[] numInkWellsByColor = new int[InkWellDefinition.NUM_INK_COLORS];
			for (int i = 0; i < inkWells.Count; i++)
			{
				++numInkWellsByColor[(int)((InkWell)inkWells[i]).Color];
			}

			float inkPerInkWell = InkWellDefinition.Instance.InkRegenRate * enGameForm.CurrentGameMode.TimeStep;
			for (int i = 0; i < numInkWellsByColor.Length; i++)
			{
				float ink = numInkWellsByColor[i] * inkPerInkWell;
				InkReserves[i] += ink;
				if (PlayerStats != null)
					PlayerStats.InkProduced[i] += ink;

				InGameMode.Instance.GameStats.RecordInkWellCount(this, (InkColor)i, numInkWellsByColor[i], inkWells.Count);
			}
		}
	}
}
