/*
 * Groups static disposal and serialization-size helpers with the small network records built on
 * them. enGameInfo writes and reads its fields in one fixed order (session name, password, max
 * players, player count), and CalculateSize predicts the byte count from the same layout. enHost
 * pairs an enAddress with an enGameInfo and treats two hosts as equal when their session names and
 * ports match; the hostname is not compared.
 */
using System;

using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

namespace X3D
{
	#region enHelpers
	public partial class enHelpers
	{
		// to keep it from being instantiated
		private enHelpers()
		{
		}


		#region SafeDispose overloads

		/// <summary>
		/// Null references are skipped, so callers can pass fields that were never created.
		/// </summary>
		public static void SafeDispose(IDisposable obj)
		{
			if(obj != null)
				obj.Dispose();
		}
		public static void SafeDispose(IDisposable[] array)
		{
			if(array != null)
				foreach(IDisposable obj in array)
					SafeDispose(obj);
		}
		public static void SafeDispose(VertexDeclaration obj)
		{
			if(obj != null)
				obj.Dispose();
		}
		#endregion
		
		#region SafeRelease overloads

		public static void SafeRelease(enResource obj)
		{
			if(obj != null)
				obj.Release();
		}
		/// <summary>
		/// Each element goes through the single-object overload, so null entries inside the array
		/// are skipped too.
		/// </summary>
		public static void SafeRelease(enResource[] array)
		{
			if(array != null)
				foreach(enResource obj in array)
					SafeRelease(obj);
		}
		public static void SafeRelease(enRefCountedObject obj)
		{
			if(obj != null)
				obj.Release();
		}
		#endregion
		
		#region serialization helper methods

		public static uint GetStringSize(string str)
		{
			// The 4-byte length prefix plus 2 bytes per UTF-16 char. For example, "abc" takes 10
			// bytes; null takes the prefix alone.
			return (uint)(4 + (str == null ? 0 : str.Length * 2));
		}
		/// <summary>
		/// A 4-byte count followed by 4 bytes per element. For example, 3 ints take (3 + 1) * 4 =
		/// 16 bytes.
		/// </summary>
		public static uint GetArraySize(int[] array)
		{
			return (uint)((array.Length + 1) * 4);
		}
		/// <summary>
		/// Same layout as the int overload: 4 + 5 * 4 = 24 bytes for five floats.
		/// </summary>
		public static uint GetArraySize(float[] array)
		{
			return (uint)(4 + array.Length * 4);
		}

		#endregion
	}
	#endregion

	#region enAddress
	public class enAddress
	{
		private string hostname;
		private int port;


		public enAddress()
		{
		}
		public enAddress(string hostname, int port)
		{
			this.hostname = hostname;
			this.port = port;
		}


		public string HostName			{ get { return hostname; } }
		public int Port					{ get { return port; } }
	}
	#endregion

	#region enGameInfo
	public class enGameInfo : enISerializable
	{
		private string sessionName = "";
		private string password = "";
		private int maxPlayers = 0;
		private int numPlayers = 0;


		#region constructors
		public enGameInfo()
		{
		}
		public enGameInfo(string sessionName, string password, int maxPlayers)
		{
			this.sessionName = sessionName;

			// A null password leaves the field at "", so HasPassword reports false and the
			// string-size helper sees a real string.
			if(password != null)
				this.password = password;

			this.maxPlayers = maxPlayers;
		}
		#endregion
		
		
		#region ISerializable Members

		public uint CalculateSize()
		{
			// With session name "abc" and an empty password this gives 8 + 10 + 4 = 22 bytes.
			return 8 +										// NumPlayers, MaxPlayers
					enHelpers.GetStringSize(sessionName) +
					enHelpers.GetStringSize(password);
		}
		public uint WriteToBuffer(ref IntPtr buffer)
		{
			// This order must stay the same as in ReadFromBuffer, or the fields are read back into
			// the wrong members; each call's returned size is summed.
			uint size = enHelpers.Serialize(ref buffer, sessionName);
			size += enHelpers.Serialize(ref buffer, password);
			size += enHelpers.Serialize(ref buffer, maxPlayers);
			size += enHelpers.Serialize(ref buffer, numPlayers);

			return size;
		}
		public uint ReadFromBuffer(ref IntPtr buffer)
		{
			uint size = enHelpers.Deserialize(ref buffer, ref sessionName);
			size += enHelpers.Deserialize(ref buffer, ref password);
			size += enHelpers.Deserialize(ref buffer, ref maxPlayers);
			size += enHelpers.Deserialize(ref buffer, ref numPlayers);
			return size;
		}

		#endregion
		
		public string SessionName	{ get { return sessionName; } }
		/// <summary>
		/// Both null and empty count as having no password.
		/// </summary>
		public bool HasPassword		{ get { return !(password == null || password.Length == 0); } }
		public string Password		{ get { return password; } }
		public int MaxPlayers		{ get { return maxPlayers; } }
		public int NumPlayers		{ get { return numPlayers; } set { numPlayers = value; } }
	}
	#endregion

	#region enHost
	public class enHost
	{
		// operator overloads
		public static bool operator == (enHost h1, enHost h2)
		{
			// check for being null
			if((object)h1 == null || (object)h2 == null)
				return object.ReferenceEquals(h1, h2);

			// compare session names and port
			return h1.Info.SessionName == h2.Info.SessionName &&
					h1.Port == h2.Port;
		}
		/// <summary>
		/// Defined through == so the two operators can never disagree.
		/// </summary>
		public static bool operator != (enHost h1, enHost h2)
		{
			return !(h1 == h2);
		}
		public override bool Equals(object obj)
		{
			enHost o = obj as enHost;
			
			// A non-null object of another type is never equal. For a null obj, o is null, so the
			// result is this == null, which is false.
			if(o == null && obj != null)
				return false;

			return this == o;
		}
		public override int GetHashCode()
		{
			// Equal hosts share session name and port, so the hash is made of those two.
			return (Info.SessionName + ":" + Port).GetHashCode();
		}
		
		
		// properties

		public enGameInfo Info	{ get { return info; } }
		/// <summary>
		/// Both accessors read through the address given at construction.
		/// </summary>
		public string HostName	{ get { return address.HostName; } }
		public int Port			{ get { return address.Port; } }
		
		// constructors

		public enHost(enAddress address, enGameInfo info)
		{
			this.address = address;
			this.info = info;
		}

		public enAddress Address { get { return address; } }

		// members

		private enAddress address;
		private enGameInfo info;
	}
	#endregion
}
