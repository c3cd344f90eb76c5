/*
 * Real peers talk over the loopback address: a host made by CreateSession and clients joined
 * through ConnectToSession. Each TestNetwork records the messages, drops and termination reason
 * that the base class reports through its overrides and events. Apart from the host search,
 * traffic advances only when Pump or Settle calls Update on each peer in turn, with short sleeps
 * between rounds.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using X3D;
using XNetwork;
using Xunit;

// Peers on the loopback address, each test on a port of its own, through a minimal enNetwork (the game's
// Network is tested through the program, in NetworkJobTests).
public class NetworkTests
{
	/// <summary>
	/// CalculateSize adds the string's size to the base size, so the buffer holds everything
	/// WriteToBuffer writes.
	/// </summary>
	class TextMessage : enMessage
	{
		public string Text;
		public TextMessage(enPlayer sender, string text) : base(1, sender) { Text = text; }
		public override uint CalculateSize() { return base.CalculateSize() + enHelpers.GetStringSize(Text); }
		public override uint WriteToBuffer(ref IntPtr buffer) { return base.WriteToBuffer(ref buffer) + enHelpers.Serialize(ref buffer, Text); }
		public override uint ReadFromBuffer(ref IntPtr buffer) { return enHelpers.Deserialize(ref buffer, ref Text); }
	}

	class TestNetwork : enNetwork
	{
		/// <summary>
		/// Each received entry reads "sender:text", with " first" added when the base passes first
		/// as true, e.g. "1:to b first".
		/// </summary>
		public ArrayList Received = new ArrayList(), Dropped = new ArrayList();
		public string Terminated;
		public TestNetwork() : base("InkWars") { SessionTerminated += (s, reason) => Terminated = reason; }
		public int NumPlayers { get { return players.Count; } }
		public void Remove(int networkID) { RemovePlayer(networkID); }
		protected override enPlayer CreatePlayer(int networkID) { return new enPlayer(networkID); }
		/// <summary>
		/// Any message type yields a TextMessage with null Text, which ReadFromBuffer then fills
		/// in.
		/// </summary>
		protected override enMessage CreateMessage(int type, enPlayer sender) { return new TextMessage(sender, null); }
		protected override enGameInfo CreateGameInfo() { return new enGameInfo(); }
		protected override void OnMessageReceived(enMessage message, bool first)
		{
			Received.Add(message.Sender.NetworkID + ":" + ((TextMessage)message).Text + (first ? " first" : ""));
		}
		protected override void OnPlayerConnected(enPlayer player) { }
		protected override void OnPlayerDropped(enPlayer player, string reason) { Dropped.Add(player.NetworkID); }
	}

	/// <summary>
	/// Up to 500 rounds of 10 ms, about 5 seconds, stopping early once done holds. The final assert
	/// turns a timeout into a test failure.
	/// </summary>
	static void Pump(Func<bool> done, params enNetwork[] peers)
	{
		for (int i = 0; i < 500 && !done(); i++)
		{
			foreach (enNetwork peer in peers) peer.Update();
			Thread.Sleep(10);
		}
		Assert.True(done());
	}

	/// <summary>
	/// Runs a fixed 20 rounds with no condition, so a test can check afterwards that nothing extra
	/// arrived.
	/// </summary>
	static void Settle(params enNetwork[] peers)
	{
		for (int i = 0; i < 20; i++)
		{
			foreach (enNetwork peer in peers) peer.Update();
			Thread.Sleep(10);
		}
	}

	static TestNetwork Host(int port, int maxPlayers = 6)
	{
		TestNetwork host = new TestNetwork();
		host.CreateSession(new enGameInfo("Test", null, maxPlayers), port);
		return host;
	}

	static TestNetwork Join(TestNetwork host, int port)
	{
		TestNetwork client = new TestNetwork();
		client.ConnectToSession(new enHost(new enAddress("127.0.0.1", port), new enGameInfo()));
		// A client's OurID stays 0 until the host accepts it; the first client to join gets -1.
		Pump(() => client.OurID != 0, host, client);
		return client;
	}

	[Fact]
	public void HostIsFoundAndClientJoins()
	{
		TestNetwork host = Host(45711), client = new TestNetwork();
		ArrayList found = ArrayList.Synchronized(new ArrayList());
		client.HostFound += (s, h) => found.Add(h);
		client.FindAvailableHosts("127.0.0.1", 45711);
		// Pump is given no peers, so only the asynchronous search can fill found.
		Pump(() => found.Count > 0);	// no Update: the search goes on by itself
		enHost session = (enHost)found[0];
		Assert.Equal("Test", session.Info.SessionName);
		Assert.Equal(1, session.Info.NumPlayers);
		Assert.Equal(6, session.Info.MaxPlayers);
		Assert.Equal("127.0.0.1", session.HostName);
		Assert.Equal(45711, session.Port);

		client.ConnectToSession(session);
		Pump(() => client.OurID != 0, host, client);
		// The host's own ID is 1, as the "1:to b" entry later shows, while clients get negative
		// IDs.
		Assert.Equal(-1, client.OurID);
		Assert.NotNull(host.FindPlayerByNetworkID(-1));
		Assert.NotNull(client.FindPlayerByNetworkID(-1));
		Assert.Equal(2, host.NumPlayers);
		host.Dispose();
		client.Dispose();
	}

	[Fact]
	public void MessagesArriveOnceEach()
	{
		TestNetwork host = Host(45712), a = Join(host, 45712), b = Join(host, 45712);
		Assert.Equal(-2, b.OurID);

		a.SendMessage(new TextMessage(null, "to all"), enNetwork.AllPlayers);
		b.SendMessage(new TextMessage(null, "to host"), host.OurID);
		host.SendMessage(new TextMessage(null, "to b"), b.OurID);
		Settle(host, a, b);

		// The host gets a's broadcast and b's direct message. a does not get its own broadcast
		// back, and only b's entries carry the first flag.
		Assert.Equal(new object[] { "-1:to all", "-2:to host" }, host.Received.ToArray());
		Assert.Equal(new object[] { "-1:to all" }, a.Received.ToArray());
		Assert.Equal(new object[] { "1:to b first", "-1:to all first" }, b.Received.ToArray());

		host.Dispose();
		a.Dispose();
		b.Dispose();
	}

	[Fact]
	public void JoinToAFullSessionIsRefused()
	{
		TestNetwork host = Host(45713, 1), client = new TestNetwork();
		client.ConnectToSession(new enHost(new enAddress("127.0.0.1", 45713), new enGameInfo()));
		// A refused client never gets an ID; it learns the reason through SessionTerminated.
		Pump(() => client.Terminated != null, host, client);
		Assert.Equal("The game is full.", client.Terminated);
		Assert.Equal(0, client.OurID);
		Assert.Equal(1, host.NumPlayers);
		host.Dispose();
		client.Dispose();
	}

	[Fact]
	public void ClientThatLeavesIsDropped()
	{
		TestNetwork host = Host(45714), client = Join(host, 45714);
		ArrayList dropped = new ArrayList();
		host.PlayerDropped += (s, id) => dropped.Add(id);
		client.Dispose();
		// client.Dispose comes before Pump, and only the host is pumped, so the host must notice
		// the lost connection on its own.
		Pump(() => host.Dropped.Count > 0, host);
		Assert.Equal(new object[] { -1 }, host.Dropped.ToArray());
		Assert.Equal(new object[] { -1 }, dropped.ToArray());
		Assert.Null(host.FindPlayerByNetworkID(-1));
		Assert.Equal(1, host.NumPlayers);
		host.Dispose();
	}

	[Fact]
	public void ThePlayersAreLeftUnlockedWhateverGoesWrong()
	{
		// a connection handler that fails while a client is added
		TestNetwork host = Host(45715), client = new TestNetwork();
		host.PlayerConnected += (s, id) => { throw new InvalidOperationException("handler"); };
		client.ConnectToSession(new enHost(new enAddress("127.0.0.1", 45715), new enGameInfo()));
		Exception thrown = null;
		// Only host.Update is wrapped, since the throwing PlayerConnected handler runs inside it.
		// The loop stops at the first caught exception.
		for (int i = 0; i < 500 && thrown == null; i++)
		{
			client.Update();
			try { host.Update(); }
			catch (InvalidOperationException e) { thrown = e; }
			Thread.Sleep(10);
		}
		Assert.NotNull(thrown);
		// The lookup runs on another thread with a 2 second limit. If the player list had stayed
		// locked after the exception, the call would block and Wait would return false.
		Assert.True(Task.Run(() => host.FindPlayerByNetworkID(-1)).Wait(2000));

		// a player with no connection of its own, such as the host's, is removed
		host.Remove(host.OurID);
		Assert.Null(host.FindPlayerByNetworkID(host.OurID));
		// The same lock check repeats after removing a player that has no connection of its own.
		Assert.True(Task.Run(() => host.FindPlayerByNetworkID(-1)).Wait(2000));
		host.Dispose();
		client.Dispose();
	}
}
