/*
 * Shows the end-of-match screen and makes sure every player ends up holding the same match
 * statistics. The host, or a client whose stats were deserialized, keeps the stats passed in, and
 * the host sends them to all players in BeginLoad. A client with no stats keeps StepLoad looping
 * and pumping the network until OnGameStatsReceived stores them and hands the per-player stats to
 * the HUD. Update keeps pumping the network and returns the quit flag, which Escape or the Quit
 * setter raises.
 */
using X3D;
using XNetwork;
using InkWars.User_Interfaces;

namespace InkWars
{
	/// <summary>
	/// Summary description for EndGameMode.
	/// </summary>
	public class EndGameMode : enGameMode
	{
		private EndGameHUD		HUD				= null;
		private enCamera		cam				= null;
		private GameStats		gameStats		= null;
		private PlayerStats[]	playerStats		= null;
		private Network			network;
		private Player			winner;
		private bool			quit			= false;

		public bool Quit
		{
			set { quit = value; }
		}

		public EndGameMode(Network network, Player winner, GameStats gameStats)
		{
			this.network	= network;
			this.winner		= winner;
			
			// Any other player starts with null stats, and that is what makes StepLoad wait for
			// the network copy.
			if (network.IsHost || gameStats.WasDeserialized)
			{
				this.gameStats = gameStats;
			}

			HUD = new EndGameHUD(this);

			// The handler is subscribed in the constructor, so it is already in place before
			// StepLoad makes its first network.Update call.
			network.GameStatsReceived += new Network.GameStatsReceivedHandler(OnGameStatsReceived);
		}

		public override bool BeginLoad()
		{

			if (network.IsHost)
			{
				// Only the host sends, and it kept the passed-in stats in the constructor.
				network.SendMessage(new GameStatsMessage(gameStats), enNetwork.AllPlayers);
			}
			 

			//Set up the game's context
			enContext context = new enContext();
			cam = new enCamera();
			cam.Position = new Microsoft.DirectX.Vector3(0,0,-100);
			cam.Target = new Microsoft.DirectX.Vector3(0,0,0);
			context.Camera = cam;
			enGameForm.Device.CurrentContext = context;

			//Set cursor
			enGameForm.Instance.SetCursor(MainForm.Instance.DefaultCursorTexture);

			return true;
		}

		public override bool StepLoad()
		{
			// Returns true while stats are still missing, so loading keeps stepping until they
			// arrive, pumping the network meanwhile. Music starts only once they are present.
			network.Update();
			bool waiting = (gameStats == null);

			if (!waiting)
			{
				
				//Create and start the music
				enGameForm.Instance.CreateMusic("Sounds", "EndGameMusic.mp3", PlayerSettings.Instance.MusicVolume);
				if (enGameForm.Music != null)
					enGameForm.Music.Play();
			}

			return waiting;
		}

		#region Dispose
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// The network handed over from the game is disposed together with this mode.
				enHelpers.SafeDispose(network);
				network = null;
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Device Management
		protected override void OnInitializeDeviceObjects()
		{
			//do nothing
		}

		protected override void OnRestoreDeviceObjects()
		{
			//do nothing
		}

		protected override void OnInvalidateDeviceObjects()
		{
			//do nothing
		}

		protected override void OnDeleteDeviceObjects()
		{
			//do nothing
		}
		#endregion

		#region Game Mode Events
		protected override void Render()
		{
			//Draw HUD
			HUD.Render();
		}

		protected override bool Update()
		{
			network.Update();
			return quit;
		}
		#endregion

		#region Input Events
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs args)
		{
			//Mouse-Specific-handling
			base.OnMouseDown(args);
			HUD.OnMouseDown(args);
		}


		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs args)
		{
			//Mouse-Specific-handling
			base.OnMouseMove(args);
			HUD.OnMouseMove(args);
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs args)
		{
			//Mouse-Specific-handling
			base.OnMouseUp(args);
			HUD.OnMouseUp(args);
		}

		protected override void OnKeyPressed(System.Windows.Forms.KeyPressEventArgs args)
		{
			// Escape arrives as character 27, which is the same value as Keys.Escape, so the byte
			// comparison below matches it.
			byte character = (byte)args.KeyChar;

			switch(character)
			{
				case ((byte)System.Windows.Forms.Keys.Escape):
					args.Handled = true;
					quit = true;
					break;
			}
			base.OnKeyPressed(args);
		}
		#endregion

		#region Network
		private void OnGameStatsReceived(Network sender, GameStats gameStats)
		{
			enConsole.WriteLine("GameStats received!");
			// Once this field is set, StepLoad's wait ends on its next call.
			this.gameStats = gameStats;
			this.playerStats = gameStats.GetPlayerStats();
			HUD.GameStatsReceived(playerStats);
		}
		#endregion
	}
}
