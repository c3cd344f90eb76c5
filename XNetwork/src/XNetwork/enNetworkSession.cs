using System;
using System.Collections;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;
using X3D;

namespace XNetwork
{
public abstract partial class enNetwork {

#region Peer
    // The method numbers Module.NativeInvoke takes and the notices the peer's Receive hands back,
    // in the RakNet library's order.
    private enum PeerMethod : uint { Startup, Connect, Ping, SetOfflinePingResponse, Send, Receive, CloseConnection, Shutdown }
    private enum PeerNotice { None, ConnectionRequestAccepted, ConnectionAttemptFailed, NoFreeIncomingConnections,
                              NewIncomingConnection, DisconnectionNotification, ConnectionLost, Pong, UserPacket }

    // The host's own network ID: 0 means all players, and clients get -1, -2 and so on.
    private const int HostID = 1;
    // The packet header is four 4-byte ints; the body follows it.
    private const uint PacketHeaderSize = 16;

    // Packets this peer sends itself; Update handles them after those from the wire.
    private Queue localPackets = new Queue();

    unsafe private static int Invoke(RakPeerInterface* p, PeerMethod method, void* a0, void* a1, void* a2, void* a3) {
        void** args = stackalloc void*[4];
        args[0] = a0;
        args[1] = a1;
        args[2] = a2;
        args[3] = a3;
        return Module.NativeInvoke(p, (uint)method, args);
    }

    /// <summary>
    /// For the methods that take a host name or a connection's address, and a number.
    /// </summary>
    unsafe private static int Invoke(RakPeerInterface* p, PeerMethod method, string name, int number) {
        sbyte* nativeName = Module.ConvertSystemStringToString(name);
        int retVal = Invoke(p, method, nativeName, (void*)number, null, null);
        Module.delete(nativeName);
        return retVal;
    }

    unsafe private static RakPeerInterface* StartPeer(int maxConnections, int port) {
        RakPeerInterface* p = Module.GetRakPeerInterface();
        Invoke(p, PeerMethod.Startup, (void*)maxConnections, (void*)port, null, null);
        return p;
    }

    unsafe private static void StopPeer(RakPeerInterface* p) {
        Invoke(p, PeerMethod.Shutdown, null, null, null, null);
        Module.DestroyRakPeerInterface(p);
    }

    unsafe private static void Grow(ref byte* buffer, ref uint bufferSize, uint size) {
        if (size > bufferSize) {
            Module.delete(buffer);
            buffer = (byte*)Module.@new(size);
            bufferSize = size;
        }
    }

    /// <summary>
    /// Takes the next notice of peer p, its data into buffer and its sender's address into
    /// address; a packet longer than the buffer waits in the peer until the buffer has grown.
    /// </summary>
    unsafe private static PeerNotice Receive(RakPeerInterface* p, ref byte* buffer, ref uint bufferSize, sbyte* address) {
        uint length;
        PeerNotice notice;
        while ((notice = (PeerNotice)Invoke(p, PeerMethod.Receive, buffer, (void*)bufferSize, &length, address)) != PeerNotice.None
                && length > bufferSize) {
            Grow(ref buffer, ref bufferSize, length);
        }
        return notice;
    }
#endregion

#region Packets
    /// <summary>
    /// Writes a packet from this player into messageBuffer, growing it when needed; returns the
    /// packet's size.
    /// </summary>
    unsafe private uint WritePacket(PacketControlCode code, int receiver, enISerializable body) {
        Grow(ref messageBuffer, ref messageBufferSize, PacketHeaderSize + body.CalculateSize());

        IntPtr data = (IntPtr)(messageBuffer + PacketHeaderSize);
        uint dataLen = body.WriteToBuffer(ref data);
        IntPtr buffer = (IntPtr)messageBuffer;
        return new Packet(code, ourID, receiver, (IntPtr)(messageBuffer + PacketHeaderSize), dataLen).WriteToBuffer(ref buffer);
    }

    /// <summary>
    /// Sends to the connection 'to' or, with broadcast, to every connection but 'to' (all when
    /// it is null).
    /// </summary>
    unsafe private void Transmit(byte* data, uint size, PlayerIDBox to, bool broadcast) {
        sbyte* address = (to == null) ? null : Module.ConvertSystemStringToString(to.ip);
        Invoke(peer, PeerMethod.Send, data, (void*)size, address, (void*)(broadcast ? 1 : 0));
        if (address != null)
            Module.delete(address);
    }

    /// <summary>
    /// The host sends to the receiver's connection, or to every client but 'except' when the
    /// packet is for all players; a client's one connection is the host, which passes it on.
    /// </summary>
    unsafe private void Transmit(byte* data, uint size, int receiver, PlayerIDBox except) {
        if (isHost && receiver != AllPlayers)
            Transmit(data, size, networkIDToPlayerIDTable[new IntBox(receiver)] as PlayerIDBox, false);
        else
            Transmit(data, size, except, true);
    }

    unsafe private void AnswerPings() {
        uint size = WritePacket(PacketControlCode.InfoResponse, AllPlayers, host.Info);
        Invoke(peer, PeerMethod.SetOfflinePingResponse, messageBuffer, (void*)size, null, null);
    }

    private void EndSession(String reason) {
        Disconnect();
        raise_SessionTerminated(this, reason);
    }

    /// <summary>
    /// One packet, from the connection 'from', or from this peer itself when 'from' is null.
    /// </summary>
    unsafe private void OnPacket(byte* data, PlayerIDBox from) {
        IntPtr buffer = (IntPtr)data;
        Packet packet = new Packet(0);
        packet.ReadFromBuffer(ref buffer);
        IntPtr body = packet.Data;

        switch (packet.ControlCode) {
        case PacketControlCode.JoinRequest:
            JoinRequestArgs args = new JoinRequestArgs();
            args.ReadFromBuffer(ref body);
            OnJoinRequestReceived(args);

            int id = args.AcceptIt ? GetNextID() : AllPlayers;
            if (args.AcceptIt) {
                networkIDToPlayerIDTable[new IntBox(id)] = from;
                playerIDToNetworkIDTable[from] = new IntBox(id);
            }
            Transmit(messageBuffer, WritePacket(PacketControlCode.JoinResponse, id, args), from, false);
            if (args.AcceptIt)
                AddPlayer(id);
            else
                Invoke(peer, PeerMethod.CloseConnection, from.ip, 0);
            break;

        case PacketControlCode.JoinResponse:
            joinResponse = new JoinRequestArgs();
            joinResponse.ReadFromBuffer(ref body);
            if (joinResponse.AcceptIt) {
                ourID = packet.Receiver;
                isConnected = true;
                AddPlayer(ourID);
            }
            else
                EndSession(joinResponse.RejectionReason);
            break;

        case PacketControlCode.Message:
            // The host passes on what a client sends to others; the client kept its own copy.
            if (isHost && from != null && packet.Receiver != ourID)
                Transmit(data, packet.Size, packet.Receiver, from);

            if (packet.Receiver == AllPlayers || packet.Receiver == ourID) {
                enPlayer sender = FindPlayerByNetworkID(packet.Sender);
                bool firstMessageFromSender = (sender == null);
                if (firstMessageFromSender)
                    sender = AddPlayer(packet.Sender);

                int type = 0;
                enHelpers.Deserialize(ref body, ref type);
                enMessage message = CreateMessage(type, sender);
                if (message != null) {
                    message.ReadFromBuffer(ref body);
                    OnMessageReceived(message, firstMessageFromSender);
                }
            }
            break;
        }
    }
#endregion

#region Session
    /// <summary>
    /// The host is a player too, with HostID, so the messages it sends itself arrive.
    /// </summary>
    unsafe public void CreateSession(enGameInfo gameInfo, int port) {
        peer = StartPeer(gameInfo.MaxPlayers, port);
        isHost = true;
        isConnected = true;
        host = new enHost(new enAddress(Dns.GetHostName(), port), gameInfo);
        ourID = hostNetworkID = HostID;
        AddPlayer(ourID);
        AnswerPings();
    }

    /// <summary>
    /// Pings hostName:port; each answer raises HostFound. The answers are collected on a thread,
    /// because the start screen never calls Update.
    /// </summary>
    unsafe public void FindAvailableHosts(string hostName, int port) {
        RakPeerInterface* finder = StartPeer(1, 0);
        Invoke(finder, PeerMethod.Ping, hostName, port);

        Thread thread = new Thread(new ParameterizedThreadStart(CollectHosts));
        thread.IsBackground = true;
        thread.Start((IntPtr)finder);
    }

    /// <summary>
    /// Listens for a second on the search's own peer, then closes it.
    /// </summary>
    unsafe private void CollectHosts(object finder) {
        RakPeerInterface* p = (RakPeerInterface*)(IntPtr)finder;
        uint bufferSize = 1024;
        byte* buffer = (byte*)Module.@new(bufferSize);
        sbyte* address = stackalloc sbyte[32];

        for (int tick = 0; tick < 20; tick++) {
            Module.Sleep(50);
            while (Receive(p, ref buffer, ref bufferSize, address) == PeerNotice.Pong) {
                IntPtr data = (IntPtr)buffer;
                Packet packet = new Packet(0);
                packet.ReadFromBuffer(ref data);
                IntPtr body = packet.Data;
                enGameInfo info = CreateGameInfo();
                info.ReadFromBuffer(ref body);

                string[] hostAndPort = new String(address).Split(':');
                raise_HostFound(this, new enHost(new enAddress(hostAndPort[0], int.Parse(hostAndPort[1])), info));
            }
        }

        Module.delete(buffer);
        StopPeer(p);
    }

    /// <summary>
    /// The outcome comes later, from Update: this player's ID, or SessionTerminated.
    /// </summary>
    unsafe public void ConnectToSession(enHost host) {
        this.host = host;
        peer = StartPeer(1, 0);
        Invoke(peer, PeerMethod.Connect, host.HostName, host.Port);
    }

    protected virtual void OnJoinRequestReceived(JoinRequestArgs args) {
        enGameInfo info = host.Info;
        args.AcceptIt = info.NumPlayers < info.MaxPlayers;
        if (args.AcceptIt == false)
            args.RejectionReason = "The game is full.";
    }

    /// <summary>
    /// Receiver AllPlayers (0) means every player, this one included.
    /// </summary>
    unsafe public void SendMessage(enMessage message, int receiverNetworkID) {
        uint size = WritePacket(PacketControlCode.Message, receiverNetworkID, message);

        if (receiverNetworkID == AllPlayers || receiverNetworkID == ourID) {
            byte[] copy = new byte[size];
            Marshal.Copy((IntPtr)messageBuffer, copy, 0, (int)size);
            localPackets.Enqueue(copy);
        }
        if (receiverNetworkID != ourID)
            Transmit(messageBuffer, size, receiverNetworkID, null);
    }

    unsafe public virtual void Update() {
        if (isHost && peer != null)
            AnswerPings();

        sbyte* address = stackalloc sbyte[32];
        PeerNotice notice;
        while (peer != null && (notice = Receive(peer, ref messageBuffer, ref messageBufferSize, address)) != PeerNotice.None) {
            PlayerIDBox from = new PlayerIDBox(address);

            switch (notice) {
            case PeerNotice.ConnectionRequestAccepted:
                Transmit(messageBuffer, WritePacket(PacketControlCode.JoinRequest, AllPlayers, new JoinRequestArgs(Dns.GetHostName())), null, true);
                break;
            case PeerNotice.ConnectionAttemptFailed:
            case PeerNotice.NoFreeIncomingConnections:
                EndSession("Could not connect to the host.");
                break;
            case PeerNotice.DisconnectionNotification:
            case PeerNotice.ConnectionLost:
                String reason = (notice == PeerNotice.ConnectionLost) ? "Connection lost." : "Disconnected.";
                IntBox id = playerIDToNetworkIDTable[from] as IntBox;
                if (isHost == false)
                    EndSession(reason);
                else if (id != null) {
                    OnPlayerDropped(FindPlayerByNetworkID(id.value), reason);
                    RemovePlayer(id.value);
                }
                break;
            case PeerNotice.UserPacket:
                OnPacket(messageBuffer, from);
                break;
            }
        }

        while (localPackets.Count > 0) {
            fixed (byte* data = (byte[])localPackets.Dequeue())
                OnPacket(data, null);
        }
    }

    /// <summary>
    /// Safe when never connected and when called again.
    /// </summary>
    unsafe public void Disconnect() {
        if (peer != null) {
            StopPeer(peer);
            peer = null;
        }
        isConnected = false;
    }
#endregion

}
}
