/*
 * Abstract base for a networked session that keeps the list of connected players and two lookup
 * tables pairing network IDs with player address boxes. It hands out descending IDs to joining
 * clients and exposes events for player, host and session changes. Subclasses supply the player,
 * message and game-info objects and react through the abstract callbacks. AddPlayer and
 * RemovePlayer both work under a lock on the players list, adjust `host.Info.NumPlayers` and raise
 * events, so `host` must be set before either runs. The constructor reserves a 32768-byte native
 * message buffer, and Dispose calls Disconnect before base disposal.
 */
using System;
using System.Collections;
using System.Threading;
using X3D;

namespace XNetwork
{
public abstract partial class enNetwork : enDisposableObject {

#region Member Variables
    /// <summary>
    /// Guarded by Monitor on the list object itself, and every reader and writer in this class
    /// takes that lock.
    /// </summary>
    protected ArrayList players;
    private String guid;
    private bool isHost;
    private int hostNetworkID;
    private int ourID;
    private enHost host;
    /// <summary>
    /// Keys and values are boxed in IntBox and PlayerIDBox so lookups match by value rather than by
    /// reference. This table and the one below are kept as inverses of each other.
    /// </summary>
    private Hashtable networkIDToPlayerIDTable;
	private Hashtable playerIDToNetworkIDTable;

    private bool isConnected;
 
    unsafe private RakPeerInterface* peer;
    /// <summary>
    /// Native memory from `Module.@new`. `messageBufferSize` must be kept equal to the size
    /// requested for it.
    /// </summary>
    unsafe private byte* messageBuffer;
    private uint messageBufferSize;

    private JoinRequestArgs joinResponse;

    /// <summary>
    /// Guards only nextID, so ID hand-out does not contend with the players lock.
    /// </summary>
    private object nextIDLock;
    private int nextID;
#endregion


#region Constants
    /// <summary>
    /// Matches the constructor's rule that ID 0 addresses every player rather than one.
    /// </summary>
    public const int AllPlayers = 0;
#endregion

#region Events
    public delegate void PlayerEventHandler(enNetwork sender, int playerNetworkID);
    private PlayerEventHandler playerConnected;
    private PlayerEventHandler playerDropped;

    public delegate void HostFoundHandler(enNetwork sender, enHost host);
    private HostFoundHandler hostFound;

    public delegate void SessionTerminatedHandler(enNetwork sender, String reason);
    private SessionTerminatedHandler sessionTerminated;
#endregion

    protected abstract enPlayer CreatePlayer(int networkID);
    protected abstract enMessage CreateMessage(int type, enPlayer sender);
    protected abstract enGameInfo CreateGameInfo();

    protected abstract void OnMessageReceived(enMessage message, bool firstMessageFromSender);
    protected abstract void OnPlayerConnected(enPlayer player);
    protected abstract void OnPlayerDropped(enPlayer player, String reason);

#region Properties
    public bool IsHost {
        get {
            return isHost;
        }
    }

    public int HostNetworkID {
        get {
            return hostNetworkID;
        }
        set {
            hostNetworkID = value;
        }
    }
    
    public int OurID { 
         get {
            return ourID;
        }
        set {
            ourID = value;
        }
    }
#endregion

    /// <summary>
    /// Linear scan under the players lock. It returns the first player whose NetworkID matches, or
    /// null when none does, including when the list is empty.
    /// </summary>
    public enPlayer FindPlayerByNetworkID(int networkID) {
        enPlayer retVal = null;
        
        Monitor.Enter(players);
        
        for (int index = 0; index < players.Count; index++) {
            enPlayer player = players[index] as enPlayer;
            
            if (player.NetworkID == networkID) {
                retVal = player;
                break;
            }
        }
        
        Monitor.Exit(players);
        
        return retVal;
    }

    unsafe protected enNetwork(String guid) : base() { 
        this.guid                   = guid;
        this.isConnected            = false;
        this.joinResponse           = null;
        this.nextID                 = -1; // The host takes HostID and 0 means all
                                          // players, so -1 will be the ID assigned for
                                          // the first client that connects.

        this.playerConnected        = null;
        this.playerDropped          = null;

        this.hostFound              = null;
        this.sessionTerminated      = null;

        this.nextIDLock             = new System.Object();
        this.players                = new System.Collections.ArrayList(10);
        // Both tables start with room for 10 entries and a load factor of 1.0.
        this.networkIDToPlayerIDTable = new System.Collections.Hashtable(10, 1.0f);
        this.playerIDToNetworkIDTable = new System.Collections.Hashtable(10, 1.0f);

        // The literal here and on the next line must change together, or code reading
        // `messageBufferSize` will use the wrong bound.
        this.messageBuffer          = (byte*)Module.@new(32768);
        this.messageBufferSize      = 32768;
    }
    
    /// <summary>
    /// Disconnect runs whether `disposing` is true or false, and it runs before the base class
    /// disposes.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        Disconnect();
        base.Dispose(disposing);
    }
    


#region PlayerConnected
    public event PlayerEventHandler PlayerConnected {
        // Synchronized on an instance accessor locks on `this`, so adding and removing handlers is
        // serialized with the matching raise_ method.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            playerConnected = (PlayerEventHandler) Delegate.Combine(playerConnected, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            playerConnected = (PlayerEventHandler) Delegate.Remove(playerConnected, value);
        }
    }

    /// <summary>
    /// Handlers run while the instance lock is held. Another thread adding or removing a handler
    /// waits until every handler returns.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    protected void raise_PlayerConnected(enNetwork sender, int playerID)
    {
        if(playerConnected != null)
            playerConnected.Invoke(sender, playerID);
    }
#endregion PlayerConnected

#region PlayerDropped
    public event PlayerEventHandler PlayerDropped {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            playerDropped = (PlayerEventHandler) Delegate.Combine(playerDropped, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            playerDropped = (PlayerEventHandler) Delegate.Remove(playerDropped, value);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    protected void raise_PlayerDropped(enNetwork sender, int playerID)
    {
        if(playerDropped != null)
            playerDropped.Invoke(sender, playerID);
    }
#endregion PlayerDropped


#region HostFound
    public event HostFoundHandler HostFound {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            hostFound = (HostFoundHandler) Delegate.Combine(hostFound, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            hostFound = (HostFoundHandler) Delegate.Remove(hostFound, value);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    protected void raise_HostFound(enNetwork sender, enHost host)
    {
        if(hostFound != null)
            hostFound.Invoke(sender, host);        
    }
#endregion HostFound


#region SessionTerminated
    public event SessionTerminatedHandler SessionTerminated {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        add {
            sessionTerminated = (SessionTerminatedHandler) Delegate.Combine(sessionTerminated, value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        remove {
            sessionTerminated = (SessionTerminatedHandler) Delegate.Remove(sessionTerminated, value);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    protected void raise_SessionTerminated(enNetwork sender, String reason)
    {
        if(sessionTerminated != null)
            sessionTerminated.Invoke(sender, reason);        
    }
#endregion SessionTerminated

#region PlayerManagement

    /// <summary>
    /// Raises PlayerDropped before the player leaves the list. Monitor is re-entrant, so a handler
    /// on this thread can still find the player through FindPlayerByNetworkID. Only the first
    /// matching entry is removed.
    /// </summary>
    protected void RemovePlayer(int networkID) {
        Monitor.Enter(players);
        try {
            if (playerDropped != null) {
                raise_PlayerDropped(this, networkID);
            }

            for(int index = 0; index < players.Count; index++) {
                enPlayer player = players[index] as enPlayer;

                if (player.NetworkID == networkID) {
                    players.RemoveAt(index);
                    break;
                }
            }

            // A fresh IntBox with the same value matches the stored key, because IntBox compares
            // and hashes by value.
            IntBox ib = new IntBox(networkID);
            // The `as` cast yields null when the ID has no entry, and the reverse removal is
            // skipped in that case.
            PlayerIDBox pidb = networkIDToPlayerIDTable[ib] as PlayerIDBox;
            networkIDToPlayerIDTable.Remove(ib);
            if (pidb != null)
                playerIDToNetworkIDTable.Remove(pidb);

            // The count drops by one for each call that completes.
            enGameInfo info = host.Info;
            info.NumPlayers = info.NumPlayers - 1;
        }
        finally {
            Monitor.Exit(players);
        }
    }
    
    /// <summary>
    /// CreatePlayer runs outside the lock. The new player is returned even when an equal one is
    /// already listed, but in that case nothing is added, counted or raised.
    /// </summary>
    private enPlayer AddPlayer(int networkID)
    {
        enPlayer newPlayer = CreatePlayer(networkID);
        
        Monitor.Enter(players);
        try {
            // Contains relies on enPlayer's Equals to detect a duplicate.
            if (players.Contains(newPlayer) == false) {
                players.Add(newPlayer);

                enGameInfo info = host.Info;
                info.NumPlayers = info.NumPlayers + 1;

                // Only the host gets the OnPlayerConnected callback, but the PlayerConnected event
                // fires on every peer that adds the player.
                if (IsHost == true)   
                    OnPlayerConnected(newPlayer);

                if (playerConnected != null)   
                    raise_PlayerConnected(this, networkID);
            }
        }
        finally {
            Monitor.Exit(players);
        }
        
        return newPlayer;
    }


    /// <summary>
    /// Post-decrement returns the current value and then lowers it. The first call returns -1, the
    /// second -2, and so on, so client IDs never collide with 0 or positive values.
    /// </summary>
    private int GetNextID() {
        Monitor.Enter(this.nextIDLock);
        int retVal = this.nextID--;
        Monitor.Exit(this.nextIDLock);

        return retVal;
    }
#endregion // PlayerManagement  

}
}
/// <summary>
/// Wraps an int so it can serve as a Hashtable key compared by value. The hash is the value itself,
/// so 7 hashes to 7.
/// </summary>
internal class IntBox {

    public int value;

    public IntBox(int value) {
        this.value = value;
    }

    public override bool Equals(object obj) {
        
        IntBox ib = obj as IntBox;
        return (ib != null && this.value == ib.value);
    }

    public override int GetHashCode() {
        return this.value;
    }
}

/// <summary>
/// Holds the address text copied out of a null-terminated native string. Equality and hashing
/// follow that text, so two boxes built from equal strings find the same table entry.
/// </summary>
internal class PlayerIDBox {
    public unsafe PlayerIDBox(sbyte* ip) {
        // The native bytes are copied into a managed string here, so the box does not keep the
        // pointer.
        this.ip = new String(ip);
    }

    public override bool Equals(object obj) {
        
        PlayerIDBox pidb = obj as PlayerIDBox;
        return (pidb != null && this.ip.Equals(pidb.ip));
    }

    public override int GetHashCode() {
        return this.ip.GetHashCode();
    }

    public void Dispose() {

    }

    public string ip;
}
