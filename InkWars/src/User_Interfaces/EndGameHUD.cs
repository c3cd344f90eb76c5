/*
 * Builds the end-of-game screen: a full-screen backdrop, six 96-pixel icons, a Done button, and a
 * stats table that is filled in once player stats arrive. The constructor adds the windows to the
 * base HUD's UIWindows list and then calls InitializeDeviceObject, which writes their vertices, so
 * windows must be added before that call. Render sets device state, draws the seven windows by
 * index, then the button dialog, and the error window on top when one is showing. Mouse input goes
 * to the error dialog while an error shows, otherwise to the main dialog.
 */
using System;
using Microsoft.Samples.DirectX.UtilityToolkit;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX;
using X3D;

namespace InkWars.User_Interfaces
{
	/// <summary>
	/// This is the HUD for the end game state.
	/// NOT HARDWARE MANAGED.
	/// </summary>
	internal class EndGameHUD : HUD
	{
		/// <summary>
		/// Every control added to dialog takes the next value, so IDs stay unique across the
		/// constructor, GameStatsReceived and createRow.
		/// </summary>
		private int IDcounter = 0;
		private EndGameMode endGameMode = null;
		private Dialog dialog = null;

		public EndGameHUD (EndGameMode endMode)
		{
			endGameMode = endMode;
			// Register things.
			enGameForm.Instance.RegisterDeviceObject (this);

			// The backdrop is sized to the current render target and sits at list position 0, so
			// Render draws it first and the icons land over it.
			UIWindows.Add (new UIWindow (null,
										0f,
										0f,
										enGameForm.Device.CurrentRenderTarget.Width,
										enGameForm.Device.CurrentRenderTarget.Height,
										"GameEnd.jpg",
										UIWindow.Snap.CenterH | UIWindow.Snap.CenterV));

			// Each icon's Y value is 0.05 less than the row Y that GameStatsReceived uses for the
			// same player slot, e.g. 0.57 here pairs with row 0.62.
			UIWindows.Add (new UIWindow (null,
										0f,
										0.05f,
										96,
										96,
										"SportsCar.png"));
			UIWindows.Add (new UIWindow (null,
										0f,
										0.15f,
										96,
										96,
										"BulletBike.png"));
			UIWindows.Add (new UIWindow (null,
										0f,
										0.25f,
										96,
										96,
										"Guitar.png"));
			UIWindows.Add (new UIWindow (null,
										0f,
										0.57f,
										96,
										96,
										"Jet.png"));
			UIWindows.Add (new UIWindow (null,
										0f,
										0.67f,
										96,
										96,
										"MonsterTruck.png"));
			UIWindows.Add (new UIWindow (null,
										0f,
										0.77f,
										96,
										96,
										"NinjaStars.png"));


			// The global dialog resources get both the create and reset notifications here, before
			// the button and error dialogs are built and rendered.
			DialogResourceManager.GetGlobalInstance ().OnCreateDevice (enGameForm.Device.D3DDevice);
			DialogResourceManager.GetGlobalInstance ().OnResetDevice (enGameForm.Device.D3DDevice);

			// A zero-size dialog at the origin; controls are placed by their anchor values plus
			// pixel offsets.
			dialog = new Dialog ();
			dialog.SetLocation (0, 0);
			dialog.SetSize (0, 0);

			// Done Button
			Button button = dialog.AddButton (IDcounter++, "Done", 1f, 1f, 100, 31);
			// With anchor 1,1, this offset pulls the 100 by 31 button back from that corner by 150
			// and 60 pixels.
			button.SetOffset (-150, -60);
			button.Click += new EventHandler (OnDoneClicked);

			// This must run before Render or any mouse handler, since they use errorDialog and
			// errorWindow whenever showError is set.
			LoadErrorComponents ();

			// Called last, after every window is added; each window without its own vertex array
			// gets four vertices in the shared buffer.
			InitializeDeviceObject (enGameForm.Device);
		}

		/// <summary>
		/// Render the HUD.  Well Render the Statics and Buttons we display here.
		/// NOT HARDWARE MANAGED
		/// </summary>
		public override void Render ()
		{
			// Grab the device
			Device device = enGameForm.Device.D3DDevice;

			// The following happens in a game loop

			// Set the vertex type
			device.VertexFormat = CustomVertex.TransformedTextured.Format;
			// Set the buffer
			device.SetStreamSource (0, vertexBuffer, 0);

			// Backfaces are looking victimous.  So we cull the lights off of them.
			// WAY Cool.
			device.RenderState.CullMode = Cull.CounterClockwise;
			// We do not want any screen transformations, so use the Identity matrix.
			device.Transform.World = Matrix.Identity;
			// Identity transforms leave the pre-transformed vertex positions as given in pixels.
			device.Transform.View = Matrix.Identity;
			device.Transform.Projection = Matrix.Identity;
			// We don't want lighting (Light People!) when we aren't using models,
			// since we have no normal vectors set in our vertex.
			device.RenderState.Lighting = false;

			// Set up alpha blending
			device.RenderState.SourceBlend = Blend.SourceAlpha;
			// Source-alpha blending lets transparent parts of the PNG icons show the backdrop
			// beneath.
			device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			device.RenderState.AlphaBlendEnable = true;

			// Render the windows.
			RecurseRender (UIWindows[0] as UIWindow, device);
			// Windows are drawn by fixed index and their Visible flags are not checked, unlike the
			// base Render; a new window needs its own line here.
			RecurseRender (UIWindows[1] as UIWindow, device);
			RecurseRender (UIWindows[2] as UIWindow, device);
			RecurseRender (UIWindows[3] as UIWindow, device);
			RecurseRender (UIWindows[4] as UIWindow, device);
			RecurseRender (UIWindows[5] as UIWindow, device);
			RecurseRender (UIWindows[6] as UIWindow, device);

			// The elapsed frame time drives the dialog's control animations.
			float elapsedTime = (float) FrameworkTimer.GetElapsedTime ();

			// Render the Ok button
			dialog.OnRender (elapsedTime);

			// The error window is drawn after the main dialog so that it overlays the table and
			// the button.
			if (showError)
			{
				RecurseRender (errorWindow, device);

				errorDialog.OnRender (elapsedTime);
			}
		}

		/// <summary>
		/// While an error shows, the main dialog gets no input, so Done cannot be clicked until
		/// OnErrorClicked clears showError.
		/// </summary>
		public void OnMouseDown (System.Windows.Forms.MouseEventArgs args)
		{
			if (showError)
			{
				errorDialog.OnMouseDown (args);
			}
			else
			{
				dialog.OnMouseDown (args);
			}
		}

		public void OnMouseMove (System.Windows.Forms.MouseEventArgs args)
		{
			if (showError)
			{
				errorDialog.OnMouseMove (args);
			}
			else
			{
				dialog.OnMouseMove (args);
			}
		}

		public void OnMouseUp (System.Windows.Forms.MouseEventArgs args)
		{
			if (showError)
			{
				errorDialog.OnMouseUp (args);
			}
			else
			{
				dialog.OnMouseUp (args);
			}
		}

		/// <summary>
		/// Rows are made for at most six players and any extra entries are ignored; an empty array
		/// still gets the titles. Titles are added on every call, so a second call would add a
		/// second set.
		/// </summary>
		internal void  GameStatsReceived(PlayerStats[] playerStats)
		{
			if (playerStats.Length > 0)
			{
				createRow (0.0f, 0.1f, playerStats[0]);
			}

			if (playerStats.Length > 1)
			{
				createRow (0.0f, 0.2f, playerStats[1]);
			}

			if (playerStats.Length > 2)
			{
				createRow (0.0f, 0.3f, playerStats[2]);
			}

			if (playerStats.Length > 3)
			{
				createRow (0.0f, 0.62f, playerStats[3]);
			}

			if (playerStats.Length > 4)
			{
				createRow (0.0f, 0.72f, playerStats[4]);
			}

			if (playerStats.Length > 5)
			{
				createRow (0.0f, 0.82f, playerStats[5]);
			}

			// Create the titles.
			// initial conditions
			float anchorX = 0.0f;
			// The titles sit at Y 0.035, above the first row at 0.1.
			float anchorY = 0.035f;
			int xOffset = 120;
			// The compound assignments below step the offset before each use, giving columns at
			// 120, 210, 300, 390, 480, 570 and 660 pixels, the same as createRow.
			int columnStep = 90;
			StaticText inkProd = dialog.AddStatic (IDcounter++, "Ink Prod", anchorX, anchorY, 200, 20);
			inkProd.SetOffset (xOffset, 0);
			inkProd.SetColor (new ColorValue (1,1,1,1));
			inkProd.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText inkSpent = dialog.AddStatic (IDcounter++, "Ink Spent", anchorX, anchorY, 200, 20);
			inkSpent.SetOffset (xOffset += columnStep, 0);
			inkSpent.SetColor (new ColorValue (1,1,1,1));
			inkSpent.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText unitsBuilt = dialog.AddStatic (IDcounter++, "Units Built", anchorX, anchorY, 200, 20);
			unitsBuilt.SetOffset (xOffset += columnStep, 0);
			unitsBuilt.SetColor (new ColorValue (1,1,1,1));
			unitsBuilt.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText unitsKilled = dialog.AddStatic (IDcounter++, "Units Killed", anchorX, anchorY, 200, 20);
			unitsKilled.SetOffset (xOffset += columnStep, 0);
			unitsKilled.SetColor (new ColorValue (1,1,1,1));
			unitsKilled.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText unitsLost = dialog.AddStatic (IDcounter++, "Units Lost", anchorX, anchorY, 200, 20);
			unitsLost.SetOffset (xOffset += columnStep, 0);
			unitsLost.SetColor (new ColorValue (1,1,1,1));
			unitsLost.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText maxWells = dialog.AddStatic (IDcounter++, "Max Wells", anchorX, anchorY, 200, 20);
			maxWells.SetOffset (xOffset += columnStep, 0);
			maxWells.SetColor (new ColorValue (1,1,1,1));
			maxWells.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText zombieConv = dialog.AddStatic (IDcounter++, "Zombie Conv", anchorX, anchorY, 200, 20);
			zombieConv.SetOffset (xOffset += columnStep, 0);
			zombieConv.SetColor (new ColorValue (1,1,1,1));
			zombieConv.SetFormat (DrawTextFormat.VerticalCenter);
		}

		/// <summary>
		/// Adds one row at the given anchor: a 200-wide name at offset 0, then seven 100-wide
		/// values in the same columns as the titles.
		/// </summary>
		private void createRow(float anchorX, float anchorY, PlayerStats player)
		{
			StaticText name = dialog.AddStatic (IDcounter++, player.PlayerName, anchorX, anchorY, 200, 20);
			name.SetOffset (0, 0);
			name.SetFont (1);
			name.SetFormat (DrawTextFormat.VerticalCenter);

			int xOffset = 120;
			int columnStep = 90;

			// Both ink totals are cast to int, which truncates toward zero, so 12.9 shows as 12.
			StaticText TotalInkProduced = dialog.AddStatic (IDcounter++, ((int)player.TotalInkProduced) + "", anchorX, anchorY, 100, 20);
			TotalInkProduced.SetOffset (xOffset, 0);
			TotalInkProduced.SetFont (1);
			TotalInkProduced.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText TotalInkSpent = dialog.AddStatic (IDcounter++, ((int)player.TotalInkSpent) + "", anchorX, anchorY, 100, 20);
			TotalInkSpent.SetOffset (xOffset += columnStep, 0);
			TotalInkSpent.SetFont (1);
			TotalInkSpent.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText TotalUnitsBuilt = dialog.AddStatic (IDcounter++, (player.TotalUnitsBuilt) + "", anchorX, anchorY, 100, 20);
			TotalUnitsBuilt.SetOffset (xOffset += columnStep, 0);
			TotalUnitsBuilt.SetFont (1);
			TotalUnitsBuilt.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText TotalUnitsKilled = dialog.AddStatic (IDcounter++, (player.TotalUnitsKilled) + "", anchorX, anchorY, 100, 20);
			TotalUnitsKilled.SetOffset (xOffset += columnStep, 0);
			TotalUnitsKilled.SetFont (1);
			TotalUnitsKilled.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText TotalUnitsLost = dialog.AddStatic (IDcounter++, (player.TotalUnitsLost) + "", anchorX, anchorY, 100, 20);
			TotalUnitsLost.SetOffset (xOffset += columnStep, 0);
			TotalUnitsLost.SetFont (1);
			TotalUnitsLost.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText MaxInkWellsOwned = dialog.AddStatic (IDcounter++, (player.MaxInkWellsOwned) + "", anchorX, anchorY, 100, 20);
			MaxInkWellsOwned.SetOffset (xOffset += columnStep, 0);
			MaxInkWellsOwned.SetFont (1);
			MaxInkWellsOwned.SetFormat (DrawTextFormat.VerticalCenter);

			StaticText ZombieConv = dialog.AddStatic (IDcounter++, (player.NumZombieConversions) + "", anchorX, anchorY, 100, 20);
			ZombieConv.SetOffset (xOffset += columnStep, 0);
			ZombieConv.SetFont (1);
			ZombieConv.SetFormat (DrawTextFormat.VerticalCenter);
		}

		/// <summary>
		/// When the button is clicked, go to main menu.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="args"></param>
		private void OnDoneClicked (object sender, EventArgs args)
		{
			// This only sets the flag; leaving the screen depends on the mode reading Quit.
			endGameMode.Quit = true;
		}
	}
}
