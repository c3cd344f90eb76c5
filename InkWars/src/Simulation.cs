using System;
using System.Collections;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using X3D;
using XNetwork;

namespace InkWars
{
	/// <summary>
	/// Main simulation class - there should be one of us created per game
	/// </summary>
	public partial class Simulation : enDisposableObject
	{
		/// <summary>
		/// We try to sync data with the group every N frames
		/// </summary>
		private const int SYNC_MSG_FRAME_INTERVAL = 5;

		/// <summary>
		/// During sync we send at most N objects
		/// </summary>
		private const int NUM_OBJS_PER_SYNC_MESSAGE = 18;

		// Static singleton instance
		private static Simulation instance = null;

		// The 1 and only game world (created by us)
		private World world = null;

		// Scheduler (created by us)
		private enScheduler scheduler = null;

		// Command queue (created by us)
		private CommandQueue commandQueue = null;

		// Command messages that have been queued up by us but
		// haven't yet been sent to all players
		private ArrayList pendingCommands = new ArrayList(2);

		// World objects that died this frame
		private ArrayList deadObjs = new ArrayList(20);

		// New units made this frame
		private ArrayList newUnits = new ArrayList(20);

		// The next world object ID to assign
		private int nextObjectID = 0;

		// Load game message which contains all player info
		private LoadGameMessage loadGameMessage;

		// Parameters for spawning
		private float spawnFrequency = -1;
		private float lastSpawnTime = 0.0f;

		// Progress bar for showing inkwell captures
		private ProgressBar progressBar = null;

		// Inkwells
		private ArrayList inkWells = new ArrayList(24);

		// For making sure we send sync messages and
		// when we send them, we group messages into frames
		// so we can guarantee simultaneous syncs across
		// all machines
		private int nextFrameToSendSyncMessage = SYNC_MSG_FRAME_INTERVAL;

		// Used for updating units
		private int lastObjID = -1;
		private int nextIdx = 0;

		/// <summary>
		/// Player's can show everyone's commands or just their own
		/// </summary>
		public bool ShowAllPlayersCommands = false;

		/// <summary>
		/// Constructor
		/// </summary>
		public Simulation(LoadGameMessage loadGameMessage, GameDifficulty difficulty)
		{
			instance = this;
			this.loadGameMessage = loadGameMessage;

			switch (difficulty)
			{
				case GameDifficulty.Medium:
					spawnFrequency = GameSettings.Instance.MediumDifficultySpawnFrequency;
					break;
				case GameDifficulty.Hard:
					// Easy leaves spawnFrequency at -1, which turns off host spawning in Update,
					// while Hard spawns every second.
					spawnFrequency = 1.0f;
					break;
			}

			scheduler = new enScheduler();

			MultiplayerGameMode gameMode = (MultiplayerGameMode)enGameForm.CurrentGameMode;

			world = new World();
			for (int i = 0; i < World.Instance.Faces.Length; i++)
			{
				// A face with no matching network player gets a placeholder player with network ID
				// 0. Such players are treated as artificial for spawning and stats.
				Player player = (Player)gameMode.Network.FindPlayerByNetworkID(loadGameMessage.GetPlayerForFace(i));
				if (player == null)
				{
					player = new Player(0, false);
				}
				player.StartingFace = i;
				CreateStartingUnitsForPlayer(player, World.Instance.Faces[i]);
				ArrayList faceInkWells = World.Instance.Faces[i].GetInkWells();
				// Each face's inkwells start out owned by the player on that face. Their total
				// sets the target that CheckForWinner compares against.
				inkWells.AddRange(faceInkWells);
				for (int j = 0; j < faceInkWells.Count; j++)
				{
					player.AddInkWell((InkWell)faceInkWells[j]);
				}
			}

			commandQueue = new CommandQueue();

			progressBar = new ProgressBar();
		}

		/// <summary>
		/// Access to the static instance
		/// </summary>
		public static Simulation Instance { get { return instance; } }

		#region Adding and Removing World Objects

		/// <summary>
		/// Generate a unique object ID for a request
		/// Not thread safe
		/// </summary>
		public int GetNextObjectID()
		{
			// IDs only ever go up from zero and are never reused; they repeat only if the counter
			// overflows.
			return nextObjectID++;
		}

		/// <summary>
		/// Marks an object for deletion the next time it is appropriate to delete it
		/// </summary>
		public void AddDeadWorldObject(WorldObject obj)
		{
			deadObjs.Add(obj);
		}

		/// <summary>
		/// Called for notification of new units
		/// </summary>
		public void AddNewUnit(Unit unit)
		{
			newUnits.Add(unit);
		}

		/// <summary>
		/// Remove an inkwell from the sim. Called from inkwell or room on death of inkwell
		/// </summary>
		public void RemoveInkWell(InkWell w)
		{
			inkWells.Remove(w);
		}

		#endregion

		/// <summary>
		/// Queues a command message for sending over the network
		/// </summary>
		/// <param name="msg"></param>
		public void QueueCommandForSending(CommandMessage msg)
		{
			pendingCommands.Add(msg);
		}

		/// <summary>
		/// The command queue should be the sole source for when
		/// we execute commands as game time progresses forward in the simulation
		/// </summary>
		public CommandQueue CommandQueue { get { return commandQueue; } }

		/// <summary>
		/// Render all world objects
		/// </summary>
		public void Render()
		{
			world.Render();

			if (ShowAllPlayersCommands)
			{
				for (int i = 0; i < Player.NumPlayers; i++)
				{
					Player.Players[i].RenderCommands();
				}
			}
			else
			{
				Player.InteractivePlayer.RenderCommands();

				// Also, render inkwell capture progress bars
				// Use the inkwell's cube face to transform the progress bars position so it
				// gets the 3d look on the appropriate box face
				ArrayList capturedInkWells = Player.InteractivePlayer.GetInkWellsBeingCaptured();
				if (capturedInkWells.Count > 0)
				{
					progressBar.BeginRender();
					for (int i = 0; i < capturedInkWells.Count; i++)
					{
						InkWell w = (InkWell)capturedInkWells[i];
						if (w.CubeFace.Visible)
						{
							Vector3 basePosition = new Vector3(w.Position.X, 
								w.ModelInstance.Model.Height + 2.0f,
								w.Position.Z);
							// Progress rises from 0 to 1 over TimeToCapture, measured from when
							// the capture began.
							float percentage = 
								(enGameForm.CurrentGameMode.CurrentTime - w.CaptureState.StartTime) / InkWellDefinition.Instance.TimeToCapture;

							progressBar.Render(Vector3.TransformCoordinate(basePosition, w.CubeFace.FaceToWorldTransform), 
								percentage, System.Drawing.Color.Salmon);
						}
					}
					progressBar.EndRender();
				}
			}
		}


		/// <summary>
		/// Called just before rendering and after logic updates
		/// </summary>
		public bool Update()
		{
			// Only if we're on the next frame can we issue commands
			InGameMode gameMode = (InGameMode)enGameForm.CurrentGameMode;

			// Commands run only on the scheduled frame. The simulation holds game time until every
			// peer's commands for that frame have arrived, keeping all machines in lockstep.
			if (gameMode.FrameNumber == gameMode.NextFrameNumberToExecuteCommands)
			{
				// Check to see if we have anything for this frame yet or not
				ArrayList commandsForThisFrame;
				if (!commandQueue.GetCommandsForThisFrame(out commandsForThisFrame))
				{
					// When the commands for this frame are sent, then we can advance game time
					// by signaling the gamemode we can advance
					gameMode.CanAdvanceTime = false;
					return false;
				}
				else
				{
					// We've got the commands for this frame,
					// notify the gamemode we can advance game time, but
					// before game time is actually advanced, we
					// will execute the commands
					gameMode.CanAdvanceTime = true;
					for (int i = 0; i < commandsForThisFrame.Count; i++)
					{
						Command command = (Command)commandsForThisFrame[i];

						Player player =
							(Player)gameMode.Network.FindPlayerByNetworkID(command.PlayerNetworkID);
						// Players not known to the network, such as network ID 0 placeholders, are
						// found by matching network IDs. If none matches, player stays null and
						// the next line throws.
						if (player == null)
						{
							for (int j = 0; j < Player.NumPlayers; j++)
							{
								if (Player.Players[j].NetworkID == command.PlayerNetworkID)
								{
									player = Player.Players[j];
								}
							}
						}

						player.ExecuteCommand(command);
					}

					// If we didn't have a command for this frame, then we should create a startup
					// message so other peers know to at least expect a message even if the player
					// doesn't do anything
					if (gameMode.CommandForCurrentFrame == null)
					{
						// Sends an empty command for a frame CommandFrameDelay ahead, so peers get
						// a message from this player every frame and do not stall waiting.
						pendingCommands.Add(new CommandMessage(gameMode.NetworkFrameNumber + gameMode.CommandFrameDelay,
							new Command(Player.InteractivePlayer.NetworkID)));
					}

					// Advance network frame in preparation for next frame
					gameMode.AdvanceNetworkFrameNumber();
				}
			}

			// Send any pending command messages to all players
			for (int i = 0; i < pendingCommands.Count; i++)
			{
				// Sending happens every call, even on frames where no commands ran, so queued
				// commands leave without delay.
				gameMode.Network.SendMessage((enMessage)pendingCommands[i], enNetwork.AllPlayers);
			}

			pendingCommands.Clear();

			// Update schedulers
			scheduler.SendDelayedMessages();
			scheduler.UpdateAIObjects();
			scheduler.UpdateWorldObjects();

			// Spawning
			bool doSpawn = (gameMode.Network.IsHost && 
				spawnFrequency >= 0.0f && gameMode.CurrentTime >= lastSpawnTime + spawnFrequency);
			if (doSpawn)
			{
				lastSpawnTime = gameMode.CurrentTime;
			}

			// This loop assumes six players, one per face, and indexes Players directly rather
			// than using NumPlayers.
			for (int i = 0; i < Player.MAX_PLAYERS; i++)
			{
				// All players go through the same methods for updating, even though
				// regenration and spawning are only used on the host
				Player.Players[i].UpdateCommands();
				Player.Players[i].UpdateInkReserves();
				Player.Players[i].UpdateUnitRegen();

				// In addition, the host spawns units every now and then for
				// artificial human and ai players to ... artificially ... cause
				// action
				if (doSpawn && Player.Players[i].NetworkID == 0)
				{
					Player.Players[i].SpawnUnits();
				}
			}

			// Determine if anyone owns all the inkwells, if so, they're the winner
			gameMode.Winner = CheckForWinner();

			// Check for sending sync messages and on the host
			// processing sync messages
			Synchronize(gameMode);

			return false;
		}

		#region Winner Checking

		/// <summary>
		/// Determines and returns the winner of the game, or null
		/// if there is no winner yet.
		/// </summary>
		/// <returns></returns>
		private Player CheckForWinner()
		{
			for (int i = 0; i < Player.NumPlayers; i++)
			{
				// A player wins by owning every inkwell still in the simulation; dead inkwells are
				// dropped from the count as they die.
				if (Player.Players[i].NumOwnedInkWells == inkWells.Count)
				{
					return Player.Players[i];
				}
			}
			return null;
		}

		#endregion

		#region Disposal

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				enHelpers.SafeDispose(progressBar);
				progressBar = null;
				enHelpers.SafeDispose(world);
				world = null;
				// The singleton is cleared so Instance stops returning a disposed simulation.
				instance = null;
			}

			base.Dispose(disposing);
		}

		#endregion
	}
}
