using System.Windows.Forms;
using X3D;
using Microsoft.DirectX;
using MFile = System.IO.File;
using MDirectory = System.IO.Directory;

namespace InkWars
{
	/// <summary>
	/// Summary description for LoadingMode.
	/// </summary>
	/// 
	class LoadingMode : enLoadingScreen
	{
		private enCamera cam = null;
		/// <summary>
		/// Animated and drawn every frame while the next mode loads in the background.
		/// </summary>
		private InkWars.User_Interfaces.LoadingHUD HUD = null;

		//===========================================================================
		//	Constructor
		//===========================================================================
		public LoadingMode()
		{}
		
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
			HUD = new InkWars.User_Interfaces.LoadingHUD();

			// Returns false so no stepped loading is needed for the loading screen itself.
			return false;
		}

		protected override void Render()
		{
			cam.CalculateViewMatrix();

			//Animate the HUD
			HUD.Animate();

			//Draw HUD
			HUD.Render();
		}

		protected override bool Update()
		{
			// Never asks to leave.
			return false;
		}

		public override bool StepLoad()
		{
			return false;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
		}

		protected override void OnInitializeDeviceObjects()
		{
			//do nothing (yet)
		}

		protected override void OnRestoreDeviceObjects()
		{
			//do nothing (yet)
		}

		protected override void OnInvalidateDeviceObjects()
		{
			//do nothing (yet)
		}

		protected override void OnDeleteDeviceObjects()
		{
			//do nothing (yet)
		}
	}
}
