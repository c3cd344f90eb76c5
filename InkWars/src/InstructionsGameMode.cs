/*
 * Shows the instructions screen through an InstructionsHUD that is given this mode, so the HUD can
 * end the mode through the Quit setter. BeginLoad places a camera at -100 on Z looking at the
 * origin and makes it the device's current context, and Render refreshes the camera's view matrix
 * before the HUD draws. Mouse and key events go to the base class first and then to the HUD. Key
 * presses that the mode handles itself are not forwarded.
 */
using System.Windows.Forms;
using X3D;
using Microsoft.DirectX;
using InkWars.User_Interfaces;

namespace InkWars
{
	/// <summary>
	/// Summary description for InstructionsGameMode.
	/// </summary>
	class InstructionsGameMode : enGameMode
	{
		private enCamera cam = null;
		private InstructionsHUD HUD = null;
		private bool quit = false;

		//===========================================================================
		//	Constructor
		//===========================================================================
		public InstructionsGameMode()
		{ }

		public bool Quit
		{
			set { quit = value; }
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

			//Create HUD
			HUD = new InkWars.User_Interfaces.InstructionsHUD(this);

			return false;
		}

		public override bool StepLoad()
		{
			return false;
		}

		protected override void Render()
		{
			// The view matrix is recomputed every frame before the HUD is drawn.
			cam.CalculateViewMatrix();

			//Draw HUD
			HUD.Render();
		}

		protected override bool Update()
		{
			return quit;
		}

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

		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs args)
		{
			//Game mode-specific handling
			base.OnKeyDown(args);
			
			//Show HUD's key down handling
			HUD.OnKeyDown(args);
		}

		protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs args)
		{
			//Game mode-specific handling
			base.OnKeyUp(args);

			//Show HUD's key up handling
			HUD.OnKeyUp(args);
		}

		protected override void OnKeyPressed(System.Windows.Forms.KeyPressEventArgs args)
		{
			// Escape arrives as character 27, which equals Keys.Escape, so it can share this byte
			// switch with the punctuation codes.
			byte character = (byte)args.KeyChar;

			//Game mode-specific handling
			base.OnKeyPressed(args);

			// The switch runs after the base handler. Any case that matches marks the event
			// handled, which keeps it from reaching the HUD.
			switch (character)
			{
				case 0x5C:		// '\'
					// This key toggles the debug window on each press, whereas the backtick case
					// only ever opens the command window.
					enConsole.ShowDebugWindow = !enConsole.ShowDebugWindow;
					args.Handled = true;
					break;
				case (byte)System.Windows.Forms.Keys.Escape:
				{
					args.Handled = true;
					// Update returns this flag from the next frame on.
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
		#region Device management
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
	}
}
