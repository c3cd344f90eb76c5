/*
 * Runs a single-player view of a World with the in-game HUD and an orbit camera, with no network.
 * Loading is spread over several StepLoad calls, each followed by a 300 ms sleep. The left button
 * draws strokes through CommandCreator, the wheel changes camera speed, F keys jump between faces,
 * and Escape sets the quit flag that Update returns.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX;

using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for TheGameMode.
	/// </summary>
	public class TheGameMode : MultiplayerGameMode
	{

		/*==================================================================================================*\
		| PUBLIC FIELDS                                                                                      |
		\*==================================================================================================*/

		public TheGameMode() : base(null) {}

		public enOrbitCamera Camera
		{
			get { return orbitCam; }
		}

		/*==================================================================================================*\
		| PRIVATE & PROTECTED FIELDS                                                                         |
		\*==================================================================================================*/
		enOrbitCamera orbitCam = null;

		/// <summary>
		/// True until the first move of a right drag; reset on right release.
		/// </summary>
		bool firstMouseMove = true;

		bool rdragging = false;
		bool ldragging = false;
		Point lastMovePoint;

		/// <summary>
		/// Created in the first StepLoad call; Render draws it.
		/// </summary>
		World world = null;
		/// <summary>
		/// Created in the second StepLoad call.
		/// </summary>
		User_Interfaces.InGameHUD HUD = null;
		/// <summary>
		/// Set by Escape; Update returns it.
		/// </summary>
		bool quit = false;

		/*==================================================================================================*\
		| PUBLIC METHODS                                                                                     |
		\*==================================================================================================*/

		public override bool BeginLoad() {return true;}

		/// <summary>
		/// Does one stage per call and returns true while stages remain: first call World, second
		/// HUD, third camera and context, then false.
		/// </summary>
		public override bool StepLoad()
		{			
			if (world == null)
			{
				world = new World();
				System.Threading.Thread.Sleep(300);
				return true;
			}

			if (HUD == null)
			{
				HUD = new User_Interfaces.InGameHUD();
				System.Threading.Thread.Sleep(300);
				return true;
			}

			enContext context = new enContext();

			orbitCam = new enOrbitCamera(false);
			orbitCam.Speed = 200.0f;
			orbitCam.Position = new Vector3(0.0f, 0.0f, -200.0f);
			orbitCam.Target = new Vector3(0.0f, 0.0f, 0.0f);
			context.Camera = orbitCam;

			System.Threading.Thread.Sleep(300);

			// The context is installed last, so Render only runs with the camera in place.
			enGameForm.Device.CurrentContext = context;

			return false;
		}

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
		#endregion			//  Device Events
		#region Misc
		protected override void OnMouseDown(MouseEventArgs args)
		{
			base.OnMouseDown (args);

			if (args.Button == MouseButtons.Right)
			{
				rdragging = true;
			}
 
			if (args.Button == MouseButtons.Left)
			{
				// Strokes always use red ink.
				CommandCreator.Instance.BeginCommand(args.X, args.Y, InkColor.Red, false);
				ldragging = true;
			}
			return;
		}

		protected override void OnMouseUp(MouseEventArgs args)
		{
			base.OnMouseUp (args);

			if (args.Button == MouseButtons.Right)
			{
				rdragging = false;
				firstMouseMove = true;
			}

			if (args.Button == MouseButtons.Left)
			{
				ldragging = false;
				// The finished command is not kept or sent.
				CommandCreator.Instance.EndCommand();
			}

			return;
		}

		#region OnMouseWheel
		protected override void OnMouseWheel(MouseEventArgs args)
		{
			// Unlike InGameMode the delta is not negated, so a delta of +120 raises Speed by 12.
			orbitCam.Speed += args.Delta * 0.1f;
			orbitCam.MoveUD(0);
		}
		#endregion			//  OnMouseWheel

		#region OnKeyDown
		protected override void OnKeyDown(KeyEventArgs args)
		{
			base.OnKeyDown(args);

			// Faces in key order: F1 gives 4, F2 gives 3, F3 gives 2, F4 gives 5, F5 gives 6 and
			// F6 gives 1; each is marked handled.
			switch (args.KeyCode)
			{
				case Keys.F1:
				args.Handled = true;
				orbitCam.JumpFace(4);
				break;

				case Keys.F2:
				args.Handled = true;
				orbitCam.JumpFace(3);
				break;

				case Keys.F3:
				args.Handled = true;
				orbitCam.JumpFace(2);
				break;

				case Keys.F4:
				args.Handled = true;
				orbitCam.JumpFace(5);
				break;

				case Keys.F5:
				args.Handled = true;
				orbitCam.JumpFace(6);
				break;

				case Keys.F6:
				args.Handled = true;
				orbitCam.JumpFace(1);
				break;
			}
		}
		#endregion			//  OnKeyDown

		#region OnKeyUp
		protected override void OnKeyUp(KeyEventArgs args)
		{
			base.OnKeyUp(args);
		}
		#endregion			//  OnKeyUp

		#region OnKeyPressed
		protected override void OnKeyPressed(KeyPressEventArgs args)
		{
			base.OnKeyPressed(args);
		
			switch ((byte)args.KeyChar)
			{
				case (byte)'`':
					enConsole.ShowCommandWindow = true;
					args.Handled = true;
					break;
				case (byte)'\\':
					enConsole.ShowDebugWindow = !enConsole.ShowDebugWindow;
					args.Handled = true;
					break;
				// (byte)Keys.Escape is 27, the Escape character.
				case (byte)Keys.Escape:
					args.Handled = true;
					quit = true;
					break;
			}
		}
		#endregion			//  OnKeyPressed

		#region Render
		protected override void Render()
		{
			orbitCam.Update();
			orbitCam.CalculateViewMatrix();
		
			// World first, then the HUD, then the stroke being drawn on top.
			world.Render();
			HUD.Render();
			CommandCreator.Instance.Render();
		}
		#endregion			//  Render

		protected override bool Update()
		{
			return quit;
		}
		#endregion			//  Misc
	}
}
