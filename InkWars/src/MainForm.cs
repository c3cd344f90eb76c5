using System;
using System.Drawing;
using System.IO;
using X3D;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using MFile = System.IO.File;
using MDirectory = System.IO.Directory;
using MPath = System.IO.Path;
	
	
namespace InkWars
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm : enGameForm
	{
		private static MainForm instance = null;

		public static MainForm Instance
		{
			get { return instance; }
		}

		enTexture				defaultCursor		= null;
		enTexture				drawCursor			= null;
		enTexture[]				createCursors		= new enTexture[InkWellDefinition.NUM_INK_COLORS];

		public enTexture DefaultCursorTexture
		{
			get { return defaultCursor; }
		}
		public enTexture DrawCursorTexture
		{
			get { return drawCursor; }
		}
		public enTexture GetCreateCursorTexture(InkColor color)
		{
			return createCursors[(int)color];
		}

		System.ComponentModel.Container components = null;

		/// <summary>
		/// Install, data and log folders all derive from the current directory at start-up.
		/// </summary>
		public MainForm() :
			base(System.Environment.CurrentDirectory, MPath.Combine(System.Environment.CurrentDirectory, "Data"),
				MPath.Combine(System.Environment.CurrentDirectory, "Log"))
		{
			//singleton instance
			instance = this;

			//Set background color (so form won't flash black on startup)
			enGameForm.ClearColor = Color.Black;

			//Initialize form
			InitializeComponent();

			//Load any persisted settings
			PlayerSettings.Load();
			// Runs in the constructor so settings are in place before any game mode starts.
			GameSettings.Load();
		}

		#region Dispose

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion Dispose

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(952, 798);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "destinationWindow";
			this.Text = "InkWars";
		}
		#endregion Windows Form Designer generated code

		#region Main function
		[STAThread]
		static void Main(string[] args) 
		{
			//Create main form
			MainForm app = new MainForm();

			//Run the application until the user quits
			app.GameMain();

			//When the app stops running, persist history
			PlayerSettings.Save();
			// Runs only after GameMain returns, writing back the settings held in memory.
			GameSettings.Save();

			if(!app.IsDisposed)
				app.Dispose();
		}
		#endregion Main function

		#region On* functions

		protected override enEffectPool CreateEffectPool()
		{
			return base.CreateEffectPool();
		}

		/// <summary>
		/// Determine the next game mode.
		/// </summary>
		/// <param name="lastGameMode"></param>
		/// <returns></returns>
		protected override enGameMode GetNextGameMode(enGameMode lastGameMode)
		{
			// Start of the game
			if (lastGameMode == null)
				return new StartGameMode();

			// After the StartGameMode

			if (lastGameMode is StartGameMode)
			{
				StartGameMode gameMode = (StartGameMode)lastGameMode;

				switch ( gameMode.Mode )
				{
					case StartGameMode.MODE_START_SKIRMISH:
						// Went to lobby from start menu.
						// This time we are the 'host'.
						return new LobbyGameMode(true, true);

					case StartGameMode.MODE_START_PLAY_MULTIPLAYER:
						// Went to lobby from start menu.
						// This time we need to find a host.
						return new LobbyGameMode(gameMode.Host, gameMode.Network);
					
					case StartGameMode.MODE_START_CREATE_MULTIPLAYER:
						// Went to lobby from start menu.
						// This time we are the 'host'.
						return new LobbyGameMode(true, false);
					case StartGameMode.MODE_INSTRUCTIONS:
						return new InstructionsGameMode();

				}
			}

			// After the lobby game mode - they are ready to play!
			if (lastGameMode is LobbyGameMode)
			{
				LobbyGameMode lobbyGameMode = (LobbyGameMode)lastGameMode;
				
				// Host pressed [Play Game], start the game.
				if (lobbyGameMode.EnteringGame)
				{
					// The network, load message and difficulty carry over from the lobby. The
					// lobby's Dispose skips the network because EnteringGame is true.
					return new InGameMode(lobbyGameMode.Network, lobbyGameMode.LoadGameMessage, lobbyGameMode.Difficulty);
				}
				else
					return new StartGameMode();
			}

			if (lastGameMode is InGameMode)
			{
				InGameMode gameMode = (InGameMode)lastGameMode;

				// Without a winner, play returns straight to the start menu and skips the
				// statistics screen.
				if (gameMode.HasWinner)
					return new EndGameMode(gameMode.Network, gameMode.Winner, gameMode.GameStats);
				else
					return new StartGameMode();
			}

			// Back to the Start menu after any these modes.

			if (lastGameMode is EndGameMode)
				return new StartGameMode();

			if (lastGameMode is InstructionsGameMode)
				return new StartGameMode();

			// Returned for any mode not handled above, including a StartGameMode choice outside
			// the listed cases.
			return null;
		}

		protected override enLoadingScreen GetLoadingScreen(enGameMode newGameMode)
		{
			// Every mode switch uses a new LoadingMode.
			return new LoadingMode();
		}

		/// <summary>
		/// Builds the device from the persisted player settings, then the sound device and, where
		/// asked for, the DirectInput mouse.
		/// </summary>
		protected override void OnInitializeApplication()
		{
			PlayerSettings settings = PlayerSettings.Instance;

			// The display mode keeps the adapter's current format, which the options screen
			// matches the refresh rates against.
			enDeviceDescription description = new enDeviceDescription();
			description.AdapterOrdinal = 0;
			DisplayMode mode = Manager.Adapters[0].CurrentDisplayMode;
			mode.Width = settings.ScreenWidth;
			mode.Height = settings.ScreenHeight;
			mode.RefreshRate = settings.RefreshRate;
			description.DisplayMode = mode;

			enDeviceSettings deviceSettings = new enDeviceSettings();
			deviceSettings.Windowed = settings.Windowed;

			// A windowed back buffer takes the client area, so the window gets the chosen size.
			this.ClientSize = new System.Drawing.Size(settings.ScreenWidth, settings.ScreenHeight);

			ChangeDevice(description, deviceSettings);
			CreateSoundDevice();

			if (settings.UseDirectInput)
				CreateDirectInputMouse(settings.MouseSensitivity);
		}

		protected override void OnInitializeDeviceObjects()
		{
			defaultCursor = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "Cursor.png", Usage.None));
			drawCursor = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", "DrawCursor.png", Usage.None));
			// One create cursor per ink colour, named after the colour like the command circles.
			for (int i=0; i<InkWellDefinition.NUM_INK_COLORS; i++ )
				createCursors[i] = enGameForm.ResourceManager.CreateTexture(new enTextureID("Textures", String.Format("{0}CreateCursor.png", (InkColor)i), Usage.None));
		}

		protected override void OnRestoreDeviceObjects()
		{
			// The engine draws its own cursor only for the DirectInput mouse, which moves it.
			if (PlayerSettings.Instance.UseDirectInput)
				base.OnRestoreDeviceObjects();
		}

		protected override void OnDeleteDeviceObjects()
		{
			enHelpers.SafeRelease(defaultCursor);
			enHelpers.SafeRelease(drawCursor);
			for (int i=0; i<InkWellDefinition.NUM_INK_COLORS; i++ )
			{
				// Cursor slots not filled yet stay null and are skipped.
				if(createCursors[i]!=null)
					enHelpers.SafeRelease(createCursors[i]);
			}
		}

		protected override void OnDestroyApplication()
		{
			//do nothing
		}
		#endregion On* functions
	}
}
