/*
 * Gives a player an identity based only on its network ID: Name plays no part in equality. Because
 * the hash code also comes from the ID, equal players always hash alike.
 */
using System;

namespace X3D
{
	#region enPlayer
	public class enPlayer
	{
		private int networkID;
		public string Name = "";

		public enPlayer(int networkID)
		{
			this.networkID = networkID;
		}

		#region Object Overrides
		public override bool Equals(object obj)
		{
			enPlayer o = obj as enPlayer;
			
			// A non-null object of another type is never equal; a null obj falls through to == and
			// compares false.
			if(o == null && obj != null)
				return false;
			
			return (this == o);
		}
		public static bool operator == (enPlayer p1, enPlayer p2)
		{
			// check for being null
			if((object)p1 == null || (object)p2 == null)
				return object.ReferenceEquals(p1, p2);

			// compare network ids
			return p1.networkID == p2.networkID;
		}
		public static bool operator != (enPlayer p1, enPlayer p2)
		{
			return !(p1 == p2);
		}
		public override int GetHashCode()
		{
			return networkID.GetHashCode();
		}
		#endregion


		public int NetworkID		{ get { return networkID; } }
	}
	#endregion
}
