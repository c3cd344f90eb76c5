/*
 * Shared enums for the game: command, AI message, network message and unit state kinds,
 * difficulty, unit types and ink colours. Values start at 0 so they can be cast to and from int
 * and used as indexes.
 */
using Microsoft.DirectX;
using Microsoft.Samples.DirectX.UtilityToolkit;

using X3D;
using XNetwork;

namespace InkWars
{
	public enum CommandType : int
	{
		Null = 0,
		Rally,
		Attack,
		Move,
		AttackMove,
		BuildUnit
	}

	public enum AIMessageType : int
	{
		BeingAttacked = 0,
		Damage,
		AttackOver,
		FireLaser,
		FireTearGas
	}

	public enum MessageType : int
	{
		Welcome = 0,
		LoadGame,
		Ready,
		StartGame,
		Command,
		TimeStepUpdate,
		TimeStepReport,
		NewPlayer,
		UpdatePlayer,
		PlayerDropped,
		GameStats,
		Sync
	}

	public enum InkWellState : int
	{
		Stationary = 0,
		Moving
	}

	public enum UnitState : int
	{
		Idle = 0,
		EngageEnemy,
		Attack,
		MoveToPath,
		FollowPath,
		MoveToRallyPoint,
		UnitDefinted,
	}

	public enum GameDifficulty : int
	{
		Easy = 0,
		Medium,
		Hard
	}

	public enum RobotUnitState : int
	{
		Idle = 0,
		EngageEnemy,
		Attack,
		MoveToPath,
		FollowPath,
		MoveToRallyPoint,
		EngageInkWell,
		AttackInkWell
	}

	public enum PirateUnitState : int
	{
		Idle = 0,
		EngageEnemy,
		Attack,
		MoveToPath,
		FollowPath,
		MoveToRallyPoint,
		MoveInkWell
	}

	public enum UnitType : int
	{
		/// <summary>
		/// All is -1, outside the 0 to 3 range of real unit types.
		/// </summary>
		All = -1,
		Pirate = 0,
		Ninja,
		Robot,
		Zombie,
		/// <summary>
		/// NumTypes is the count of unit types, 4, not a type.
		/// </summary>
		NumTypes
	}

	public enum InkColor : int
	{
		Red = 0,
		Green,
		Blue,
		Yellow,
		/// <summary>
		/// NumColors is the count of colours, 4; InGameMode loops up to it to index ink reserves.
		/// </summary>
		NumColors
	}
}
