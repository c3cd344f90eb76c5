using System;
using System.IO;

namespace X3D
{
	// base class for all resources
	public abstract class enResource : enRefCountedObject {
		// member variables
		private	enResourceType		type;
		private bool				isLoaded = false;
		public readonly enResourceID   ResourceID;

		// constructor
		protected enResource(enResourceType type, enResourceID resID) {
			this.type = type;
			ResourceID = resID;
		}

		// public methods
		// the ResourceManager is a friend class, so no one 
		// else can make these calls.
		internal virtual void Load(Stream stream) {
			// Load raises Loaded before it sets isLoaded, so handlers still see IsLoaded as false.
			if (loaded != null) {
				loaded(this, EventArgs.Empty);
			}
			isLoaded = true;
		}
		// This gets the resource back into its state before Load() 
		internal virtual void Unload() {
			// Unloaded handlers run while IsLoaded is still true.
			if (unloaded != null) {
				unloaded(this, EventArgs.Empty);
			}
			isLoaded = false;
		}

		// what type of resoruce am I?
		public enResourceType Type {
			get { return type; }
		}	

		public bool IsLoaded {
			get { return isLoaded; }
		}

		// loaded event
		public event EventHandler Loaded {
			// Adding and removing are synchronized on the instance; raising the event is not.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { 
				loaded += value; 
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { 
				loaded -= value; 
			}
		}

		// unloaded event
		public event EventHandler Unloaded {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { 
				unloaded += value; 
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { 
				unloaded -= value; 
			}
		}

		// private vars for above events
		private EventHandler	loaded;
		private EventHandler	unloaded;
	}
}
