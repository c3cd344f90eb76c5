/*
 * Runs the in-game part of a multiplayer match: it loads the game content, draws the scene and
 * turns mouse and keyboard input into commands and camera moves. The constructor hooks network
 * events and starts the mode paused. BeginLoad builds the camera, the particle systems, the
 * Simulation and the HUD, then marks this peer ready. Update(bool) pumps the network and unpauses
 * once the start game message has set startGame. Update() advances the simulation and returns true
 * when quit is set or the simulation's update returns true. Finished strokes are queued for
 * sending a fixed number of frames ahead, and commands from peers are queued for the frame they
 * name.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using X3D;
using XNetwork;


namespace InkWars
{
	/// <summary>
	/// Summary description for InGameMode.
	/// </summary>
	public class InGameMode : MultiplayerGameMode
	{
		/*==================================================================================================*\
		| PUBLIC FIELDS                                                                                      |
		\*==================================================================================================*/

		static InGameMode instance = null;
		/// <summary>
		/// Set by the constructor to the most recently created InGameMode; Update() uses it to
		/// reach GameStats.
		/// </summary>
		public static InGameMode Instance
		{
			get { return instance; }
		}

		public enOrbitCamera Camera
		{
			get { return orbitCam; }
		}

		/*==================================================================================================*\
		| PRIVATE & PROTECTED FIELDS                                                                         |
		\*==================================================================================================*/

		GameStats gameStats;

		/// <summary>
		/// Created in BeginLoad, so it is null until loading has run.
		/// </summary>
		enOrbitCamera orbitCam;
		/// <summary>
		/// True until the first move of a right drag; that move only records lastMovePoint, so the
		/// camera does not jump by the distance from where the previous drag ended.
		/// </summary>
		bool firstMouseMove = true;
		/// <summary>
		/// True while the right button is held, so mouse moves orbit the camera.
		/// </summary>
		bool rdragging      = false;
		/// <summary>
		/// True while the left button is held, so mouse moves add points to the stroke in
		/// CommandCreator.
		/// </summary>
		bool ldragging      = false;
		Point lastMovePoint;
		/// <summary>
		/// Latest cursor position, kept so Render can scroll the camera when the cursor rests at a
		/// screen edge in fullscreen.
		/// </summary>
		Point currentMouse;

		GameDifficulty difficulty;
		/// <summary>
		/// Passed, with the difficulty, to the Simulation built in BeginLoad.
		/// </summary>
		LoadGameMessage loadGameMessage;

		User_Interfaces.InGameHUD HUD;
		User_Interfaces.InGameBackground background;
		Simulation simulation;
		
		/// <summary>
		/// Set by the start game handler and applied once in Update(bool), where it clears Paused.
		/// </summary>
		bool startGame      = false;			
		/// <summary>
		/// Set by Escape or by the OK button after a final message; makes Update() return true and
		/// stops simulation updates.
		/// </summary>
		bool quit           = false;
		/// <summary>
		/// Set once a winner or session-termination message is shown: the OK button then ends the
		/// mode, and later drop or termination messages are not shown.
		/// </summary>
		bool quitWhenErrorButtonPressed = false;
		/// <summary>
		/// Keeps the winner message to one showing; cleared when it is shown.
		/// </summary>
		bool showWinnerNotification     = false;

		/// <summary>
		/// Chosen by OnGameStatsReceived from the player whose name matches the stats' winner; null
		/// until then.
		/// </summary>
		public Player Winner;

		/*==================================================================================================*\
		| CONSTRUCTORS & DESTRUCTORS                                                                         |
		\*==================================================================================================*/

		public InGameMode(Network network, LoadGameMessage loadGameMessage, GameDifficulty difficulty) : base(network)
		{
			instance = this;
			this.loadGameMessage = loadGameMessage;
			this.difficulty = difficulty;
			gameStats = new GameStats(false);

			// A fixed step: the start game message sets it and time step messages change it
			// on every peer in the same frame
			lockFPS = true;

			// No join requests while playing; the game stays paused until every player
			// has loaded and the start game message arrives
			Network.IsPlaying = true;
			Paused = true;
			showWinnerNotification = true;

			Network.StartGame += new Network.MessageHandler(OnNetworkStartGame);
			Network.CommandReceived += new Network.MessageHandler(OnNetworkCommandReceived);
			Network.SessionTerminated += new enNetwork.SessionTerminatedHandler(OnNetworkSessionTerminated);
		}

		/*==================================================================================================*\
		| PUBLIC METHODS                                                                                     |
		\*==================================================================================================*/
		
		#region BeginLoad
		public override bool BeginLoad()
		{
			InkWellDefinition.Load();
			UnitDefinition.Load();
			
			InkWellStateMachine.Create();
			UnitStateMachine.Create();

			enContext context = new enContext();

			orbitCam = new enOrbitCamera(false);
			orbitCam.Speed = 200.0f;
			orbitCam.Position = new Vector3(0.0f, 0.0f, -200.0f);
			orbitCam.Target = new Vector3(0.0f, 0.0f, 0.0f);
			orbitCam.CalculateRotationFromCurrentTarget();
			// The orbit camera becomes the camera of a new context, which the device uses from
			// here on.
			context.Camera = orbitCam;

			enGameForm.Device.CurrentContext = context;

			CommandCreator.Initialize();

			enParticleSystemManager.Initialize();

			LaserParticleSystem.Initialize();

			GrenadeParticleSystem.Initialize();

			TearGasParticleSystem.Initialize();

			simulation = new Simulation(loadGameMessage, difficulty);

			HUD = new User_Interfaces.InGameHUD();
			HUD.ErrorOkButtonClicked += new EventHandler(OnHUDErrorOkButtonClicked);

			background = new User_Interfaces.InGameBackground();

			// Marks this peer as loaded once every part above exists.
			Network.IsReady = true;

			enGameForm.Instance.SetCursor(MainForm.Instance.DrawCursorTexture);

			// The +1 maps StartingFace onto the face numbers used by the F1 to F6 keys, e.g.
			// StartingFace 2 gives JumpFace(3).
			orbitCam.JumpFace(Player.InteractivePlayer.StartingFace+1);


			// The drop handler shows its message on the HUD, so it is attached only after the HUD
			// exists.
			Network.PlayerDropped	       += new enNetwork.PlayerEventHandler(OnNetworkPlayerDropped);
			Network.GameStatsReceived      += new Network.GameStatsReceivedHandler(OnGameStatsReceived);

			// Keeps the gesture cursor in the colour of the current ink.
			Player.InteractivePlayer.CurrentInkColorChanged += new EventHandler(OnCurrentInkColorChanged);

			enGameForm.Instance.CreateMusic("Sounds", "Music.mp3", PlayerSettings.Instance.MusicVolume);

			// CreateMusic may leave Music null; playback is then skipped.
			if (enGameForm.Music != null)
				enGameForm.Music.Play();

			
			// False reports loading as finished in this call, so StepLoad has nothing left to do.
			return false;
		}
		#endregion			//  BeginLoad

		#region StepLoad
		/// <returns>True if still loading, false when done.</returns>
		public override bool StepLoad() {return false;}
		#endregion			//  StepLoad

		public GameStats GameStats
		{
			get { return gameStats; }
		}

		/// <summary>
		/// True once OnGameStatsReceived has found a Winner.
		/// </summary>
		public bool HasWinner
		{
			get { return Winner != null; }
		}

		/*==================================================================================================*\
		| PROTECTED METHODS                                                                                  |
		\*==================================================================================================*/

		#region Dispose
		//=====================================================================
		protected override void Dispose(bool disposing)
		{
			// Set before base.Dispose runs: false when a winner exists, true when the game ends
			// without one.
			disposeNetwork = !HasWinner;
			// With disposing false only the base runs; the HUD, particle systems and simulation
			// are freed only on an explicit dispose.
			if (disposing)
			{
				HUD.Dispose();

				enParticleSystemManager.Destroy();
				TearGasParticleSystem.Destroy();
				enHelpers.SafeDispose(simulation);
			}

			base.Dispose(disposing);
		}
		#endregion			//  Dispose

		#region Device Events
		#region OnInitializeDeviceObjects
		protected override void OnInitializeDeviceObjects() {}
		#endregion			//  OnInitializeDeviceObjects

		#region OnRestoreDeviceObjects
		protected override void OnRestoreDeviceObjects() {}
		#endregion			//  OnRestoreDeviceObjects

		#region OnInvalidateDeviceObjects
		protected override void OnInvalidateDeviceObjects() {}
		#endregion			//  OnInvalidateDeviceObjects

		#region OnDeleteDeviceObjects
		protected override void OnDeleteDeviceObjects() {}
		#endregion			//  OnDeleteDeviceObjects

		#region Render
		protected override void Render()
		{
			// Edge scrolling only in fullscreen: a cursor within 3 pixels of an edge moves the
			// camera 3 units a frame, e.g. X above 1277 on a 1280-wide target gives MoveLR(-3).
			if (!enGameForm.Device.Settings.Windowed)
			{
				if (currentMouse.X < 3)
					orbitCam.MoveLR(3);
				if (currentMouse.X > enGameForm.Device.CurrentRenderTarget.Width - 3)
					orbitCam.MoveLR(-3);

				if (currentMouse.Y < 3)
					orbitCam.MoveUD(3);
				if (currentMouse.Y > enGameForm.Device.CurrentRenderTarget.Height - 3)
					orbitCam.MoveUD(-3);
			}

			// The camera is updated and its view matrix rebuilt before anything is drawn, so the
			// whole frame uses the new view.
			orbitCam.Update();
			orbitCam.CalculateViewMatrix();

			// The scene draws first, then the stroke being drawn, then particles, and the HUD last
			// over everything.
			background.Render();
			simulation.Render();
			CommandCreator.Instance.Render();

			enParticleSystemManager.Instance.Render();

			HUD.Render();
		}
		#endregion			//  Render
		#endregion			//  Device Events
			
		#region Update
		//=====================================================================
		public override bool Update(bool render)
		{
			// The base update runs first, then network messages are processed, then a pending
			// start is applied.
			bool result = base.Update(render);

			Network.Update();

			// One-shot: the flag is cleared as it is used, so a repeated start message only clears
			// Paused again.
			if (startGame)
			{
				Paused = false;
				startGame = false;
			}

			return result;
		}

		protected override bool Update()
		{
			enParticleSystemManager.Instance.Update();
			// When quit is already true the || skips simulation.Update, so the simulation stops
			// advancing as the mode ends.
			bool result = quit || simulation.Update();

			// Runs once after a winner is known: shows the result, pauses play and makes the OK
			// button end the mode.
			if (HasWinner && showWinnerNotification)
			{
				// Writes the name back into the stats this mode exposes.
				Instance.GameStats.Winner = Winner.Name;
        
				string msg = string.Format("{0} has won the game!", Winner.Name);
				// Network IDs, not names, decide whether the local player gets the personal
				// wording.
				if (Winner.NetworkID == Player.InteractivePlayer.NetworkID)
					msg = "You have won he game!";

				showWinnerNotification = false;
				Paused = true;
				HUD.ShowError(msg, false);
				quitWhenErrorButtonPressed = true;
			}

			return result;
		}
		#endregion			//  Update

		#region OnDrawStatusText
		protected override void OnDrawStatusText(enTextHelper textHelper)
		{
			// Shows the selected colour, then one line per colour from 0 to NumColors-1 (four
			// lines), with reserves truncated to whole units.
			textHelper.DrawTextLine("Current Ink Color: {0}", Player.InteractivePlayer.CurrentInkColor.ToString());
			for (int i = 0; i < (int)InkColor.NumColors; ++i)
				textHelper.DrawTextLine("{0} Ink: {1}", ((InkColor)i).ToString(),
					(int)Player.InteractivePlayer.InkReserves[i]);
		}
		#endregion			//  OnDrawStatusText

		#region Mouse
		
		#region OnMouseDown
		//=====================================================================
		protected override void OnMouseDown(MouseEventArgs args)
		{
			base.OnMouseDown (args);

			// The HUD sees the click first, and a click it uses does not reach the game.
			if (HUD.OnMouseDown(args)) return;

			if (Paused) return;
		
			// No drag starts while the frame loop cannot advance time.
			if (!CanAdvanceTime) return;

			if (args.Button == MouseButtons.Right)
			{
				rdragging = true;
			}
 
			if (args.Button == MouseButtons.Left)
			{
				// Starts a stroke at the click point in the current ink colour; mouse moves add
				// points until release.
				CommandCreator.Instance.BeginCommand(args.X, args.Y, Player.InteractivePlayer.CurrentInkColor, false);
				ldragging = true;
			}
			return;
		}
		#endregion			//  OnMouseDown

		#region OnMouseUp
		//=====================================================================
		protected override void OnMouseUp(MouseEventArgs args)
		{
			base.OnMouseUp (args);

			if (HUD.OnMouseUp(args)) return;

			if (Paused) return;

			if (!CanAdvanceTime) return;

			if (args.Button == MouseButtons.Right)
			{
				rdragging = false;
				// Resetting this makes the next right drag start from its own first point.
				firstMouseMove = true;
				return;
			}

			if (args.Button == MouseButtons.Left)
			{
				ldragging = false;
				// EndCommand may return null, in which case nothing is sent.
				Command cmd = CommandCreator.Instance.EndCommand();
				if (cmd != null)
				{
					// One command per frame: a second stroke ending in the same frame is disposed
					// instead of sent.
					if (CommandForCurrentFrame == null)
					{
						CommandForCurrentFrame = cmd;
						// Scheduled CommandFrameDelay frames ahead, e.g. frame 100 with a delay of
						// 3 executes at frame 103.
						simulation.QueueCommandForSending(
							new CommandMessage(NetworkFrameNumber + CommandFrameDelay, cmd));
					}
					else
					{
						cmd.Dispose();
					}
				}
			}
		}
		#endregion			//  OnMouseUp

		#region OnMouseMove
		//=====================================================================
		protected override void OnMouseMove(MouseEventArgs args)
		{
			base.OnMouseMove(args);

			// The cursor position drives edge scrolling and the command circle under the cursor
			currentMouse = new Point(args.X, args.Y);
			CommandCreator.Instance.CursorPos = currentMouse;

			if (HUD.OnMouseMove(args)) return;

			// A right drag orbits the camera by the distance moved since the last move
			if (rdragging)
			{
				if (!firstMouseMove)
				{
					// Moves by the change since the last event, e.g. X going from 200 to 210 gives
					// MoveLR(10).
					orbitCam.MoveLR(args.X - lastMovePoint.X);
					orbitCam.MoveUD(args.Y - lastMovePoint.Y);
				}
				firstMouseMove = false;
				lastMovePoint = currentMouse;
			}

			// A left drag draws the stroke
			if (ldragging)
				CommandCreator.Instance.AddPoint(args.X, args.Y);
		}
		#endregion			//  OnMouseMove

		#region OnMouseWheel
		//=====================================================================
		protected override void OnMouseWheel(MouseEventArgs args)
		{
			// The delta is negated and scaled by 0.1, so a wheel delta of +120 lowers Speed by 12
			// and -120 raises it by 12.
			orbitCam.Speed += -args.Delta * .1f;
			orbitCam.MoveUD(0);
		}
		#endregion			//  OnMouseWheel
		#endregion			//  Mouse

		#region Keyboard

		#region OnKeyDown
		//=====================================================================
		protected override void OnKeyDown(KeyEventArgs args)
		{
			base.OnKeyDown(args);

			// A key the base class handled reaches neither the game nor the HUD.
			if (args.Handled)
				return;

			switch (args.KeyCode)
			{
				case Keys.Up:
					// Raises the step by 1/30 s from the current one, e.g. 1/30 to 2/30, effective
					// CommandFrameDelay frames after the current frame.
					TimeStepUpdateMessage stepUpMsg = new TimeStepUpdateMessage(
						enGameForm.CurrentGameMode.FrameNumber +
							((MultiplayerGameMode)enGameForm.CurrentGameMode).CommandFrameDelay,
						enGameForm.CurrentGameMode.TimeStep + 1.0f / 30.0f,
						(int)((MultiplayerGameMode)enGameForm.CurrentGameMode).CommandFrameDelay);
					// The new step is sent to all players rather than set here.
					Network.SendMessage(stepUpMsg, enNetwork.AllPlayers);
					args.Handled = true;
					break;

				case Keys.Down:
					TimeStepUpdateMessage stepDownMsg = new TimeStepUpdateMessage(
						enGameForm.CurrentGameMode.FrameNumber +
							((MultiplayerGameMode)enGameForm.CurrentGameMode).CommandFrameDelay,
						enGameForm.CurrentGameMode.TimeStep - 1.0f / 30.0f,
						(int)((MultiplayerGameMode)enGameForm.CurrentGameMode).CommandFrameDelay);
					Network.SendMessage(stepDownMsg, enNetwork.AllPlayers);
					args.Handled = true;
					break;
	
				// F1 to F6 jump to faces 1 to 6; these keys stay unhandled.
				case Keys.F1:
					orbitCam.JumpFace(1);
					break;

				case Keys.F2:
					orbitCam.JumpFace(2);
					break;

				case Keys.F3:
					orbitCam.JumpFace(3);
					break;

				case Keys.F4:
					orbitCam.JumpFace(4);
					break;

				case Keys.F5:
					orbitCam.JumpFace(5);
					break;

				case Keys.F6:
					orbitCam.JumpFace(6);
					break;

				case Keys.F7:
					HUD.ShowError("adfona;sdjfna;d", false);
					break;
			}
 
			// Every key that got past the Handled check reaches the HUD, including the arrow keys
			// marked handled above.
			HUD.OnKeyDown(args);
		}
		#endregion			//  OnKeyDown

		#region OnKeyUp
		//=====================================================================
		protected override void OnKeyUp(KeyEventArgs args)
		{
			base.OnKeyUp(args);
			if (!args.Handled)
				HUD.OnKeyUp(args);
		}
		#endregion			//  OnKeyUp

		#region OnKeyPressed
		//=====================================================================
		protected override void OnKeyPressed(KeyPressEventArgs args)
		{
			// KeyChar is compared as a byte, so only the low 8 bits of the character decide the
			// case.
			switch ((byte)args.KeyChar)
			{
				default:
					break;
				case (byte)'\t':
					// Tab is not marked handled, so the HUD also receives it below.
					enGameForm.Instance.ShowStats = !enGameForm.Instance.ShowStats;
					break;
				case (byte)'\\':
					enConsole.ShowDebugWindow = !enConsole.ShowDebugWindow;
					args.Handled = true;
					break;
				case (byte)'`':
					enConsole.ShowCommandWindow = true;
					args.Handled = true;
					break;
				// (byte)Keys.Escape is 27, the Escape character; the quit takes effect when
				// Update() next returns.
				case (byte)Keys.Escape:
				{
					args.Handled = true;
					quit = true;
				}
				break;

				case (byte)'1':
				case (byte)'2':
				case (byte)'3':
				case (byte)'4':
					// Keys '1' to '4' pick ink colours 0 to 3, e.g. '3' - '1' = 2, which is Blue.
					Player.InteractivePlayer.CurrentInkColor = (InkColor)(byte)(args.KeyChar - '1');
					HUD.OnKeyPressed(args);
				break;
			}

			// Keys the switch left unhandled go to the HUD; the base handler always runs last.
			if (!args.Handled)
				HUD.OnKeyPressed(args);

			base.OnKeyPressed(args);
		}
		#endregion			//  OnKeyPressed
		#endregion			//  Keyboard

		#region Misc
		private void OnCurrentInkColorChanged(object sender, EventArgs e)
		{
			// The cursor texture is swapped only while CommandCreator is in gesture mode.
			if (CommandCreator.Instance.GestureMode)
				enGameForm.Instance.SetCursor(MainForm.Instance.
					GetCreateCursorTexture(Player.InteractivePlayer.CurrentInkColor));
		}

		private void OnHUDErrorOkButtonClicked(object sender, EventArgs e)
		{
			// Only after a winner or termination message does OK end the mode; for any other
			// message nothing changes here.
			if (quitWhenErrorButtonPressed)
			{
				quit = true;
				// Paused is cleared with quit, undoing the pause set when the message was shown.
				Paused = false;
			}
		}

		private void OnNetworkStartGame(Network sender, enMessage msg)
		{
			startGame = true;
		}

		private void OnNetworkPlayerDropped(enNetwork sender, int playerNetworkID)
		{
			// Once a final message is up, drop notices are not shown over it.
			if (quitWhenErrorButtonPressed)
				return;

			// The name shown comes from the network's record for that ID; play is not paused for a
			// drop.
			Player player = (Player)Network.FindPlayerByNetworkID(playerNetworkID);

			HUD.ShowError(string.Format("{0} has left the game.", player.Name),
				false);
		}

		private void OnNetworkSessionTerminated(enNetwork sender, string reason)
		{
			if (quitWhenErrorButtonPressed)
				return;
			
			// Play stops while the termination reason is on screen, and OK then ends the mode.
			Paused = true;

			HUD.ShowError(string.Format("The session has been terminated:\r\n{0}", reason),
				false);
			quitWhenErrorButtonPressed = true;
		}

		private void OnNetworkCommandReceived(Network sender, enMessage msg)
		{
			// Command events are expected to carry a CommandMessage; any other type makes the cast
			// throw.
			CommandMessage msgCommand = (CommandMessage)msg;
			// Queued for its target frame rather than run now, the same frame scheme used for
			// local strokes in OnMouseUp.
			simulation.CommandQueue.QueueCommandForFrame(msgCommand.Command, msgCommand.FrameToExecute);
		}

		private void OnGameStatsReceived(Network sender, GameStats gameStats)
		{
			// The received stats replace the local ones.
			this.gameStats = gameStats;
			// Winner is the first non-null player slot whose name equals the stats' winner; with
			// no match Winner is left as it was, and Update() shows the result once it is set.
			for (int i = 0; i < Player.MAX_PLAYERS; ++i)
			{
				if (Player.Players[i] != null && Player.Players[i].Name == gameStats.Winner)
				{
					Winner = Player.Players[i];
					break;
				}
			}
		}
		#endregion			//  Misc
	}
}
