using System;
using System.Drawing.Imaging;
using System.IO;
using System.Collections;

namespace X3D {
	// The resource manager manages resources
	// throught the create* functions and the 
	// friend class interface of enResource (only at
	// resource creation time)

	// In addition, there are two special resource events, 
	// 1) when the manager goes to device, it loads all device
	//    resources
	// 2) when the manager goes off device, it unloads all device
	//    resources
	public class enResourceManager {
		// member variables
		private Hashtable[]			tables = new Hashtable[(int)enResourceType.NumTypes];
		private string				dataPath;
		private EventHandler		resourceReleasedHandler = null;

        // constructor
		internal enResourceManager(string dataPath) {            
			this.dataPath = dataPath;
            resourceReleasedHandler = new EventHandler(OnResourceReleased);

			// initialize tables for each resource type
			tables[(int)enResourceType.Stream] = new Hashtable(20, 1.0f);
			tables[(int)enResourceType.Texture] = new Hashtable(100, 1.0f);		
			tables[(int)enResourceType.Model] = new Hashtable(100, 1.0f);		
			tables[(int)enResourceType.Motion] = new Hashtable(200, 1.0f);
			tables[(int)enResourceType.Effect] = new Hashtable(50, 1.0f);		
			tables[(int)enResourceType.Sound] = new Hashtable(50, 1.0f);		

		}

		// create resources -- these are public so everyone can make
		// calls
		public enStream CreateStream(enStreamID resID) {
			return (enStream)CreateResource(tables[(int)enResourceType.Stream], typeof(enStream), resID);
		}
		public enTexture CreateTexture(enTextureID resID) {
			return (enTexture)CreateDeviceResource(tables[(int)enResourceType.Texture], typeof(enTexture), resID);
		}
        public enModel CreateModel(enModelID resID) {
			return (enModel)CreateDeviceResource(tables[(int)enResourceType.Model], typeof(enModel), resID);
        }
        public enEffect CreateEffect(enEffectID resID) {
            return (enEffect)CreateDeviceResource(tables[(int)enResourceType.Effect], typeof(enEffect), resID);
        }
        public enSound CreateSound(enSoundID resID) {
            return (enSound)CreateDeviceResource(tables[(int)enResourceType.Sound], typeof(enSound), resID);
        }
        // do real load of a resource
		public void LoadResource(enResource resource) {
			string path = Path.Combine(Path.Combine(dataPath, resource.ResourceID.Directory),
				resource.ResourceID.FileName);
			// The file is opened with FileShare.None, so the same file can't be opened by another
			// handle while it loads.
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None)) {
				resource.Load(stream);
			}
		}
		public void LoadDeviceResource(enResource resource) {
			if (enGameForm.Device == null) {
				// Without a device the resource is cached but left unloaded until
				// LoadAllDeviceObjects runs.
				return;
			}
			LoadResource(resource);
		}

		// only called from game form. Idea, all resources are restored
		// to their state before the Load function.
		internal void LoadAllDeviceObjects() {
			// The tables run in index order, so the order of resource types decides which loads
			// come first.
			for (int i = 0; i < (int)enResourceType.NumTypes; i++) {
				LoadResources(tables[i]);
			}
		}
		internal void UnloadAllDeviceObjects() {
			for (int i = 0; i < (int)enResourceType.NumTypes; i++) {
				UnloadResources(tables[i]);
			}
		}

		// methods that should only be called internally -- not used
		// by general public programmers
		internal enMotion CreateMotion(enMotionID resID) {
			return (enMotion)CreateDeviceResource(tables[(int)enResourceType.Motion], typeof(enMotion), resID);
		}

		// private methods

		// called only internally by this class
		private enResource CreateResource(Hashtable table, Type type, enResourceID resID) {
			// Cache lookup uses the id's Equals and GetHashCode; a hit only gains a reference and
			// is not loaded again.
			enResource	resource = (enResource)table[resID];
			if (resource == null) {
				resource = (enResource)Activator.CreateInstance(type, new object[] {resID});
				// Added to the table after loading, so if Load throws, no unloaded entry stays
				// in the cache.
				LoadResource(resource);
				table.Add(resID, resource);
				resource.Released += resourceReleasedHandler;
			}
			// Each Create call has to be matched by one Release; releasing unloads the entry and
			// drops it from the table.
			resource.AddRef();
			return resource;
		}

		private enResource CreateDeviceResource(Hashtable table, Type type, enResourceID resID) {
			enResource	resource = (enResource)table[resID];
			if (resource == null) {
				resource = (enResource)Activator.CreateInstance(type, new object[] {resID});
				LoadDeviceResource(resource);
				table.Add(resID, resource);
				resource.Released += resourceReleasedHandler;
			}
			resource.AddRef();
			return resource;
		}

		// When a resource is released from the resource manager, we get 
		// the resource release event which calls the function below.
		// We basically removed the resource from our resource table.
		private void OnResourceReleased(object sender, EventArgs e) {
			enResource resource = (enResource)sender;
			resource.Unload();
			// The table is chosen by resource type, and the entry comes out only when the id is
			// still there.
			if (tables[(int)resource.Type].Contains(resource.ResourceID)) {
				tables[(int)resource.Type].Remove(resource.ResourceID);
			}
		}
		
		// loads the iterated-thru resources
		private void LoadResources(Hashtable table) {
			foreach (enResource resource in table.Values) {
				LoadResource(resource);
			}
		}

		// unloads the iterated-thru resources
		private void UnloadResources(Hashtable table) {
			foreach (enResource resource in table.Values) {
				resource.Unload();
			}
		}
	}
}
