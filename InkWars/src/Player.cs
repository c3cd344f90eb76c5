/*
 * Tracks each player's ink, ink wells, unit limit and active commands, plus a static table of up
 * to MAX_PLAYERS players shared by all instances. The table stays packed. The constructor fills
 * the first free slot, and RemovePlayer shifts later players down and renumbers their IDs, so
 * slots 0 to NumPlayers-1 hold the players. UpdateActivePlayers relies on that packing. Changes to
 * the table and to both counts are made under a lock on the array.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using X3D;

namespace InkWars
{
	public partial class Player : enPlayer
	{
		public const int MAX_PLAYERS = 6;

		/// <summary>
		/// The ID is the index of the first empty slot. Only human players start active and count
		/// toward NumActivePlayers.
		/// </summary>
		public Player(int networkID, bool isHuman) : base(networkID)
		{
			int i;
			lock (players)
			{
				for (i = 0; i < Player.players.Length; i++)
				{
					if (Player.players[i] == null)
					{
						this.id = i;
						break;
					}
				}

				// The slot and the counts are taken inside the lock.
				++Player.numPlayers;
				this.isHuman = isHuman;
				isActive = isHuman;
				if (isHuman)
					++Player.numActivePlayers;

				players[this.id] = this;
			}

			this.InkReserves[(int)InkColor.Yellow]	= GameSettings.Instance.StartingYellowInk;
			this.InkReserves[(int)InkColor.Red]		= GameSettings.Instance.StartingRedInk;
			this.InkReserves[(int)InkColor.Green]	= GameSettings.Instance.StartingGreenInk;
			this.InkReserves[(int)InkColor.Blue]	= GameSettings.Instance.StartingBlueInk;
			
			if (enGameForm.SoundDevice.IsSoundAvailable)
			{
				createSound = enGameForm.ResourceManager.CreateSound(new enSoundID("Sounds", "CreateUnit.wav", 3));
			}
		}

		public static int NumPlayers { get { return numPlayers; } }
		public static int NumActivePlayers { get { return numActivePlayers; } }
		public static Player[] Players { get { return players; } }
		public static Player InteractivePlayer
		{
			get { return interactivePlayer; }
			set { interactivePlayer = value; }
		}
		/// <summary>
		/// Example: with players A, B and C in slots 0 to 2, removing A moves B to slot 0 with ID 0
		/// and C to slot 1 with ID 1. The loop then stops at the now-empty slot 2. If every slot
		/// was full, the loop ends at the last index, which is then cleared.
		/// </summary>
		public static void RemovePlayer(Player player)
		{
			int i;
			lock (players)
			{
				players[player.ID] = null;
				for (i = player.ID; i < Player.players.Length - 1; i++)
				{
					players[i] = Player.players[i + 1];
					if (players[i] == null)
						break;
					players[i].id = i;
				}
				if (i == Player.players.Length - 1)
					players[i] = null;
				--Player.numPlayers;
				// Only an active player counts toward the active total.
				if (player.IsActive)
					--Player.numActivePlayers;
			}
		}

		/// <summary>
		/// IsActive can be set directly, so the count is rebuilt from scratch instead of adjusted.
		/// </summary>
		public static void UpdateActivePlayers()
		{
			int i;
			lock (players)
			{
				numActivePlayers = 0;
				for (i = 0; i < numPlayers; i++)
				{
					if (players[i].IsActive)
						++numActivePlayers;
				}
			}
		}

		public static void ClearPlayers()
		{
			int i;
			lock (players)
			{
				for (i = 0; i < players.Length; i++)
				{
					players[i] = null;
				}
				numPlayers = 0;
				numActivePlayers = 0;
			}
		}

		protected enSound createSound = null;

		public int ID { get { return id; } }
		public bool IsActive
		{
			get { return isActive; }
			set { this.isActive = value; }
		}
		public bool IsHuman { get { return isHuman; } }

		/// <summary>
		/// The event fires only when the value actually changes.
		/// </summary>
		public InkColor CurrentInkColor
		{
			get { return currentInkColor; }
			set
			{
				if (currentInkColor != value)
				{
					currentInkColor = value;
					if (ChangeCurrentInkColor != null)
						ChangeCurrentInkColor(this, EventArgs.Empty);
				}
			}
		}

		public event EventHandler CurrentInkColorChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { ChangeCurrentInkColor += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { ChangeCurrentInkColor -= value; }
		}

		/// <summary>
		/// Adding a well that is already in the list does nothing, so its owner is not reassigned
		/// either.
		/// </summary>
		public void AddInkWell(InkWell inkWell)
		{
			if (!inkWells.Contains(inkWell))
			{
				inkWell.Owner = this;
				inkWells.Add(inkWell);
			}
		}

		public void RemoveInkWell(InkWell inkWell)
		{
			if (inkWells.Contains(inkWell))
			{
				inkWells.Remove(inkWell);
			}
		}

		public void AddInkWellBeingCaptured(InkWell inkWell)
		{
			if (!inkWellsBeingCaptured.Contains(inkWell))
				inkWellsBeingCaptured.Add(inkWell);
		}

		public ArrayList GetInkWellsBeingCaptured()
		{
			return inkWellsBeingCaptured;
		}

		public void RemoveInkWellBeingCaptured(InkWell inkWell)
		{
			if (inkWellsBeingCaptured.Contains(inkWell))
				inkWellsBeingCaptured.Remove(inkWell);
		}

		public int NumOwnedInkWells { get { return this.inkWells.Count; } }
		/// <summary>
		/// Three owned wells at 5 units per well give a limit of 15. With no wells the limit is 0
		/// and CanHaveMoreUnits is false.
		/// </summary>
		public int UnitLimit
		{
			get
			{
				return this.inkWells.Count * GameSettings.Instance.MaxUnitsPerInkWell;
			}
		}
		public int NumUnits { get { return numUnits; } }
		public int GetNumUnitsByType(UnitType type) { return numUnitsByType[(int)type]; }
		public bool CanHaveMoreUnits
		{
			get
			{
				return this.numUnits < UnitLimit;
			}
		}

		public void UpdateUnitRegen()
		{
			// Compares squared distances against the squared radius, which avoids a square root
			// per unit. regenRate is the hit points gained per time step.
			float activationRadius = InkWellDefinition.Instance.GetActivationRadiusSq();
			float regenRate = InkWellDefinition.Instance.UnitRegenRate * enGameForm.CurrentGameMode.TimeStep;
			for (int i = 0; i < this.inkWells.Count; i++)
			{
				InkWell inkWell = (InkWell)inkWells[i];

				ArrayList nearbyUnits = inkWell.NearbyUnits;
				for (int j = 0; j < nearbyUnits.Count; j++)
				{
					Unit unit = (Unit)nearbyUnits[j];

					// sorted by distance, so we can break out if we pass the activation radius
					if ((unit.Position - inkWell.Position).LengthSq() > activationRadius)
						break;

					// Only units of the well's color that this player owns regain hit points.
					if (unit.Color == inkWell.Color && unit.Owner.ID == this.ID)
						unit.HitPoints += regenRate;
				}
			}
		}

		private static Random spawnRand = new Random();
		public void SpawnUnits()
		{
			// Issues one build command per unit type and stops early once the unit limit is
			// reached. Each location is random in X and Z from -25 to 24, because Random.Next(50)
			// returns 0 to 49.
			for (int i = 0; this.CanHaveMoreUnits && i < (int)UnitType.NumTypes; i++)
			{
				Vector3 location = new Vector3(spawnRand.Next(50) - 25f, 0, spawnRand.Next(50) - 25f);
				BuildUnitCommand cmd = new BuildUnitCommand((UnitType)i, this.StartingFace, location, 0, Unit.TypeToInkColorMap[i]);
				ExecuteCommand(cmd);
			}
		}

		/// <summary>
		/// Callers get a read-only wrapper, so commands can't be added or removed from outside.
		/// </summary>
		public ArrayList ActiveCommands { get { return ArrayList.ReadOnly(activeCommands); } }
		public void RenderCommands()
		{
			foreach (Command command in activeCommands)
			{
				command.Render();
			}
		}

		public void UpdateCommands()
		{
			for (int i = 0; i < activeCommands.Count; i++)
			{
				Command command = (Command)activeCommands[i];
				// Decrementing i after RemoveAt keeps the loop from skipping the command that
				// moves into the removed slot.
				if (command.Update())
				{
					activeCommands.RemoveAt(i--);
					command.Dispose();
				}
			}
		}

		private static int numPlayers = 0;
		private static int numActivePlayers = 0;

		private int id;
		private InkColor currentInkColor = InkColor.Red;
		private bool isActive = true;
		private bool isHuman = false;
		private int numUnits = 0;
		private int[] numUnitsByType = new int[(int)UnitType.NumTypes];
		private ArrayList activeCommands = new ArrayList(10);
		private ArrayList inkWells = new ArrayList(12);
		private ArrayList inkWellsBeingCaptured = new ArrayList(12);

		public int StartingFace = -1;
		public PlayerStats PlayerStats = null;

		public float[] InkReserves = new float[InkWellDefinition.NUM_INK_COLORS];

		/// <summary>
		/// Fixed at MAX_PLAYERS slots. The array is also the lock object for every change to the
		/// table and the counts.
		/// </summary>
		private static Player[] players = new Player[MAX_PLAYERS];
		private static Player interactivePlayer = null;

		private event EventHandler ChangeCurrentInkColor;
	}
}
