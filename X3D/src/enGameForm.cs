using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;

namespace X3D
{
	/// <summary>
	/// Main game window: owns the graphics, sound and music devices, runs the frame loop, switches
	/// game modes and forwards input to the current one. Most state is static, so only one instance
	/// is expected.
	/// </summary>
	public class enGameForm : System.Windows.Forms.Form
	{
		public enGameForm()
		{
			//
			// Required for Windows Form Designer support
			//
			m_instance = this;
			// Defaults to the form itself; the DestinationWindow setter can redirect it, but only
			// before a device exists.
			m_destinationWindow = this;
			InitializeComponent();

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.MinimumSize = new System.Drawing.Size(100, 100);
		}

		/// <summary>
		/// Creates the log directory and both logs, then the resource manager. These steps need
		/// InitializeComponent, which runs through the chained constructor.
		/// </summary>
		protected enGameForm(string installPath, string dataPath, string logPath)
			: this()
		{
            // The code below, i.e. creating an error and/or debug log and initializing the resource 
            // manager can only occur after InitializeComponent() has been called in the constructor, 
            // otherwise the resource manager will throw an exception while loading icons. Unfortunately,
            // the initialization of the Form is not finished at this point and so some stuff doesn't 
            // work, like using the Handle of the form for instance. Test this before sending it up any
            // channels (like Dispose())! 

            m_installPath = installPath;
            m_dataPath = dataPath;
            m_logPath = logPath;

            //Initialize logs
            Directory.CreateDirectory(logPath);
            // The error log must exist before any WriteError call, which uses it without a null
            // check.
            enMessageLog.CreateErrorLog(Path.Combine(logPath, "X3DErrorLog.txt"));
            enMessageLog.CreateDebugLog(Path.Combine(logPath, "X3DDebugLog.txt"));

            //Initialize the resource manager
            m_resourceManager = new enResourceManager(dataPath);
		}

        private static enGameForm m_instance = null;
        private static enDevice m_device = null;
        private static enSoundDevice m_soundDevice = null;
        private static enMusic m_music = null;
        private static enResourceManager m_resourceManager = null;
        private static System.Drawing.Color m_clearColor = System.Drawing.Color.Blue;
        private Control m_destinationWindow = null;
		private static enGameMode m_currentGameMode = null;
		private static enEffectPool m_effectPool = null;
		private string m_installPath;
		private string m_dataPath;
		private string m_logPath;

		/// <summary>
		/// Runs until Update reports exit or the form is destroyed. DestroyApplication runs even
		/// when an exception ends the loop.
		/// </summary>
		public void GameMain()
		{
			try
			{
				InitializeApplication();
				InitializeDeviceObjects();
				// Device objects are created and restored before the form is shown and before the
				// first mode is requested.
				RestoreDeviceObjects();
				Show();

				// The first mode is asked for with null as the previous mode. A null result here
				// fails at BeginLoad, and the exception is logged.
				m_currentGameMode = GetNextGameMode(null);
				// BeginLoad's result decides whether loading-screen frames come before the mode's
				// own updates.
				m_provideLoadingScreen = m_currentGameMode.BeginLoad();

				bool exit = false;
				while (!exit && Created)
				{
					exit = Update();

					// We need to process any windows messages, so the application doesn't freeze.
					if (m_currentGameMode != null) // Seems that GetNextGameMode might destroy the form, so we need this check
					{
						// DoEvents time is sampled apart from frame time, so the stats overlay can
						// show message pumping cost on its own.
						int beginDoEvents = System.Environment.TickCount;
						Application.DoEvents();
						m_doEventsTime.AddSample(System.Environment.TickCount - beginDoEvents);
					}
				}
			}
			catch (Exception ex)
			{
				enMessageLog.WriteError("Error while running the application.", ex);
			}
			finally
			{
				DestroyApplication();
			}
		}

		public static enGameForm Instance
		{
			get { return m_instance; }
		}

		public static enResourceManager ResourceManager
		{
			get { return m_resourceManager; }
		}

		public static enGameMode CurrentGameMode
		{
			get { return m_currentGameMode; }
			set { m_currentGameMode = value; }
		}

		public static enEffectPool EffectPool
		{
			get { return m_effectPool; }
		}

		public static System.Drawing.Color ClearColor
		{
			get { return m_clearColor; }
			set { m_clearColor = value; }
		}

		public static enDevice Device
		{
			get { return m_device; }
		}

		public static enSoundDevice SoundDevice
		{
			get { return m_soundDevice; }
		}

		public static enMusic Music
		{
			get { return m_music; }
		}

        /// <summary>
        /// Throws once a device exists, because the device and sound device are bound to this
        /// control when they are created.
        /// </summary>
        public Control DestinationWindow
		{
			get { return m_destinationWindow; }
			set 
			{
                if (Device != null)
                    throw new Exception("The enGameForm's DestinationWindow has to be set before the Device is created.");
                
                m_destinationWindow = value; 
            }
		}

		/// <summary>
		/// Replaces the device completely. Objects are recreated on the new device only after
		/// InitializeApplication has run, because GameMain performs the first setup itself.
		/// </summary>
		public void ChangeDevice(enDeviceDescription desc, enDeviceSettings settings)
		{
			DisposeDevice();
			m_device = new enDevice(m_destinationWindow, desc, settings);

			if (m_initialized)
			{
				InitializeDeviceObjects();
				RestoreDeviceObjects();
			}
		}

		public void CreateSoundDevice()
		{
			if (m_soundDevice == null)
				m_soundDevice = new enSoundDevice(m_destinationWindow);
		}

		/// <summary>
		/// Stops and disposes any earlier music first, so only one track plays. The path is taken
		/// relative to DataPath.
		/// </summary>
		public void CreateMusic(string dir, string fileName, int volume)
		{
			if (m_music != null)
			{
				m_music.Stop();
				m_music.Dispose();
				m_music = null;
			}

			m_music = new enMusic(Path.Combine(Path.Combine(m_dataPath, dir), fileName), volume);
		}

		/// <summary>
		/// Half sizes come from mip level 0. Passing null keeps the old half sizes, but DrawCursor
		/// would then fail when it sets the texture.
		/// </summary>
		public void SetCursor(enTexture texture)
		{
			m_cursorTexture = texture;
			if (m_cursorTexture != null)
			{
				SurfaceDescription desc = m_cursorTexture.D3DTexture.GetLevelDescription(0);
				// Example: a 32x32 texture gives 16 and 16, so the quad is centred on the cursor
				// position.
				m_cursorWidthDiv2 = desc.Width * 0.5f;
				m_cursorHeightDiv2 = desc.Height * 0.5f;
			}
		}

		/// <summary>
		/// Duplicates are ignored, so each object receives every lifecycle call once.
		/// </summary>
		public void RegisterDeviceObject(enIDeviceObject deviceObject)
		{
			if (!m_deviceObjects.Contains(deviceObject))
				m_deviceObjects.Add(deviceObject);
		}
		public void UnregisterDeviceObject(enIDeviceObject deviceObject)
		{
			if (m_deviceObjects.Contains(deviceObject))
				m_deviceObjects.Remove(deviceObject);
		}

		public string InstallPath
		{
			get { return m_installPath; }
		}
		public string DataPath
		{
			get { return m_dataPath; }
		}
		public string LogPath
		{
			get { return m_logPath; }
		}

		protected virtual void OnInitializeApplication()
		{
		}
		protected virtual void OnInitializeDeviceObjects()
		{
		}
		/// <summary>
		/// The cursor vertex buffer is in the default pool, so it has to be rebuilt after each
		/// reset. Subclasses that override this should call the base.
		/// </summary>
		protected virtual void OnRestoreDeviceObjects()
		{
			if (m_cursorVB == null)
				m_cursorVB = new VertexBuffer(typeof(CustomVertex.TransformedTextured), 4, enGameForm.Device.D3DDevice, Usage.Dynamic | Usage.WriteOnly, CustomVertex.TransformedTextured.Format, Pool.Default);
		}
		protected virtual void OnInvalidateDeviceObjects()
		{
			enHelpers.SafeDispose(m_cursorVB);
			m_cursorVB = null;
		}
		protected virtual void OnDeleteDeviceObjects()
		{
		}
		protected virtual void OnDestroyApplication()
		{
		}
		protected virtual enEffectPool CreateEffectPool()
		{
			return new enEffectPool();
		}
		protected virtual enGameMode GetNextGameMode(enGameMode lastGameMode)
		{
			return null;
		}
		protected virtual enLoadingScreen GetLoadingScreen(enGameMode newGameMode)
		{
			return null;
		}

		protected override void Dispose(bool disposing)
		{
            if (disposing)
            {
                if (m_currentGameMode != null)
                    m_currentGameMode.Dispose();

                DisposeDevice();

                if (m_music != null)
                {
                    m_music.Stop();
                    m_music.Dispose();
                    m_music = null;
                }
                enHelpers.SafeDispose(m_soundDevice);

                if (this.components != null)
                    this.components.Dispose();

                enMessageLog.DestroyLogs();
            }
            base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			//
			// enForm
			//
			this.Size = new System.Drawing.Size(300, 300);
			this.Text = "enGameForm";
		}
		#endregion

		/// <summary>
		/// Invalidate comes before delete, which mirrors restore coming after initialize. Both run
		/// before the device itself is released.
		/// </summary>
		private void DisposeDevice()
		{
			if (m_device != null)
			{
				InvalidateDeviceObjects();
				DeleteDeviceObjects();
				m_device.Dispose();
			}
		}

		/// <summary>
		/// Starts the DirectInput mouse: its thread turns moves, scaled by the sensitivity, and
		/// button changes into the same On* mouse calls the form's own events make. The device
		/// is acquired on activation.
		/// </summary>
		protected void CreateDirectInputMouse(float sensitivity)
		{
			m_mouseSensitivity = sensitivity;
			m_inputDevice = new Microsoft.DirectX.DirectInput.Device(SystemGuid.Mouse);
			m_inputDevice.SetDataFormat(DeviceDataFormat.Mouse);
			m_inputDevice.SetCooperativeLevel(this, CooperativeLevelFlags.Foreground | CooperativeLevelFlags.NonExclusive);
			m_inputDevice.SetEventNotification(m_inputEvent);

			m_inputThread = new Thread(new ThreadStart(DirectInputMouseThread));
			m_inputThread.IsBackground = true;
			m_inputThread.Start();
		}

		private void DestroyDirectInput()
		{
			m_cursorVB.Dispose();
			m_inputDevice.Dispose();
		}

		/// <summary>
		/// Runs one frame: recovers a lost device, renders and updates, paces timing, and switches
		/// modes. Returns true only when there is no next mode.
		/// </summary>
		private bool Update()
		{
			// Update/Render (returns true if the application wants to quit)

			// If the device isn't ready, check if we can restore it. Otherwise quit.
			if (m_deviceLost)
			{
				// Check if the device is okay now. If so, restore the device.
				try
				{
					// Check the cooperative level. Throws if we lost the device.
					m_device.D3DDevice.TestCooperativeLevel();
					// Hah, we still own the device. Restore it to be safe.
					m_deviceLost = false;
				}
				catch (DeviceLostException)
				{
					// Output lost. Continue trying to reset the device.
				}
				catch (DeviceNotResetException)
				{
					// Now device can be reset. Reset it.
					m_device.D3DDevice.Reset(new Microsoft.DirectX.Direct3D.PresentParameters[] { m_device.D3DDevice.PresentationParameters });
					// After a successful reset, restore runs below because the default-pool
					// objects were released when the device was lost.
					m_deviceLost = false;
				}
				if (!m_deviceLost)
					RestoreDeviceObjects();
			}

			// Tick counts are read as uint, so the subtraction still gives the right short
			// interval if TickCount wraps.
			uint t0, t1;
			int deltaTime;

			t0 = (uint)System.Environment.TickCount;

			if (!m_deviceLost)
				enGameForm.Device.BeginScene(m_clearColor);

			bool exit = false;

            // While the mode is loading, its loading screen is updated in place of the mode, and
            // the mode gets one StepLoad per frame.
            if (m_provideLoadingScreen)
            {
                if (m_loadingScreen == null)
                {
                    // Each mode that asks for a loading screen needs a non-null screen from
                    // GetLoadingScreen, or Load throws.
                    m_loadingScreen = GetLoadingScreen(m_currentGameMode);
                    m_loadingScreen.Load();
                }

                m_loadingScreen.Update(!m_deviceLost);
                if (!m_currentGameMode.StepLoad())
                {
                    // Now that the mode is loaded, stop showing the loading screen
                    m_provideLoadingScreen = false;
                    m_loadingScreen.Dispose();
                    m_loadingScreen = null;
                }
            }
            else
            {
                // The mode still updates while the device is lost, but it is told not to render.
                exit |= m_currentGameMode.Update(!m_deviceLost);
            }

			if (!m_deviceLost)
			{
				try
				{
					if (ShowStats)
					{
						m_sprite.Begin(SpriteFlags.SortTexture | SpriteFlags.AlphaBlend);

						m_textHelper.SetForegroundColor(System.Drawing.Color.Cyan.ToArgb());
						m_textHelper.SetInsertionPoint(5, 5);
						m_textHelper.DrawTextLine(String.Format("Frame Time: {0}", m_frameTime.GetAverage()));
						m_textHelper.DrawTextLine(String.Format("DoEvents: {0}", m_doEventsTime.GetAverage()));
						m_textHelper.DrawTextLine(String.Format("TimeStep = {0}", m_currentGameMode.TimeStep));

						// Time is kept in minutes
						float time = m_currentGameMode.CurrentTime / 60f;
						// Example: CurrentTime 125 gives time 2.0833, minutes 2 and seconds 5, shown
						// as "02:05".
						int minutes = (int)Math.Floor(time);
						int seconds = (int)(m_currentGameMode.CurrentTime - minutes * 60f);
						string timeStr = String.Format("{0,2}:{1,2}", minutes, seconds);
						timeStr = timeStr.Replace(' ', '0'); // 3:5 -> 03:05
						m_textHelper.DrawTextLine(String.Format("CurrentTime = {0}", timeStr));

						if (enGameMode.QuadTree != null)
						{
							m_textHelper.DrawTextLine(String.Format("# Triangles: {0}", enGameMode.QuadTree.Terrain.NumTrianglesDrawn));
							m_textHelper.DrawTextLine(String.Format("# Tiles: {0}", enGameMode.QuadTree.Terrain.NumVisibleTiles));
						}

						m_currentGameMode.DrawStatusText(m_textHelper);

						m_sprite.End();
					}

					enConsole.Draw();
                    DrawCursor(Device.D3DDevice);
					enGameForm.Device.EndScene();
					m_device.D3DDevice.Present();
				}
				catch (Microsoft.DirectX.Direct3D.DeviceLostException)
				{
					// Device is lost. Device objects for non-managed resources are destroyed and device
					// resources are released. If the device later is determined to be okay, we have to
					// recreate those device objects (ie. x=new X(...)) and restore device resources (ie.
					// (s.Restore...(...)).
					m_deviceLost = true;
					// Default-pool objects are released now, and restored once
					// TestCooperativeLevel or Reset succeeds.
					InvalidateDeviceObjects();
				}
			}

			t1 = (uint)System.Environment.TickCount;
			deltaTime = (int)(t1 - t0);

			m_frameTime.AddSample(deltaTime);
			
			if (m_currentGameMode.LockFPS)
			{
				// Example: a 0.02 step with a 12 ms frame leaves 8 ms; 3 ms is slept, keeping 5 ms
				// slack for Sleep's coarse timing.
				int sleepTime = (int)(m_currentGameMode.TimeStep * 1000);
				sleepTime -= deltaTime;
				if (sleepTime > 5)
					Thread.Sleep(sleepTime - 5);
			}
			else
			{
				//This way we can change the time step between frames
				m_currentGameMode.TimeStep = deltaTime / 1000.0f;
			}
			//Advance the time after Update and Rendering
			m_currentGameMode.AdvanceTime();

			
			if (exit)
			{
                // Current gamemode wants to switch to another
				enGameMode lastGameMode = m_currentGameMode;

                // enGameMode can be gc'ed after Dispose, so we get the next 
                // first before we Dispose the old mode
				m_currentGameMode = GetNextGameMode(lastGameMode);

				// The old mode is disposed even when there is no next mode. In that case exit
				// stays true and the loop ends.
				lastGameMode.Dispose();
				if (m_currentGameMode != null)
				{
					exit = false;
					m_provideLoadingScreen = m_currentGameMode.BeginLoad();
				}
			}

			return exit;
		}

		protected void InitializeApplication()
		{
			enConsole.Initialize();

			m_effectPool = CreateEffectPool();
			m_effectPool.DoLoadEffects();

			OnInitializeApplication();

			// Set last, so that ChangeDevice calls made during OnInitializeApplication do not
			// create device objects twice.
			m_initialized = true;
		}

		private void InitializeDeviceObjects()
		{
			enConsole.InitializeDeviceObjects();

			// Load all the resources into device objects 
			// (resource classes are registered as device objects if loaded from file)
			m_resourceManager.LoadAllDeviceObjects();
			
			// initialize any manually registered device objects
			foreach (enIDeviceObject deviceObject in m_deviceObjects)
				deviceObject.InitializeDeviceObject(enGameForm.Device);

			OnInitializeDeviceObjects();

			if (enGameForm.CurrentGameMode != null)
				enGameForm.CurrentGameMode.InitializeDeviceObjects();
		}

		/// <summary>
		/// The sprite and font are created again on every restore, because they hold default-pool
		/// resources.
		/// </summary>
		private void RestoreDeviceObjects()
		{   
			enConsole.RestoreDeviceObjects();

			m_sprite = new Sprite(enGameForm.Device.D3DDevice);
			FontDescription desc = new FontDescription();
			desc.Height=15; 
			desc.Width=0; 
			desc.Weight=FontWeight.Normal; 
			desc.MipLevels=1; 
			desc.IsItalic=false; 
			desc.CharSet=CharacterSet.Default; 
			desc.OutputPrecision=Precision.Default; 
			desc.Quality=FontQuality.Default; 
			desc.PitchAndFamily=PitchAndFamily.DefaultPitch;
			desc.FaceName="Arial";
			m_font = new Microsoft.DirectX.Direct3D.Font(enGameForm.Device.D3DDevice, desc);
			m_textHelper = new enTextHelper(m_font, m_sprite, 15);

			// Restore any manually registered device objects
			foreach (enIDeviceObject deviceObject in m_deviceObjects)
				deviceObject.RestoreDeviceObject(enGameForm.Device);

			OnRestoreDeviceObjects();

			if (enGameForm.CurrentGameMode != null)
				enGameForm.CurrentGameMode.RestoreDeviceObjects();
		}

		/// <summary>
		/// Tears down in the reverse order of RestoreDeviceObjects: the current mode first, the
		/// console last.
		/// </summary>
		private void InvalidateDeviceObjects()
		{
			if (enGameForm.CurrentGameMode != null)
				enGameForm.CurrentGameMode.InvalidateDeviceObjects();

			OnInvalidateDeviceObjects();

			// Invalidate any manually registered device objects
			foreach (enIDeviceObject deviceObject in m_deviceObjects)
				deviceObject.InvalidateDeviceObject(enGameForm.Device);

			enConsole.InvalidateDeviceObjects();

			m_textHelper = null;
			enHelpers.SafeDispose(m_sprite);
			m_sprite = null;
			enHelpers.SafeDispose(m_font);
			m_font = null;
		}

		private void DeleteDeviceObjects()
		{
			if (enGameForm.CurrentGameMode != null)
				enGameForm.CurrentGameMode.DeleteDeviceObjects();

			OnDeleteDeviceObjects();

			// Destroy any manually registered device objects
			foreach (enIDeviceObject deviceObject in m_deviceObjects)
				deviceObject.DeleteDeviceObject(enGameForm.Device);

			//Delete device resources that aren't device objects by removing any other references to the resource manager singleton
			m_resourceManager.UnloadAllDeviceObjects();

			enConsole.DeleteDeviceObjects();
		}

		private void DestroyApplication()
		{
			OnDestroyApplication();

			enConsole.Destroy();
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			m_currentGameMode.MouseDown(e);
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);

			m_currentGameMode.MouseMove(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);
			
			m_currentGameMode.MouseUp(e);
		}
		protected override void OnMouseWheel(MouseEventArgs e)
		{ 
			base.OnMouseWheel(e);

			m_currentGameMode.MouseWheel(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown (e);

			m_currentGameMode.KeyDown(e);
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp (e);

			m_currentGameMode.KeyUp(e);
		}
		/// <summary>
		/// The console gets first use of each character, and a character it handles never reaches
		/// the game mode.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress (e);

			if (!e.Handled)
				e.Handled = enConsole.HandleChar(e.KeyChar);
			
			if (!e.Handled)
				m_currentGameMode.KeyPressed(e);
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated (e);

			if (null != m_inputDevice)
			{
				try
				{
					// Acquire can fail, for example when another application has the device. The
					// failure is ignored here, and acquisition is tried again on the next
					// activation.
					m_inputDevice.Acquire();
				}
				catch {}
			}
		}

		private void MouseInputReceived()
		{
			Microsoft.DirectX.DirectInput.MouseState currState = m_inputDevice.CurrentMouseState;
			byte[] currButtons = currState.GetMouseButtons();

			// On the first poll a button that is already down cannot be compared with an earlier
			// state, so it is sent as a press.
			if (m_firstTimeForMouse)
			{
				// We probably are getting the state when the button was already pressed
				// before starting the app, which is totally invalid

				if (currButtons[0] != 0)
					OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, m_mouseCursorPos.X, m_mouseCursorPos.Y, 0));
				if (currButtons[1] != 0)
					OnMouseDown(new MouseEventArgs(MouseButtons.Right, 1, m_mouseCursorPos.X, m_mouseCursorPos.Y, 0));
				if (currButtons[2] != 0)
					OnMouseDown(new MouseEventArgs(MouseButtons.Middle, 1, m_mouseCursorPos.X, m_mouseCursorPos.Y, 0));
			}
			else
			{
				// Send button events
				byte[] prevButtons = m_lastMouseState.GetMouseButtons();
				if (prevButtons[0] != currButtons[0])
				{
					if (currButtons[0] != 0)
						OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, m_mouseCursorPos.X, m_mouseCursorPos.Y, 0));
					else
						OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, m_mouseCursorPos.X, m_mouseCursorPos.Y, 0));
				}
				if (prevButtons[1] != currButtons[1])
				{
					if (currButtons[1] != 0)
						OnMouseDown(new MouseEventArgs(MouseButtons.Right, 1, m_mouseCursorPos.X, m_mouseCursorPos.Y, 0));
					else
						OnMouseUp(new MouseEventArgs(MouseButtons.Right, 1, m_mouseCursorPos.X, m_mouseCursorPos.Y, 0));
				}
				if (prevButtons[2] != currButtons[2])
				{
					if (currButtons[2] != 0)
						OnMouseDown(new MouseEventArgs(MouseButtons.Middle, 1, m_mouseCursorPos.X, m_mouseCursorPos.Y, 0));
					else
						OnMouseUp(new MouseEventArgs(MouseButtons.Middle, 1, m_mouseCursorPos.X, m_mouseCursorPos.Y, 0));
				}
			}

			// Send mouse movement events
			if (currState.X != 0 || currState.Y != 0)
			{
				// Positions stay in render-target pixels, clamped to 0..Width-1 and 0..Height-1.
				// Sensitivity scales the relative DirectInput deltas.
				m_mouseCursorPos.X += (int)(currState.X * m_mouseSensitivity);
				m_mouseCursorPos.Y += (int)(currState.Y * m_mouseSensitivity);

				// Sanity check on the cursor's position
				enRenderTarget rt = enGameForm.Device.CurrentRenderTarget;
				if (m_mouseCursorPos.X < 0)
					m_mouseCursorPos.X = 0;
				else if (m_mouseCursorPos.X >= rt.Width)
					m_mouseCursorPos.X = rt.Width - 1;
				if (m_mouseCursorPos.Y < 0)
					m_mouseCursorPos.Y = 0;
				else if (m_mouseCursorPos.Y >= rt.Height)
					m_mouseCursorPos.Y = rt.Height - 1;

				OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, m_mouseCursorPos.X, m_mouseCursorPos.Y, 0));
			}

			// Send wheel events
			if (currState.Z != 0)
				OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, m_mouseCursorPos.X, m_mouseCursorPos.Y, currState.Z));

			// Update states
			m_lastMouseState = currState;
			m_firstTimeForMouse = false;
		}
		/// <summary>
		/// Background loop that wakes on each input event and polls the device. It hands the state
		/// to the UI thread through BeginInvoke, so all mode callbacks stay on that thread.
		/// </summary>
		private void DirectInputMouseThread()
		{
			while (true)
			{
				m_inputEvent.WaitOne();

				try
				{
					m_inputDevice.Poll();
				}
				catch (InputException)
				{
					// A failed poll, for example while the device is unacquired, skips that event.
					continue;
				}

                this.BeginInvoke(new MethodInvoker(MouseInputReceived));
			}
		}

        private void DrawCursor(Microsoft.DirectX.Direct3D.Device device)
        {
            if (m_cursorVB == null || m_cursorTexture == null)
                return;

            // Discard gives fresh memory each frame, so the GPU is never kept waiting on the last
            // frame's quad.
            CustomVertex.TransformedTextured[] verts = (CustomVertex.TransformedTextured[])m_cursorVB.Lock(0, LockFlags.Discard);
            try
            {
                int i = 0;
                verts[i].Position = new Vector4(m_mouseCursorPos.X - m_cursorWidthDiv2, m_mouseCursorPos.Y - m_cursorHeightDiv2, 0f, 1f);
                verts[i].Tu = 0f;
                verts[i++].Tv = 0f;

                verts[i].Position = new Vector4(m_mouseCursorPos.X + m_cursorWidthDiv2, m_mouseCursorPos.Y - m_cursorHeightDiv2, 0f, 1f);
                verts[i].Tu = 1f;
                verts[i++].Tv = 0f;

                verts[i].Position = new Vector4(m_mouseCursorPos.X + m_cursorWidthDiv2, m_mouseCursorPos.Y + m_cursorHeightDiv2, 0f, 1f);
                verts[i].Tu = 1f;
                verts[i++].Tv = 1f;

                verts[i].Position = new Vector4(m_mouseCursorPos.X - m_cursorWidthDiv2, m_mouseCursorPos.Y + m_cursorHeightDiv2, 0f, 1f);
                verts[i].Tu = 0f;
                verts[i++].Tv = 1f;
            }
            finally
            {
                m_cursorVB.Unlock();
            }

            device.VertexFormat = CustomVertex.TransformedTextured.Format;
            device.SetStreamSource(0, m_cursorVB, 0);
            device.SetTexture(0, m_cursorTexture.D3DTexture);

            device.RenderState.AlphaBlendEnable = true;
            device.RenderState.SourceBlend = Blend.SourceAlpha;
            device.RenderState.DestinationBlend = Blend.InvSourceAlpha;

            // The four corners run clockwise as a fan, which makes two triangles covering the
            // cursor quad.
            device.DrawPrimitives(PrimitiveType.TriangleFan, 0, 2);
        }

		private bool m_initialized = false;
		private bool m_deviceLost = false;

		private bool m_provideLoadingScreen = false;

		private ArrayList m_deviceObjects = new ArrayList(100);
		public bool ShowStats = false;
		private enAverager m_frameTime = new enAverager(20);
		private enAverager m_doEventsTime = new enAverager(20);

		private Microsoft.DirectX.DirectInput.Device m_inputDevice = null;
		private Microsoft.DirectX.DirectInput.MouseState m_lastMouseState;
        private System.Drawing.Point m_mouseCursorPos = new System.Drawing.Point();
		private enTexture m_cursorTexture = null;
        private VertexBuffer m_cursorVB = null;
		private float m_cursorWidthDiv2;
		private float m_cursorHeightDiv2;
		private float m_mouseSensitivity;

		private bool m_firstTimeForMouse = true;
		private System.Threading.AutoResetEvent m_inputEvent = new System.Threading.AutoResetEvent(false);
        private Thread m_inputThread = null;

        private Microsoft.DirectX.Direct3D.Sprite m_sprite = null;
        private enTextHelper m_textHelper = null;
        private Microsoft.DirectX.Direct3D.Font m_font = null;

        private enLoadingScreen m_loadingScreen = null;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
	}
}
