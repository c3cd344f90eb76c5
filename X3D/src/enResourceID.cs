/*
 * Base identity for cached resources: equality and hashing use the combined directory and filename
 * path, while ordering compares directory first, then filename.
 */
using System;
using System.IO;

namespace X3D {
	// base class for resource ids, identified by directory and filename
	public class enResourceID : IComparable {
		// member variables
		private string			directory;
		private string			filename;
        
		public string Directory {
			get { return directory; }
		}

		public string FileName {
			get { return filename; }
		}

		public override bool Equals(object obj) {			
			if (!(obj is enResourceID)) { 
				return false;
			}
			enResourceID	resID = (enResourceID)obj;
			// Path.Combine("Textures", "a.dds") yields one string per ID, and GetHashCode hashes
			// that same string so equal IDs land in one Hashtable bucket.
			return Path.Combine(directory, filename) == Path.Combine(resID.directory, resID.filename);
		}

		public override int GetHashCode() {
			return Path.Combine(directory, filename).GetHashCode();
		}

		public virtual int CompareTo(object obj) {
			if (obj == null) {
				return -1;
			}
			enResourceID	other = (enResourceID)obj;
			int				result;
			result = directory.CompareTo(other.directory);
			if (result == 0) {
				result = filename.CompareTo(other.filename);
			}
			return result;
		}

		// constructor
		protected enResourceID(string directory, string filename) {
			// A null argument fails here with NullReferenceException rather than this message.
			if (directory.Length == 0 || filename.Length == 0) {
				throw new Exception("Neither directory nor filename can be empty.");
			}
			this.directory = directory;
			this.filename = filename;
		}
	}
}
