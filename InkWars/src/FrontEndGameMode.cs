/*
 * A game mode with no behaviour of its own: loading finishes at once, nothing is drawn, the device
 * hooks are empty, input goes straight to the base class, and Update never reports quit.
 */
using X3D;

namespace InkWars
{
	/// <summary>
	/// Summary description for FrontEndGameMode.
	/// </summary>
	public class FrontEndGameMode : enGameMode
	{
		//===========================================================================
		//	Constructor
		//===========================================================================
		public FrontEndGameMode()
		{ }

		public override bool BeginLoad()
		{
			// Both load steps return false, which is the value EndGameMode's StepLoad returns once
			// nothing is left to wait for.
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
		{}

		protected override void OnRestoreDeviceObjects()
		{}

		protected override void OnInvalidateDeviceObjects()
		{}

		protected override void OnDeleteDeviceObjects()
		{}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs args)
		{
			base.OnMouseDown (args);
		}

		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs args)
		{
			base.OnMouseMove (args);
		}

		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs args)
		{
			base.OnMouseUp (args);
		}

		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs args)
		{
			base.OnKeyDown (args);
		}

		protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs args)
		{
			base.OnKeyUp (args);
		}

		protected override void OnKeyPressed(System.Windows.Forms.KeyPressEventArgs args)
		{
			base.OnKeyPressed (args);
		}

		protected override void Render()
		{}

		protected override bool Update()
		{
			// Update returns only false, so nothing inside this mode ends it.
			return false;
		}
	}
}
