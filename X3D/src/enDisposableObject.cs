using System;

namespace X3D
{
    /// <summary>
    /// Base class for all disposable objects working in game engine.
    /// </summary>
    public abstract class enDisposableObject : IDisposable
    {
        #region Event: Disposed

        /// <summary>
        /// Backing delegate for Disposed; the accessors lock on the instance while changing it.
        /// </summary>
        event System.EventHandler disposedEvent;

        public event System.EventHandler Disposed
        {
            [System.Runtime.CompilerServices.MethodImpl(   
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
            disposedEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(   
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                disposedEvent -= value;
            }
        }
        #endregion

        protected enDisposableObject()
        {}

        bool isDisposed = false;

        /// <summary>
        /// If class if already disposed.
        /// </summary>
        public bool IsDisposed
        {
            get{ return isDisposed;}
        }

        /// <summary>
        /// Implementation of <see cref="System.IDisposable.Dispose"/> pattern.
        /// </summary>
        /// <exception cref="ObjectDisposedException">If class is already disposed.</exception>
        public void Dispose()
        {

            // A second Dispose throws instead of being ignored, so callers must dispose exactly
            // once.
            if (isDisposed)
                 throw new ObjectDisposedException(GetType().ToString(),
                    "DisposableObject already disposed");

            // Always true after the throw above, so this block runs on every first Dispose.
            if (!isDisposed)
            {
                Dispose(true);

                // Set after Dispose(true), so IsDisposed is still false while subclass cleanup
                // runs.
                isDisposed = true;

                // Listeners are told only after disposal completes and IsDisposed is true.
                if (disposedEvent != null)
                    disposedEvent(this,EventArgs.Empty);

                // Stops the finalizer from calling Dispose(false) after explicit disposal.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Finlizer.
        /// </summary>
        ~enDisposableObject()
        {
            // Runs only for objects never disposed; overrides should release unmanaged resources
            // only when disposing is false.
            Dispose(false);
        }

        /// <summary>
        /// Implementation of <see cref="System.IDisposable.Dispose"/> pattern.
        /// </summary>
        /// <param name="disposing">Disposition flag.</param>
        protected virtual void Dispose(bool disposing)
        {}
    }
}
