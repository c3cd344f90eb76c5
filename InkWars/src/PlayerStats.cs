/*
 * Tracks one player's match statistics and carries them over the network. Most counters are arrays
 * with one slot per ink color, indexed by casting an ink color to int; GameStats increments them
 * as units and inkwells die and raises the maximums as ownership counts change. The Total
 * properties sum a counter across all colors for display. CalculateSize, WriteToBuffer and
 * ReadFromBuffer together define the wire format and must agree on fields and sizes, with writing
 * and reading in the same order.
 */
using System;
using X3D;

namespace InkWars
{
	/// <summary>
	/// For keeping track of stats for an individual player and
	/// for serializing to over the network
	/// </summary>
	public class PlayerStats : enISerializable
	{
		#region Member Variables

		// Indicates who the statistics are for
		private int networkID;
		/// <summary>
		/// These two identity fields are set only by the two-argument constructor or by
		/// ReadFromBuffer; the parameterless constructor leaves networkID at 0 and playerName null
		/// until a buffer is read.
		/// </summary>
		private string playerName;

		// Units
		public int[] UnitsBuilt = new int[InkWellDefinition.NUM_INK_COLORS];
		/// <summary>
		/// GameStats counts a kill in the killer's owner's UnitsKilled and a loss in the victim's
		/// owner's UnitsLost, both at the victim's color slot.
		/// </summary>
		public int[] UnitsKilled = new int[InkWellDefinition.NUM_INK_COLORS];
		public int[] UnitsLost = new int[InkWellDefinition.NUM_INK_COLORS];
		public int NumZombieConversions = 0;
		
		// Inkwells
		public int[] InkWellsLost = new int[InkWellDefinition.NUM_INK_COLORS];
		public int[] InkWellsDestroyed = new int[InkWellDefinition.NUM_INK_COLORS];
		/// <summary>
		/// High-water marks: GameStats.RecordInkWellCount overwrites these only when the new count
		/// is larger, so losing wells never lowers them. For example, owning 3, then 1, then 2
		/// wells of one color leaves that slot at 3.
		/// </summary>
		public int[] MaxNumInkWellsOwnedByColor = new int[InkWellDefinition.NUM_INK_COLORS];
		public int MaxInkWellsOwned = 0;

		// Ink
		public float[] InkProduced = new float[InkWellDefinition.NUM_INK_COLORS];
		public float[] InkSpent = new float[InkWellDefinition.NUM_INK_COLORS];

		#endregion

		/// <summary>
		/// Standard constructor used when creating an object to send over the network
		/// </summary>
		public PlayerStats()
		{
		}

		/// <summary>
		/// Constructor used by the host to create stats objects for individual players
		/// </summary>
		public PlayerStats(int networkID, string playerName)
		{
			// GameStats builds one of these per player from that player's NetworkID and Name when
			// it is created without deserializing.
			this.networkID = networkID;
			this.playerName = playerName;
		}

		#region Public Accessors

		public int NetworkID
		{
			get
			{
				return networkID;
			}
		}

		public string PlayerName
		{
			get
			{
				return playerName;
			}
		}

		#endregion

		#region Comprehensive Stats

		public int TotalUnitsBuilt
		{
			get
			{
				// Sums every color slot; with UnitsBuilt of {2, 0, 3} the total is 5. The other
				// Total properties below follow the same pattern.
				int total = 0;
				for (int i = 0; i < UnitsBuilt.Length; i++)
				{
					total += UnitsBuilt[i];
				}
				return total;
			}
		}

		public int TotalUnitsKilled
		{
			get
			{
				int total = 0;
				for (int i = 0; i < UnitsKilled.Length; i++)
				{
					total += UnitsKilled[i];
				}
				return total;
			}
		}

		public int TotalUnitsLost
		{
			get
			{
				int total = 0;
				for (int i = 0; i < UnitsLost.Length; i++)
				{
					total += UnitsLost[i];
				}
				return total;
			}
		}

		public int TotalInkWellsLost
		{
			get
			{
				int total = 0;
				for (int i = 0; i < InkWellsLost.Length; i++)
				{
					total += InkWellsLost[i];
				}
				return total;
			}
		}

		public int TotalInkWellsDestroyed
		{
			get
			{
				int total = 0;
				for (int i = 0; i < InkWellsDestroyed.Length; i++)
				{
					total += InkWellsDestroyed[i];
				}
				return total;
			}
		}

		public float TotalInkProduced
		{
			get
			{
				float total = 0;
				for (int i = 0; i < InkProduced.Length; i++)
				{
					total += InkProduced[i];
				}
				return total;
			}
		}

		public float TotalInkSpent
		{
			get
			{
				float total = 0;
				for (int i = 0; i < InkSpent.Length; i++)
				{
					total += InkSpent[i];
				}
				return total;
			}
		}

		#endregion

		#region Serialization

		/// <summary>
		/// Calculates the buffer size necessary to store us
		/// </summary>
		/// <returns></returns>
		public uint CalculateSize()
		{
			// Must equal the bytes WriteToBuffer produces; each bare 4 accounts for one int field
			// (networkID, NumZombieConversions, MaxInkWellsOwned), so adding or removing a field
			// means changing this sum too.
			uint size = enHelpers.GetStringSize(playerName) + 4; // +4 for int networkID
			size += enHelpers.GetArraySize(UnitsBuilt);
			size += enHelpers.GetArraySize(UnitsKilled);
			size += enHelpers.GetArraySize(UnitsLost);
			size += 4; // For int NumZombieConversions
			size += enHelpers.GetArraySize(InkWellsLost);
			size += enHelpers.GetArraySize(InkWellsDestroyed);
			size += enHelpers.GetArraySize(MaxNumInkWellsOwnedByColor);
			size += 4; // For int MaxInkWellsOwned
			size += enHelpers.GetArraySize(InkProduced);
			size += enHelpers.GetArraySize(InkSpent);
			return size;
		}

		/// <summary>
		/// Writes our instance to a buffer
		/// </summary>
		/// <returns></returns>
		public uint WriteToBuffer(ref System.IntPtr buffer)
		{
			// The order of these writes is the wire format; ReadFromBuffer reads the same fields
			// in the same order, and any mismatch shifts every later field.
			uint bytesUsed = enHelpers.Serialize(ref buffer, networkID);
			bytesUsed += enHelpers.Serialize(ref buffer, playerName);
			bytesUsed += enHelpers.Serialize(ref buffer, UnitsBuilt);
			bytesUsed += enHelpers.Serialize(ref buffer, UnitsKilled);
			bytesUsed += enHelpers.Serialize(ref buffer, UnitsLost);
			bytesUsed += enHelpers.Serialize(ref buffer, NumZombieConversions);
			bytesUsed += enHelpers.Serialize(ref buffer, InkWellsLost);
			bytesUsed += enHelpers.Serialize(ref buffer, InkWellsDestroyed);
			bytesUsed += enHelpers.Serialize(ref buffer, MaxNumInkWellsOwnedByColor);
			bytesUsed += enHelpers.Serialize(ref buffer, MaxInkWellsOwned);
			bytesUsed += enHelpers.Serialize(ref buffer, InkProduced);
			bytesUsed += enHelpers.Serialize(ref buffer, InkSpent);
			return bytesUsed;
		}

		/// <summary>
		/// Initializes our state from a memory buffer after
		/// this instance is created
		/// </summary>
		/// <returns></returns>
		public uint ReadFromBuffer(ref System.IntPtr buffer)
		{
			uint bytesUsed = enHelpers.Deserialize(ref buffer, ref networkID);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref playerName);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref UnitsBuilt);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref UnitsKilled);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref UnitsLost);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref NumZombieConversions);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref InkWellsLost);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref InkWellsDestroyed);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref MaxNumInkWellsOwnedByColor);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref MaxInkWellsOwned);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref InkProduced);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref InkSpent);
			// The returned count is added into GameStats.ReadFromBuffer's running total as it
			// reads each player's stats from one buffer.
			return bytesUsed;
		}

		#endregion
	}
}
