/*
 * Builds and runs the game's start screen: a background, title images and four toolkit dialogs
 * (front menu, options, host, find game). The public int mode picks which dialog is drawn and fed
 * input: 0 front, 1 options, 2 host, 3 find. Button handlers switch mode, save display settings,
 * or set StartGameMode.Instance.Quit to leave the screen, and the public fields mode and host keep
 * the choice made. The find dialog asks a lazily created Network for hosts and fills its list from
 * HostFound callbacks that are re-posted onto the main form's thread. While the error box is
 * showing, mouse input goes to it alone.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.Samples.DirectX.UtilityToolkit;
using XNetwork;
using X3D;
using InkWars;
using Button = Microsoft.Samples.DirectX.UtilityToolkit.Button;
using ComboBox = Microsoft.Samples.DirectX.UtilityToolkit.ComboBox;
using RadioButton = Microsoft.Samples.DirectX.UtilityToolkit.RadioButton;
using ListBox = Microsoft.Samples.DirectX.UtilityToolkit.ListBox;

namespace InkWars.User_Interfaces
{
	public class StartGameHUD : HUD
	{	
		/// <summary>
		/// Host taken from the find dialog's list when Join is pressed; it stays null until then.
		/// </summary>
		public enHost host;

		private const int hostTitleID    = 0;

		private const int numPlayersID   = 1;
		private const int numPlayersListID = 2;

		private const int gameModeID     = 3;
		private const int gameModeListID = 4;

		private const int timeLimitID     = 5;
		private const int timeLimitListID = 6;

		private const int fillRateID     = 7;
		private const int fillRateListID = 8;

		private const int commandInkID   = 9;



		/// <summary>
		/// Button IDs are only unique within one dialog. The options dialog reuses 1, 2, 5, 6, 9,
		/// 10, 11 and 12 for its own controls, and OnButtonClicked tells them apart by ID alone. Button ID
		/// 10 means either Start or the resolution label, and 1 means OK.
		/// </summary>
		private const int startID = 10;
		private const int cancelID = 11;

		private const int frontFindID = 12;
		private const int frontHostID = 13;
		private const int frontOptionsID = 14;
		private const int frontQuitID = 15;

		private const int findJoinID = 16;
		private const int findCancelID = 17;
		private const int findRefreshID = 18;
		private const int findInputID = 19;
		private const int findOutputID = 20;

		private const int InstructionID = 21;
		private const int PracticeID = 22;

		private StaticText resolutionStatic;
		private StaticText refreshStatic;
		private ComboBox resolution;
		private ComboBox refreshCombo;
		private RadioButton windowedButton;
		private RadioButton fullscreenButton;

		private EditBox findInput;
		private ListBox findOutput;

		/// <summary>
		/// Created on the first RefreshHosts call with the player name from PlayerSettings, then
		/// reused on later calls.
		/// </summary>
		public Network network = null;

		/// <summary>
		/// Row index moved by MoveSelected, which keeps it in the range 0 to 3 by wrapping.
		/// </summary>
		public int selected = 0;

		private Dialog frontDialog = null;
		private Dialog optionsDialog = null;
		private Dialog hostDialog = null;
		private Dialog findDialog = null;

		/// <summary>
		/// Set once OK has saved changed display settings; ErrorOk reads it to quit instead of just
		/// closing the message.
		/// </summary>
		private bool exiting = false;

		public StartGameHUD()
		{
            enGameForm.Instance.RegisterDeviceObject(this);

			// Window 0 is the background, sized to the current render target, so both centring
			// snaps resolve to 0,0; Render draws it in every mode.
			UIWindows.Add(new UIWindow(null, 0, 0, enGameForm.Device.CurrentRenderTarget.Width, enGameForm.Device.CurrentRenderTarget.Height, "inkposse.jpg", UIWindow.Snap.CenterH | UIWindow.Snap.CenterV));

			// Windows 1 to 4 are title images, and Render draws index 2 in find mode, 3 in host
			// mode and 4 in options mode, so the order of these adds must match those indices.
			UIWindows.Add(new UIWindow(null, 0.65f, 0.15f, 454, 100, "FindTitle.png", UIWindow.Snap.CenterH));
			UIWindows.Add(new UIWindow(null, 0.53f, 0.15f, 454, 100, "FindTitle.png"));
			UIWindows.Add(new UIWindow(null, 0.53f, 0.15f, 454, 100, "HostTitle.png"));
			UIWindows.Add(new UIWindow(null, 0.53f, 0.15f, 454, 100, "OptionsTitle.png"));

			// The toolkit's shared dialog resources are created and reset on the live device
			// before any dialog below is built.
			Microsoft.Samples.DirectX.UtilityToolkit.DialogResourceManager.GetGlobalInstance().OnCreateDevice(enGameForm.Device.D3DDevice);
			Microsoft.Samples.DirectX.UtilityToolkit.DialogResourceManager.GetGlobalInstance().OnResetDevice(enGameForm.Device.D3DDevice);

			#region Front Dialog
			frontDialog = new Dialog();
			frontDialog.SetLocation(0,0);
			frontDialog.SetSize(0, 0);
			// Every front-menu button is 200 wide with offset -100, half its width, and all six
			// share OnButtonClicked, which tells them apart by ID.
			Button frontInstructionButton = frontDialog.AddButton(InstructionID, "Instructions", 0.75f, 0.30f, 200, 31);
			frontInstructionButton.SetOffset(-100, 0);
			frontInstructionButton.Click += new EventHandler(OnButtonClicked);
			Button frontPracticeButton = frontDialog.AddButton(PracticeID, "Skirmish", 0.75f, 0.40f, 200, 31);
			frontPracticeButton.SetOffset(-100, 0);
			frontPracticeButton.Click += new EventHandler(OnButtonClicked);
			Button frontFindButton = frontDialog.AddButton(frontFindID, "Find Game", 0.75f, 0.50f, 200, 31);
			frontFindButton.SetOffset(-100, 0);
			frontFindButton.Click += new EventHandler(OnButtonClicked);
			Button frontHostButton = frontDialog.AddButton(frontHostID, "Host Game", 0.75f, 0.60f, 200, 31);
			frontHostButton.SetOffset(-100, 0);
			frontHostButton.Click += new EventHandler(OnButtonClicked);
			Button frontOptionsButton = frontDialog.AddButton(frontOptionsID, "Options", 0.75f, 0.70f, 200, 31);
			frontOptionsButton.SetOffset(-100, 0);
			frontOptionsButton.Click += new EventHandler(OnButtonClicked);
			Button frontQuitButton = frontDialog.AddButton(frontQuitID, "Quit", 0.75f, 0.80f, 200, 31);
			frontQuitButton.SetOffset(-100, 0);
			frontQuitButton.Click += new EventHandler(OnButtonClicked);
			#endregion

			#region Find Dialog
			findDialog = new Dialog();
			findDialog.SetLocation(0, 0);
			findDialog.SetSize(0, 0);
			// Turned on so the address edit box in this dialog can take typed text.
			findDialog.IsUsingKeyboardInput = true;
			Button findRefresh = findDialog.AddButton(findRefreshID, "Refresh", 0.75f, 0.35f, 73, 31);
			findRefresh.SetOffset(170, 0);
			// Both the Refresh button and Enter in the edit box go through OnFindIP to
			// RefreshHosts.
			findRefresh.Click += new EventHandler(OnFindIP);
			Button joinButton = findDialog.AddButton(findJoinID, "Join", 0.75f, 0.65f, 73, 31);
			joinButton.SetOffset(-93, 0);
			joinButton.Click += new EventHandler(OnButtonClicked);
			// Cancel returns to the front menu through OnCancelClicked.
			Button findCancelButton = findDialog.AddButton(findCancelID, "Cancel", 0.75f, 0.65f, 73, 31, Keys.None, true);
			findCancelButton.SetOffset(20, 0);
			findCancelButton.Click += new EventHandler(OnCancelClicked);
			findInput = findDialog.AddEditBox(findInputID, "", 0.75f, 0.57f, 200, 36);
			findInput.SetOffset(-100, 0);
			findInput.Enter += new EventHandler(OnFindIP);
			// Each found host becomes one row whose item data is the enHost object, which Join
			// reads back.
			findOutput = findDialog.AddListBox(findOutputID, 0.75f, 0.30f, 300, 200, ListBoxStyle.SingleSelection);
			findOutput.SetOffset(-150, 0);
			#endregion

			#region Host Dialog 
			hostDialog = new Dialog();
			hostDialog.SetLocation(0,0);
			hostDialog.SetSize(0, 0);
			Button startButton = hostDialog.AddButton(startID, "Start", 0.75f, 0.3f, 73, 31);
			startButton.SetOffset(-123, 0);
			startButton.Click += new EventHandler(OnButtonClicked);
			Button hostCancelButton = hostDialog.AddButton(cancelID, "Cancel", 0.75f, 0.3f, 73, 31, Keys.None, true);
			hostCancelButton.SetOffset(50, 0);
			hostCancelButton.Click += new EventHandler(OnCancelClicked);
			#endregion
 
			#region Options Dialog
			optionsDialog = new Dialog();
			optionsDialog.SetLocation(0, 0);
			optionsDialog.SetSize(0, 0);
			// 256 is the radio group the two buttons share.
			windowedButton = optionsDialog.AddRadioButton(5, 256, "Windowed", 0.75f, 0.45f, 300, 16, false);
			windowedButton.SetOffset(-50, 0);
			fullscreenButton = optionsDialog.AddRadioButton(6, 256, "Full Screen", 0.75f, 0.5f, 300, 16, false);
			fullscreenButton.SetOffset(-50, 0);
			resolutionStatic = optionsDialog.AddStatic(10, "Resolution", 0.75f, 0.30f, 180, 23);
			resolutionStatic.SetOffset(-250, 0);
			resolution = optionsDialog.AddComboBox(9, 0.75f, 0.30f, 300, 23);
			resolution.SetOffset(-90, 0);
			resolution.SetDropHeight(106);
			refreshStatic = optionsDialog.AddStatic(12, "Refresh Rate", 0.75f, 0.35f, 180, 23);
			refreshStatic.SetOffset(-250, 0);
			refreshCombo = optionsDialog.AddComboBox(11, 0.75f, 0.35f, 300, 23);
			refreshCombo.SetOffset(-90, 0);
			Button okButton = optionsDialog.AddButton(1, "OK", 0.75f, 0.6f, 73, 31);
			okButton.SetOffset(-93, 0);
			Button optionsCancelButton = optionsDialog.AddButton(2, "Cancel", 0.75f, 0.6f, 73, 31, Keys.None, true);
			optionsCancelButton.SetOffset(20, 0);
			okButton.Click += new EventHandler(OnButtonClicked);
			optionsCancelButton.Click += new EventHandler(OnCancelClicked);
			// Changing the resolution rebuilds the refresh-rate list for the new size.
			resolution.Changed +=new EventHandler(OnResolutionChanged);
			windowedButton.Changed +=new EventHandler(OnWindowedChanged);
			fullscreenButton.Changed +=new EventHandler(OnWindowedChanged);
			#endregion
			
			// Each resolution is listed once, and only if it is at least 800 wide. Its width and
			// height are packed into one uint, with width in the low word and height in the high
			// word. For example, 1024 by 768 packs to 0x03000400.
			Enumeration.Enumerate(null);
			// Modes come from the adapter that the live device uses.
			EnumAdapterInformation adapterInfo = Enumeration.GetAdapterInformation((uint)enGameForm.Device.Description.AdapterOrdinal);
			foreach (DisplayMode mode in adapterInfo.displayModeList)
			{
				if (mode.Width >= 800)
				{
					// Modes that differ only in refresh rate or format give the same text, and the
					// ContainsItem check keeps only the first of them.
					string item = string.Format("{0} by {1}",(short)mode.Width, (short)mode.Height);
					uint data = NativeMethods.MakeUInt32((short)mode.Width, (short)mode.Height);
					if(!resolution.ContainsItem(item))
					{
						resolution.AddItem(item, data);
					}
					// The entry matching the device's current size is selected, so the combo opens
					// on the resolution in use.
					if(((short)mode.Width == (short)enGameForm.Device.Description.DisplayMode.Width)&&((short)mode.Height == (short)enGameForm.Device.Description.DisplayMode.Height))
					{
						resolution.SetSelectedByData(data);
					}
				}
			}
			// Called directly so the refresh-rate combo is filled for the selected resolution
			// before the user changes anything; the sender passed must be the resolution combo,
			// which the handler casts.
			OnResolutionChanged(resolution, new EventArgs());
			// The radio buttons start from the device's current windowed state, which OK later
			// compares against.
			if (enGameForm.Device.Settings.Windowed)
			{
				windowedButton.SetChecked(true, true);
			}else
			{
				fullscreenButton.SetChecked(true, true);
			}
			LoadErrorComponents();
			InitializeDeviceObject(enGameForm.Device);

			// ErrorOk runs when the error box's OK is pressed.
			ErrorOkButtonClicked += new EventHandler(ErrorOk);
		}

		/// <summary>
		/// Handler for both the Refresh button and Enter in the address box.
		/// </summary>
		private void OnFindIP(object sender, EventArgs e)
		{
			RefreshHosts();
		}

		private void OnWindowedChanged(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Acts only after a settings change: it returns to mode 0 and sets Quit; after any other
		/// message it does nothing here.
		/// </summary>
		public void ErrorOk(object sender, EventArgs args)
		{
			if (exiting)
			{
				mode=0;
				StartGameMode.Instance.Quit=true;
			}
		}

		/// <summary>
		/// Active sub-screen: 0 front, 1 options, 2 host, 3 find; Instructions and Skirmish store
		/// StartGameMode constants here before quitting. Render and the mouse and key handlers all
		/// branch on this value.
		/// </summary>
		public int mode = 0;

		/// <summary>
		/// The checks are separate ifs, not a chain, and a given button matches only one of them.
		/// The sender must be a toolkit Button, as it is for every Click event wired to this
		/// method.
		/// </summary>
		private void OnButtonClicked(object sender, EventArgs e)
		{
			Button button = sender as Button;
		
			bool mustRestart = false;
			// Only the options OK button has ID 1. Each setting that differs from the live device
			// is saved to PlayerSettings. The new settings take effect only after a restart, so
			// the game exits rather than resetting the device; with nothing changed OK goes back
			// to the front menu.
			if( button.ID == 1 )
			{
				// The refresh rate is compared with the combo's item data, the int rate stored by
				// OnResolutionChanged.
				if(enGameForm.Device.Description.DisplayMode.RefreshRate != (int)refreshCombo.GetSelectedData())
				{
					PlayerSettings.Instance.RefreshRate = (int)refreshCombo.GetSelectedData();
					mustRestart = true;
				}
				// Height is the high word of the packed resolution and width the low word:
				// 0x03000400 gives height 768 and width 1024.
				if(enGameForm.Device.Description.DisplayMode.Height != (int)NativeMethods.HiWord((uint)resolution.GetSelectedData()))
				{
					PlayerSettings.Instance.ScreenHeight = (int)NativeMethods.HiWord((uint)resolution.GetSelectedData());
					mustRestart = true;
				}
				if(enGameForm.Device.Description.DisplayMode.Width != (int)NativeMethods.LoWord((uint)resolution.GetSelectedData()))
				{
					PlayerSettings.Instance.ScreenWidth = (int)NativeMethods.LoWord((uint)resolution.GetSelectedData());
					mustRestart = true;
				}
				// Only windowedButton is read; full screen is the case where it is unchecked.
				if(enGameForm.Device.Settings.Windowed!=windowedButton.IsChecked)
				{
					PlayerSettings.Instance.Windowed = windowedButton.IsChecked;
					mustRestart = true;
				}
				if( mustRestart )
				{
					exiting=true;
					// The message stays up until its OK is pressed, and there ErrorOk sees exiting
					// and quits.
					ShowError("Settings have been changed.\nInkWars will now exit.\nPlease restart the game.", false);
				}
				else
					mode=0;
			}
	
			// Start sets Quit with mode still 2 and host left unchanged.
			if( button.ID == startID)
			{
				StartGameMode.Instance.Quit = true;
			}

			if (button.ID == findJoinID)
			{
				// With no hosts listed, Join runs another search instead of quitting.
				if (findOutput.NumberItems > 0)
				{
					// GetSelectedIndex(-1) finds the first selected row; when none is selected,
					// row 0 is selected, so Join always takes a host.
					if (findOutput.GetSelectedIndex(-1) == -1) findOutput.SelectItem(0);
					host = (findOutput.GetSelectedItem().ItemData as enHost);
					StartGameMode.Instance.Quit = true;
				}
				else
				{
					RefreshHosts();
				}
			}

			if (button.ID == frontFindID)
			{
				// Find mode starts a search at once, and the list fills as hosts answer.
				mode=3;
				RefreshHosts();
			}
			if (button.ID == frontHostID)
			{
				mode=2;
			}
			if (button.ID == frontOptionsID)
			{
				mode=1;
			}
			if (button.ID == frontQuitID)
			{
				// Quit from the front menu sets Quit with mode still 0, unlike Instructions and
				// Skirmish below, which first store their StartGameMode constant.
				StartGameMode.Instance.Quit = true;
			}
			if( button.ID == InstructionID )
			{
				mode=StartGameMode.MODE_INSTRUCTIONS;
				StartGameMode.Instance.Quit = true;
			}
			if( button.ID == PracticeID )
			{
				mode=StartGameMode.MODE_START_SKIRMISH;
				StartGameMode.Instance.Quit = true;
			}
		}

		/// <summary>
		/// Shared by all three Cancel buttons. Nothing is saved, and the options controls keep
		/// their edited values the next time options opens.
		/// </summary>
		private void OnCancelClicked(object sender, EventArgs e)
		{
			mode=0;
		}

		private void OnResolutionChanged(object sender, EventArgs e)
		{
			ComboBox combo = sender as ComboBox;
			uint data = (uint)combo.GetSelectedData();
			// Reverses the constructor's packing: 0x04000500 gives width 1280 and height 1024.
			int item_width = NativeMethods.LoWord(data);
			int item_height = NativeMethods.HiWord(data);

			// The device's current rate is read before the list is cleared and is reselected at
			// the end, so the combo shows the rate in use when this size offers it.
			int currentRate = enGameForm.Device.Description.DisplayMode.RefreshRate;
	
			refreshCombo.Clear();
			

			EnumAdapterInformation adapterInfo = Enumeration.GetAdapterInformation((uint)enGameForm.Device.Description.AdapterOrdinal);
			// Only modes in the device's current format count, so every listed rate exists for
			// that format.
			Format fmt = enGameForm.Device.Description.DisplayMode.Format;
			foreach (DisplayMode mode in adapterInfo.displayModeList)
			{
				if (mode.Format == fmt && mode.Width == item_width && mode.Height == item_height)
				{
					string item = string.Format("{0} Hz",mode.RefreshRate);
					// A rate found in several matching modes is listed once; its item data is the
					// rate as an int, which OK compares with the device.
					if(!refreshCombo.ContainsItem(item))
					{
						refreshCombo.AddItem(item, mode.RefreshRate);
					}
				}
			}
			refreshCombo.SetSelectedByData(currentRate);
		}

		#region SELECTED
		/// <summary>
		/// Moves the highlight by i rows: any value below 0 becomes 3 and any value of 4 or more
		/// becomes 0. From 3 with i=1 the row wraps to 0 and Y becomes 255; from 0 with i=-1 it
		/// becomes 3 and Y becomes 555. The window at index 5 is moved and its vertices are rebuilt
		/// by SoloVertices.
		/// </summary>
		public void MoveSelected(int i)
		{
			int num=4;
			int ydif=25;
			selected+=i;
			if(selected<0)
			{
				selected=num-1;
			}
			if(selected>=num)
			{
				selected=0;
			}
			UIWindow sel = (UIWindow)UIWindows[5];
			switch (selected)
			{
				case 0: sel.Y = 230 + ydif; break;
				case 1: sel.Y = 330 + ydif; break;
				case 2: sel.Y = 430 + ydif; break;
				case 3: sel.Y = 530 + ydif; break;
			}
			SoloVertices(sel);
		}
		#endregion

		#region Refresh
		public void RefreshHosts()
		{
			// The old rows are cleared first; new rows arrive only through OnNetworkHostFound.
			findOutput.Clear();
			// IP Address:Port
			try
			{
				if (findInput.Text.IndexOf('.') >= 0)
				{
					string[] parts = findInput.Text.Split(new char[] { ':' }, 2);
					IPAddress ipAddr = IPAddress.Parse(parts[0]);
					PlayerSettings.Instance.HostName = ipAddr.ToString();
					if (parts.Length > 1)
					{
						PlayerSettings.Instance.Port = int.Parse(parts[1]);
					}
				}
			}
			catch { }
			// The Network is built once, and the HostFound handler is attached on each call.
			// FindAvailableHosts searches at the saved host and port, and any exception it throws
			// is logged to the console.
			if (network == null) network = new Network(PlayerSettings.Instance.PlayerName);
			network.HostFound += new XNetwork.enNetwork.HostFoundHandler(OnNetworkHostFound);
			try { network.FindAvailableHosts(PlayerSettings.Instance.HostName, PlayerSettings.Instance.Port); }
			catch (Exception exc) { enConsole.WriteLine("Error Finding Hosts: " + exc.Message); }
		}

		private delegate void NetworkHostFoundDelegate(enNetwork sender, enHost host);
		/// <summary>
		/// A callback on another thread is re-posted with BeginInvoke to MainForm's thread and
		/// returns at once, so the list box is only changed on that thread.
		/// </summary>
		private void OnNetworkHostFound(enNetwork sender, enHost host)
		{
			if (MainForm.Instance.InvokeRequired)
			{
				MainForm.Instance.BeginInvoke(new NetworkHostFoundDelegate(OnNetworkHostFound), new object[] { sender, host });
				return;
			}
			enConsole.WriteLine(string.Format("Host found: {0} {1}/{2} {3}:{4} {5}", 
				  host.Info.SessionName, host.Info.NumPlayers, 
				  host.Info.MaxPlayers, host.HostName, 
				  host.Port, 
				  (host.Info.HasPassword ? "has password" : "no password")));

			// A host already in the list, compared with ==, is not added again.
			for (int i = 0; i < findOutput.NumberItems; i++)
			{
				if ((findOutput[i].ItemData as enHost) == host) return;
			}
			// Row text is the session name and host name; the enHost is kept as item data for
			// Join.
			findOutput.AddItem(string.Format("{0} {1}", host.Info.SessionName, host.HostName), host);
		}
		#endregion

		#region Renders
		/// <summary>
		/// Sets identity matrices, turns lighting off and blends by source alpha, then draws the
		/// background, the active mode's title window and dialog, and last the error box, so that
		/// it lies on top.
		/// </summary>
		public override void Render()
		{
			Microsoft.DirectX.Direct3D.Device device = enGameForm.Device.D3DDevice;
			device.VertexFormat = Microsoft.DirectX.Direct3D.VertexFormats.Texture1 | Microsoft.DirectX.Direct3D.VertexFormats.Position;
			device.SetStreamSource(0, vertexBuffer, 0);
			device.RenderState.CullMode = Microsoft.DirectX.Direct3D.Cull.CounterClockwise;

			device.Transform.World			= Matrix.Identity;
			device.Transform.View			= Matrix.Identity;
			device.Transform.Projection		= Matrix.Identity;

			device.RenderState.Lighting=false;

			device.RenderState.SourceBlend      = Blend.SourceAlpha;
			device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			device.RenderState.AlphaBlendEnable = true;

			RecurseRender(UIWindows[0] as UIWindow, device);
			// One elapsed time is read per frame and passed to whichever dialogs draw.
			float fElapsedTime = (float)FrameworkTimer.GetElapsedTime();
			if (mode == 0)//front dialog
			{
				frontDialog.OnRender(fElapsedTime);
			}
			if (mode == 1)
			{
				RecurseRender(UIWindows[4] as UIWindow, device);
				optionsDialog.OnRender(fElapsedTime);
			}
			if (mode == 2)
			{
				RecurseRender(UIWindows[3] as UIWindow, device);
				hostDialog.OnRender(fElapsedTime);
			}
			if (mode == 3)
			{
				RecurseRender(UIWindows[2] as UIWindow, device);
				findDialog.OnRender(fElapsedTime);
			}
			if (showError)
			{
				RecurseRender(errorWindow, device);
				errorDialog.OnRender(fElapsedTime);
			}
		}
		#endregion


		#region OnMouse...
		public void OnMouseDown(MouseEventArgs args)
		{
			// While the error box shows, it alone gets mouse events and the mode's dialog gets
			// none.
			if (showError) { errorDialog.OnMouseDown(args); return; }
			if (mode == 0) frontDialog.OnMouseDown(args);
			if (mode == 1) optionsDialog.OnMouseDown(args);
			if (mode == 2) hostDialog.OnMouseDown(args);
			if (mode == 3) findDialog.OnMouseDown(args);

		}
		public void OnMouseMove(MouseEventArgs args)
		{
			if (showError) { errorDialog.OnMouseMove(args); return; }
			if (mode == 0) frontDialog.OnMouseMove(args);
			if (mode == 1) optionsDialog.OnMouseMove(args);
			if (mode == 2) hostDialog.OnMouseMove(args);
			if (mode == 3) findDialog.OnMouseMove(args);

		}
		public void OnMouseUp(MouseEventArgs args)
		{
			if (showError) { errorDialog.OnMouseUp(args); return; }
			if (mode == 0) frontDialog.OnMouseUp(args);
			if (mode == 1) optionsDialog.OnMouseUp(args);
			if (mode == 2) hostDialog.OnMouseUp(args);
			if (mode == 3) findDialog.OnMouseUp(args);
		}

		#endregion
				#region OnKey...

		public void OnKeyDown(KeyEventArgs args)
		{
			// On the front menu F7 opens the error box with the text "start" and marks the key
			// handled, and every other key is left unhandled; the front dialog itself is never
			// passed keys.
			if (mode == 0) 
			{
				args.Handled = true;        
				switch (args.KeyCode)
				{
						case Keys.F7: ShowError("start", false); break;
                        
						default: args.Handled = false; break;
				}
			}
			if (mode == 1) optionsDialog.OnKeyDown(args);
			if (mode == 2) hostDialog.OnKeyDown(args);
			if (mode == 3) findDialog.OnKeyDown(args);
		}
		
		public void OnKeyUp(KeyEventArgs args)
		{
			if (mode == 1) optionsDialog.OnKeyUp(args);
			if (mode == 2) hostDialog.OnKeyUp(args);
			if (mode == 3) findDialog.OnKeyUp(args);
		}
		
		public void OnKeyPressed(KeyPressEventArgs args)
		{
			// Backslash toggles the debug window and backtick opens the command window on any
			// sub-screen. Escape goes back to the front menu from a sub-screen, or quits from the
			// front menu; since mode is already 0 after that, the Escape is not passed on to the
			// dialog that was open.
			switch (args.KeyChar)
			{
				case '\\':
					enConsole.ShowDebugWindow = !enConsole.ShowDebugWindow;
					args.Handled = true;
					break;
				case (char)Keys.Escape:
					if (mode != 0)
					{
						mode=0;
					}
					else if(mode==0)
					{
						StartGameMode.Instance.Quit=true;
					}
					break;
				case '`':
					enConsole.ShowCommandWindow = true;
					args.Handled = true;
					break;
				default:
					args.Handled = false;
					break;
			}
			if (mode == 1) optionsDialog.OnKeyPressed(args);
			if (mode == 2) hostDialog.OnKeyPressed(args);
			if (mode == 3) findDialog.OnKeyPressed(args);
		}
		#endregion
	}
}
