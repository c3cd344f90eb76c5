using System;
using System.Collections;
using X3D;

namespace InkWars
{
	/// <summary>
	/// Manages game statistics and serializes them
	/// </summary>
	public class GameStats : enISerializable
	{
		// Indicates whether or not we need to repopulate player stats
		// or if we were deserialized from the network
		private bool beingDeserialized = false;

		// Show the winner of the game
		public string Winner = "";

		// Contains player stats objects, cannot be cached
		// and used later since it exists on the host PC only
		private ArrayList playerStats = new ArrayList(6);

		/// <summary>
		/// Constructor, when first created we request player stats 
		/// otherwise we're deserializing them from the network
		/// </summary>
		public GameStats(bool beingDeserialized)
		{
			// True means the object is filled by ReadFromBuffer; false means this is the host,
			// which creates fresh stats for every player and stores them on the players.
			this.beingDeserialized = beingDeserialized;
			if (!beingDeserialized)
			{
				for (int i = 0; i < Player.NumPlayers; i++)
				{
					Player.Players[i].PlayerStats =
						new PlayerStats(Player.Players[i].NetworkID, Player.Players[i].Name);
					playerStats.Add(Player.Players[i].PlayerStats);
				}
			}
		}

		/// <summary>
		/// Indicates whether or not this game stats object
		/// was created because we were deserializing them from
		/// the network or because we're sending them
		/// </summary>
		public bool WasDeserialized
		{
			get
			{
				return beingDeserialized;
			}
		}

		#region Stats Event Recording

		/// <summary>
		/// Record zombie conversion
		/// </summary>
		/// <param name="newZombie"></param>
		public void RecordZombieConversion(Unit newZombie)
		{
			PlayerStats stats = GetStatsForPlayer(newZombie.Owner);
			if (stats == null)
			{
				return;
			}
			stats.NumZombieConversions++;
		}

		/// <summary>
		/// Record a unit killed: lost by its owner, killed by the killer's owner
		/// (both counted by the victim's color)
		/// </summary>
		public void RecordDeath(Unit victim, Unit killer)
		{
			PlayerStats stats = GetStatsForPlayer(victim.Owner);
			if (stats != null)
			{
				stats.UnitsLost[(int)victim.Color]++;
			}
			stats = GetStatsForPlayer(killer.Owner);
			if (stats != null)
			{
				stats.UnitsKilled[(int)victim.Color]++;
			}
		}

		/// <summary>
		/// Record an ink well destroyed: lost by its owner, if any,
		/// destroyed by the killer's owner (both counted by the well's color)
		/// </summary>
		public void RecordInkWellDeath(InkWell inkWell, Unit killer)
		{
			PlayerStats stats = (inkWell.Owner == null) ? null : GetStatsForPlayer(inkWell.Owner);
			if (stats != null)
			{
				stats.InkWellsLost[(int)inkWell.Color]++;
			}
			stats = GetStatsForPlayer(killer.Owner);
			if (stats != null)
			{
				stats.InkWellsDestroyed[(int)inkWell.Color]++;
			}
		}

		public void RecordInkWellCount(Player player, InkColor color, int count, int totalCount)
		{
			PlayerStats stats = GetStatsForPlayer(player);
			if (stats == null)
			{
				return;
			}
			if (count > stats.MaxNumInkWellsOwnedByColor[(int)color])
			{
				stats.MaxNumInkWellsOwnedByColor[(int)color] = count;
			}
			if (totalCount > stats.MaxInkWellsOwned)
			{
				stats.MaxInkWellsOwned = totalCount;
			}
		}

		#endregion

		/// <summary>
		/// Returns an array of player stats which we use on the host
		/// for displaying stats on the client PCs
		/// </summary>
		/// <returns></returns>
		public PlayerStats[] GetPlayerStats()
		{
			return (PlayerStats[])playerStats.ToArray(typeof(PlayerStats));
		}

		#region Serialization

		/// <summary>
		/// Calculates the buffer size necessary to store us
		/// </summary>
		/// <returns></returns>
		public uint CalculateSize()
		{
			// The layout is the winner string, the count as a 4-byte int, then each PlayerStats in
			// turn. It must stay in step with WriteToBuffer and ReadFromBuffer.
			uint size = enHelpers.GetStringSize(Winner) + 4; // +4 for int playerStats.Count
			for (int i = 0; i < playerStats.Count; i++)
			{
				size += ((PlayerStats)playerStats[i]).CalculateSize();
			}
			return size;
		}

		/// <summary>
		/// Writes our instance to a buffer
		/// </summary>
		/// <returns></returns>
		public uint WriteToBuffer(ref System.IntPtr buffer)
		{
			uint bytesUsed = enHelpers.Serialize(ref buffer, Winner);
			bytesUsed += enHelpers.Serialize(ref buffer, playerStats.Count);
			for (int i = 0; i < playerStats.Count; i++)
			{
				bytesUsed += ((PlayerStats)playerStats[i]).WriteToBuffer(ref buffer);
			}
			return bytesUsed;
		}

		/// <summary>
		/// Initializes our state from a memory buffer after
		/// this instance is created
		/// </summary>
		/// <returns></returns>
		public uint ReadFromBuffer(ref System.IntPtr buffer)
		{
			int playerStatsCount = 0;
			uint bytesUsed = enHelpers.Deserialize(ref buffer, ref Winner);
			bytesUsed += enHelpers.Deserialize(ref buffer, ref playerStatsCount);
			// The count read from the network is limited to the range zero to NumPlayers before it
			// drives the loop.
			if (playerStatsCount < 0 || playerStatsCount > Player.NumPlayers)
			{
				throw new FormatException("Invalid player stats count: " + playerStatsCount);
			}
			for (int i = 0; i < playerStatsCount; i++)
			{
				PlayerStats stats = new PlayerStats();
				bytesUsed += stats.ReadFromBuffer(ref buffer);
				playerStats.Add(stats);
			}
			return bytesUsed;
		}

		#endregion

		#region Retrieving Stats Objects

		private PlayerStats GetStatsForPlayer(Player player)
		{
			// The only time we don't have valid player stats
			// is if player stats were not supplied,
			// which occurs if the player in question is an AI
			if (player.NetworkID == 0)
			{
				return null;
			}
			return player.PlayerStats;
		}

		#endregion
	}
}
