using System;

namespace X3D
{
    /// <summary>
    /// Base class for shared objects
    /// </summary>
    public abstract class enRefCountedObject
    {
        /// <summary>
        /// Starts at zero, so a new object holds no reference until someone calls AddRef.
        /// </summary>
        int referenceCount = 0;

        #region Event: Released

        /// <summary>
        /// Backing delegate for Released; the add and remove accessors lock on the instance while
        /// changing it.
        /// </summary>
        event System.EventHandler releasedEvent;

        protected enRefCountedObject() {}

        public event System.EventHandler Released
        {
            [System.Runtime.CompilerServices.MethodImpl(   
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                releasedEvent += value;
            }

            [System.Runtime.CompilerServices.MethodImpl(   
                 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                releasedEvent -= value;
            }

        }
        #endregion

        /// <summary>
        /// returns current reference count
        /// </summary>
        public int ReferenceCount
        {
            get { return referenceCount; }
        }

        /// <summary>
        /// Increments object's <see cref="ReferenceCount"/>.
        /// </summary>
        /// <returns>this object.</returns>
        public enRefCountedObject AddRef()
        {
            // Not interlocked, so AddRef and Release must run on one thread.
            referenceCount++;
            return this;
        }


        /// <summary>
        /// Decrements object's <see cref="ReferenceCount"/> by 1.
        /// Calls <see cref="OnReleased"/> when reference count drops below 1.
        /// </summary>
        public void Release()
        {
            // Fires on every Release that leaves the count below one, so an extra Release runs
            // OnReleased and the event again.
            if ((--referenceCount) < 1)
            {
                // Subclass cleanup runs before outside listeners hear of the release.
                OnReleased();

                if (releasedEvent != null)
                    releasedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called when reference count reaches 0.
        /// </summary>
        protected virtual void OnReleased()
        {}
    }
}
