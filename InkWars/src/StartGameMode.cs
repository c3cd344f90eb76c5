/*
 * Runs the start menu: it sets up a fixed camera, creates the menu HUD, shows the default cursor
 * and plays the intro music, then hands mouse and key input to the HUD. The mode ends when outside
 * code sets Quit, and Mode then reports which choice the HUD recorded. Host and Network expose the
 * HUD's connection objects to the next mode.
 */
using System.Windows.Forms;
using Microsoft.DirectX;

using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for StartGameMode.
	/// </summary>
	internal class StartGameMode : enGameMode
	{
		/*==================================================================================================*\
		| PUBLIC FIELDS                                                                                      |
		\*==================================================================================================*/
		
		// Values of StartGameHUD.mode when the menu quits into another mode
		public const int MODE_START_CREATE_MULTIPLAYER = 2, MODE_START_PLAY_MULTIPLAYER = 3, MODE_INSTRUCTIONS = 4, MODE_START_SKIRMISH = 5;

		/// <summary>
		/// Set by the constructor to the most recently created StartGameMode.
		/// </summary>
		static StartGameMode instance = null;
		public static StartGameMode Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// Write-only; Update returns this value.
		/// </summary>
		public bool Quit
		{
			set { quit = value; }
		}

		/// <summary>
		/// Read from the HUD, so it is only valid after BeginLoad has created the HUD.
		/// </summary>
		public enHost Host
		{
			get { return HUD.host; }
		}

		public Network Network
		{
			get { return HUD.network; }
		}

		/*==================================================================================================*\
		| PRIVATE & PROTECTED FIELDS                                                                         |
		\*==================================================================================================*/
		
		enCamera cam = null;

		/// <summary>
		/// Created in BeginLoad; every property and input handler here reaches through it.
		/// </summary>
		User_Interfaces.StartGameHUD HUD = null;

		bool quit = false;

		/*==================================================================================================*\
		| CONSTRUCTORS & DESTRUCTORS                                                                         |
		\*==================================================================================================*/
		
		public StartGameMode() {instance = this;}

		/*==================================================================================================*\
		| PUBLIC METHODS                                                                                     |
		\*==================================================================================================*/

		public override bool BeginLoad()
		{
			enContext context = new enContext();

			// A plain camera at -100 on the Z axis looking at the origin; nothing here moves it.
			cam = new enCamera();
			cam.Position = new Vector3(0.0f, 0.0f, -100.0f);
			cam.Target = new Vector3(0.0f, 0.0f, 0.0f);
			context.Camera = cam;
			enGameForm.Device.CurrentContext = context;
			
			HUD = new User_Interfaces.StartGameHUD();


			enGameForm.Instance.SetCursor(MainForm.Instance.DefaultCursorTexture);

			// Intro music is recreated only when no music exists or a different file is loaded, so
			// it keeps playing across visits to the menu but replaces Music.mp3 after a match.
			if (enGameForm.Music == null || enGameForm.Music.FileName != "IntroMusic.mp3")
			{
				enGameForm.Instance.CreateMusic("Sounds", "IntroMusic.mp3", PlayerSettings.Instance.MusicVolume);

				// CreateMusic may leave Music null; playback is then skipped.
				if (enGameForm.Music != null)
					enGameForm.Music.Play();
			}

			// False reports loading as finished in this call.
			return false;
		}

		public override bool StepLoad() {return false;}

		/*==================================================================================================*\
		| PROTECTED METHODS                                                                                  |
		\*==================================================================================================*/

		#region Dispose
		protected override void Dispose(bool disposing)
		{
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
			// Only the view matrix is rebuilt, as the camera never moves.
			cam.CalculateViewMatrix();
		
			HUD.Render();
		}
		#endregion			//  Render
		#endregion			//  Device Events

		/// <summary>
		/// Compared against the MODE_ constants above to pick the next mode.
		/// </summary>
		public int Mode
		{
			get { return HUD.mode; }
		}

		protected override bool Update()
		{
			// True after Quit has been set to true.
			return quit;
		}

		protected override void OnMouseDown(MouseEventArgs args)
		{
			base.OnMouseDown (args);
			HUD.OnMouseDown(args);
		}

		protected override void OnMouseMove(MouseEventArgs args)
		{
			base.OnMouseMove (args);
			HUD.OnMouseMove(args);

			return;
		}

		protected override void OnMouseUp(MouseEventArgs args)
		{
			base.OnMouseUp (args);
			HUD.OnMouseUp(args);
			return;
		}

		#region OnKeyDown
		protected override void OnKeyDown(KeyEventArgs args)
		{
			base.OnKeyDown(args);
			HUD.OnKeyDown(args);
		}
		#endregion			//  OnKeyDown

		#region OnKeyUp
		protected override void OnKeyUp(KeyEventArgs args)
		{
			base.OnKeyUp(args);
			HUD.OnKeyUp(args);
		}
		#endregion			//  OnKeyUp

		#region OnKeyPressed
		protected override void OnKeyPressed(KeyPressEventArgs args)
		{
			// The base handler runs before the menu's own keys here, unlike InGameMode where it
			// runs last.
			base.OnKeyPressed(args);
		
			// Backslash toggles the debug window, backtick opens the command window, and only
			// other keys reach the HUD.
			switch ((byte)args.KeyChar)
			{
				case (byte)'\\':
					enConsole.ShowDebugWindow = !enConsole.ShowDebugWindow;
					args.Handled = true;
					break;
				case (byte)'`':
					enConsole.ShowCommandWindow = true;
					args.Handled = true;
					break;
				default:
					HUD.OnKeyPressed(args);
				break;
			}
		}
		#endregion			//  OnKeyPressed
	}
}
