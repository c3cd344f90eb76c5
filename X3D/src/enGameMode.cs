/*
 * Base class for a game mode that the form drives once per frame. Update(bool) sets up device
 * objects on the first frame that can render, then renders, then runs the subclass's Update unless
 * the mode is paused. Time moves forward separately through AdvanceTime, which the form calls
 * after each update. The internal methods only forward device, input and status-text calls to the
 * protected overridables. All modes share one static quadtree.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D
{
	public abstract class enGameMode : enDisposableObject
	{
		public enGameMode()
		{
		}

		#region Accessors
		public static enQuadTree QuadTree
		{
			get { return m_quadTree; }
			// Initialize runs on every assignment, even when the same tree is set again.
			set 
			{
				m_quadTree = value;
				m_quadTree.Initialize();
			} 
		}

		public bool LockFPS
		{
			get { return lockFPS; }
		}
		
		public float CurrentTime
		{
			get { return m_currentTime; }
		}
		public uint FrameNumber
		{
			get { return m_frameNumber; }
		}
		#endregion

		internal void AdvanceTime()
		{
			// Time moves only when the mode is not paused and CanAdvanceTime is set. For example,
			// a TimeStep of 0.016 adds 0.016 to CurrentTime and raises FrameNumber by one.
			if (!Paused && CanAdvanceTime)
			{
				m_currentTime += TimeStep;
				++m_frameNumber;
			}
		}

		public virtual bool Update(bool render)
		{
			if (render)
			{
				// Setup waits for the first frame that can really render, so a mode that starts
				// while the device is lost gets its device objects on the first good frame.
				if (m_firstRender)
				{
					InitializeDeviceObjects();
					RestoreDeviceObjects();
					m_firstRender = false;
				}

				Render();
			}

			// A paused mode still renders, but its Update is skipped and it returns false, so it
			// never asks to switch modes.
			if (Paused)
				return false;

			return Update();
		}

		internal void DrawStatusText(enTextHelper textHelper)
		{
			OnDrawStatusText(textHelper);
		}

		internal void InitializeDeviceObjects()
		{
			OnInitializeDeviceObjects();
		}
		internal void RestoreDeviceObjects()
		{
			OnRestoreDeviceObjects();
		}
		internal void InvalidateDeviceObjects()
		{
			OnInvalidateDeviceObjects();
		}
		internal void DeleteDeviceObjects()
		{
			OnDeleteDeviceObjects();
		}

		internal void MouseDown(MouseEventArgs args)
		{
			OnMouseDown(args);
		}
		internal void MouseMove(MouseEventArgs args)
		{
			OnMouseMove(args);
		}
		internal void MouseUp(MouseEventArgs args)
		{
			OnMouseUp(args);
		}
		internal void MouseWheel(MouseEventArgs args)
		{
			OnMouseWheel(args);
		}
		internal void KeyDown(KeyEventArgs args)
		{
			OnKeyDown(args);
		}
		internal void KeyUp(KeyEventArgs args)
		{
			OnKeyUp(args);
		}
		internal void KeyPressed(KeyPressEventArgs args)
		{
			OnKeyPressed(args);
		}
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // The form disposes a mode on every switch, so each switch forces a full garbage
            // collection.
            System.GC.Collect();
        }
		
		private static enQuadTree m_quadTree = null;

		/// <summary>
		/// When this is true, the form sleeps to pad each frame out to TimeStep: with a TimeStep of
		/// 0.02 and an 8 ms frame, sleepTime is 12 and the form sleeps 7 ms. When it is false, the
		/// form overwrites TimeStep with the measured frame time.
		/// </summary>
		protected bool lockFPS = false;
		protected bool canAdvance = true;

		//True if user wants to update time, isn't paused and set CanAdvanceTime
		public float TimeStep = 0.0f;
		public bool Paused = false;
		public bool CanAdvanceTime = true;
		//Also refers if device and resources must be initialized
		private bool m_firstRender = true;

		private float m_currentTime = 0;
		private uint m_frameNumber = 0;
		
		#region Overridables

		/// <summary>
		/// The result of BeginLoad tells the form whether to show a loading screen. StepLoad is
		/// called once per frame, and returning false ends loading.
		/// </summary>
		public abstract bool BeginLoad();
		public abstract bool StepLoad();

		protected virtual void OnDrawStatusText(enTextHelper textHelper)
		{
		}
        protected virtual void OnMouseDown(MouseEventArgs args)
        {
        }
        protected virtual void OnMouseMove(MouseEventArgs args)
        {
        }
        protected virtual void OnMouseUp(MouseEventArgs args)
        {
        }
        protected virtual void OnMouseWheel(MouseEventArgs args)
        {
        }
        protected virtual void OnKeyDown(KeyEventArgs args)
        {
        }
        protected virtual void OnKeyUp(KeyEventArgs args)
        {
        }
        protected virtual void OnKeyPressed(KeyPressEventArgs args)
        {
        }

		protected abstract void OnInitializeDeviceObjects();
		protected abstract void OnRestoreDeviceObjects();
		protected abstract void OnInvalidateDeviceObjects();
		protected abstract void OnDeleteDeviceObjects();

		protected abstract void Render();
		protected abstract bool Update();

		#endregion
	}
}
