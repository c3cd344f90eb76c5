using System.Windows.Forms;
using X3D;
using Microsoft.DirectX;
using InkWars.User_Interfaces;

namespace InkWars
{
	/// <summary>
	/// Summary description for LobbyGameMode.
	/// </summary>
	public class LobbyGameMode : enGameMode
	{
		private static LobbyGameMode instance = null;

		private enCamera cam = null;
		private LobbyGameHUD	HUD = null;
		private bool enteringGame = false;
		private bool quit = false;
		private Network network = null;
		private LoadGameMessage loadGameMessage = null;
		/// <summary>
		/// Public so the HUD can change it; it is passed on to the game mode that follows the
		/// lobby.
		/// </summary>
		public GameDifficulty Difficulty = GameDifficulty.Medium;

		bool startServer;
		bool skirmish;
		enHost host;

		public bool Quit
		{
			set { quit = value; }
		}

		// Used when starting up a server.
		public LobbyGameMode(bool startServer, bool skirmish)
		{
			this.skirmish = skirmish;
			this.startServer = startServer;

			//Set singleton instance
			instance = this;

			//Lobby game mode defaults
			lockFPS = true;
			// A fixed step of 1/30 s, about 33 ms per update, with the frame rate locked.
			TimeStep = (1.0f/30f);

			// Zero out any old players.
			Player.ClearPlayers();
		}

		// Used when connecting to a server.
		public LobbyGameMode( enHost host, Network network) : this(false, false)
		{
			this.host = host;
			this.network = network;

			// Zero out any old players.
			Player.ClearPlayers();
		}

		public bool isHost()
		{
			return startServer;
		}

		public override bool BeginLoad()
		{
			//Set up the game's context
			enContext context = new enContext();
			cam = new enCamera();
			cam.Position = new Microsoft.DirectX.Vector3(0,0,-100);
			cam.Target = new Microsoft.DirectX.Vector3(0,0,0);
			context.Camera = cam;
			enGameForm.Device.CurrentContext = context;

			//Create network if it doesn't already exist
			if( network == null && startServer ) 
				network = new Network(PlayerSettings.Instance.PlayerName);
			// The load-game message ends the lobby and marks that the game is being entered.
			network.LoadGame += new Network.MessageHandler(OnNetworkLoadGame);

			//Create HUD
			HUD = new InkWars.User_Interfaces.LobbyGameHUD(this, startServer, skirmish);

			// Create the game for the server or connect to the server.
			if (startServer)
			{
				enGameInfo gameInfo = new enGameInfo("Test", null, Player.MAX_PLAYERS);
				network.CreateSession(gameInfo, PlayerSettings.Instance.Port);
			}
			else if( host != null)
			{
				network.ConnectToSession( host );
				// Only joining clients listen for termination, which shows an error and returns to
				// the start menu.
				network.SessionTerminated += new XNetwork.enNetwork.SessionTerminatedHandler(OnNetworkSessionTerminated);
			}

			return false;
		}

		public override bool StepLoad()
		{
			return false;
		}

		public Network Network
		{
			get { return network; }
		}

		public bool EnteringGame
		{
			get 
			{
				return enteringGame;
			}
			set
			{
				enteringGame = value;
			}
		}

		public LoadGameMessage LoadGameMessage
		{
			get { return loadGameMessage; }
		}
		
		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (HUD != null)
					HUD.Dispose();

				// The network can outlive the lobby, so the lobby's handlers come off it.
				if (network != null)
				{
					network.LoadGame -= new Network.MessageHandler(OnNetworkLoadGame);
					network.SessionTerminated -= new XNetwork.enNetwork.SessionTerminatedHandler(OnNetworkSessionTerminated);
				}

				//dispose of network (only if we're not moving on to next game mode)
				if (enteringGame == false)
					enHelpers.SafeDispose(network);
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Device Management
		protected override void OnInitializeDeviceObjects()
		{
		}

		protected override void OnRestoreDeviceObjects()
		{
		}

		protected override void OnInvalidateDeviceObjects()
		{
		}

		protected override void OnDeleteDeviceObjects()
		{
		}
		#endregion

		#region Main Loop
		protected override void Render()
		{
			cam.CalculateViewMatrix();

			//Draw HUD
			HUD.Render();
		}

		//listen for network to be closed
		private void OnNetworkSessionTerminated(XNetwork.enNetwork sender, string reason)
		{
			HUD.ShowError("Error Connecting to server", false);
			// Clearing this makes Dispose release the network and sends GetNextGameMode back to
			// the start menu.
			enteringGame = false;
			quit = true;
		}

		protected override bool Update()
		{
			// Pumps network messages each update so handlers such as OnNetworkLoadGame can fire.
			this.Network.Update();
			return quit;
		}
		#endregion

		#region Input Events
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs args)
		{
			base.OnMouseDown(args);
			HUD.OnMouseDown(args);
		}


		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs args)
		{
			base.OnMouseMove(args);
			HUD.OnMouseMove(args);
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs args)
		{
			base.OnMouseUp(args);
			HUD.OnMouseUp(args);
		}

		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs args)
		{
			base.OnKeyDown(args);
			HUD.OnKeyDown(args);
		}

		protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs args)
		{
			base.OnKeyUp(args);
			HUD.OnKeyUp(args);
		}

		protected override void OnKeyPressed(System.Windows.Forms.KeyPressEventArgs args)
		{
			byte character = (byte)args.KeyChar;

			//Game mode-specific handling
			base.OnKeyPressed(args);

			switch (character)
			{
				case 0x5C:		// '\'
					enConsole.ShowDebugWindow = !enConsole.ShowDebugWindow;
					args.Handled = true;
					break;
				case (byte)System.Windows.Forms.Keys.Escape:
				{
					args.Handled = true;
					quit = true;
					break;
				}
				case 0x60:		// '`'
				{
					enConsole.ShowCommandWindow = true;
					args.Handled = true;
					break;
				}
			}

			//Show HUD's key pressed handling
			if (!args.Handled) { HUD.OnKeyPressed(args); }
		}
		#endregion

		#region Network
		private void OnNetworkLoadGame(Network sender, enMessage msg)
		{
			// Kept for the game mode that follows, which reads it through LoadGameMessage.
			loadGameMessage = (LoadGameMessage)msg;
			enteringGame = true;
			quit = true;
		}
		#endregion
	}
}
