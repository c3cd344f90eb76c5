using System.IO;
using System.Windows.Forms;
using InkWars;
using X3D;
using Xunit;

// One test a job (shared/jobs.md), each a user's run of the program; positions are the 1280x1024 defaults.
[Collection("Game")]
public class JobTests
{
	/// <summary>
	/// The escape character goes with Keys.Escape, so the form gets a KeyPress as well as the
	/// KeyDown and KeyUp.
	/// </summary>
	const char Esc = (char)27;

	[Fact]
	public void StartShowsTheMenuAndQuitWritesTheSettings()
	{
		// Launch returns only once StartGameMode is reached, so the mode can be checked at once.
		GameRun game = GameRun.Launch();
		Assert.Equal("StartGameMode", game.Mode);
		Assert.Equal("IntroMusic.mp3", game.Eval(() => enGameForm.Music.FileName));
		// The copied folder starts without PlayerSettings.xml; quitting is what writes it, along
		// with GameSettings.xml.
		Assert.False(File.Exists(Path.Combine(game.Folder, "PlayerSettings.xml")));
		game.Click(960, 834);	// Quit
		Assert.True(game.WaitForEnd());
		Assert.True(File.Exists(Path.Combine(game.Folder, "PlayerSettings.xml")));
		Assert.True(File.Exists(Path.Combine(game.Folder, "GameSettings.xml")));
	}

	[Fact]
	public void EscOnTheStartMenuEndsTheProgram()
	{
		GameRun game = GameRun.Launch();
		game.Key(Keys.Escape, Esc);
		Assert.True(game.WaitForEnd());
	}

	[Fact]
	public void InstructionsTurnPagesAndGoBack()
	{
		GameRun game = GameRun.Launch();
		game.Click(960, 322);	// Instructions
		game.WaitFor("InstructionsGameMode");
		game.Click(186, 969);	// >>
		// From page 0, one click of >> lands on page 2, so the page moves by two; << takes it back
		// from 2 to 0.
		Assert.Equal(2, game.Eval(() => GameRun.Get(GameRun.Get(enGameForm.CurrentGameMode, "HUD"), "page")));
		game.Click(86, 969);	// <<
		Assert.Equal(0, game.Eval(() => GameRun.Get(GameRun.Get(enGameForm.CurrentGameMode, "HUD"), "page")));
		game.Key(Keys.Escape, Esc);
		game.WaitFor("StartGameMode");
		game.Click(960, 322);
		game.WaitFor("InstructionsGameMode");
		game.Click(286, 969);	// Cancel
		game.WaitFor("StartGameMode");
	}

	[Fact]
	public void OptionsChangeEndsTheProgramAndTheNextStartUsesIt()
	{
		GameRun game = GameRun.Launch();
		game.Click(960, 731);	// Options
		game.Click(1016, 629);	// Cancel
		// After Cancel, HUD mode 0 is the plain start menu that the Options panel left.
		Assert.Equal(0, game.Eval(() => GameRun.Get(GameRun.Get(enGameForm.CurrentGameMode, "HUD"), "mode")));
		game.Click(960, 731);
		game.Click(903, 629);	// OK with nothing changed: back to the start menu
		Assert.False(game.Ended);
		Assert.Equal(false, game.Eval(() => GameRun.Get(GameRun.Get(enGameForm.CurrentGameMode, "HUD"), "showError")));
		Assert.Equal(0, game.Eval(() => GameRun.Get(GameRun.Get(enGameForm.CurrentGameMode, "HUD"), "mode")));
		game.Click(960, 731);
		game.Click(1060, 520);	// Full Screen
		game.Click(903, 629);	// OK: the restart notice
		Assert.Equal(true, game.Eval(() => GameRun.Get(GameRun.Get(enGameForm.CurrentGameMode, "HUD"), "showError")));
		game.Click(640, 527);	// its Ok
		// Ok on the restart notice ends the program, and the saved settings now hold Windowed
		// false.
		Assert.True(game.WaitForEnd());
		Assert.Contains("<Windowed>false</Windowed>", File.ReadAllText(Path.Combine(game.Folder, "PlayerSettings.xml")));

		// Launching into the same folder reads that saved file, so the next run starts full
		// screen.
		GameRun next = GameRun.Launch(game.Folder);
		Assert.Equal(false, next.Eval(() => enGameForm.Device.Settings.Windowed));
		next.Key(Keys.Escape, Esc);
		Assert.True(next.WaitForEnd());
	}

	/// <summary>
	/// Get is given typeof(enConsole), so it reads the static instance field; call this only inside
	/// Eval, because statics belong to each copy's AppDomain.
	/// </summary>
	static object ConsoleLines() { return GameRun.Get(GameRun.Get(GameRun.Get(typeof(enConsole), "instance"), "commandOutput"), "lines"); }

	[Fact]
	public void ConsoleRunsCommandsAndReportsUnknownOnes()
	{
		GameRun game = GameRun.Launch();
		game.Key(Keys.Oemtilde, '`');
		Assert.Equal(true, game.Eval(() => enConsole.ShowCommandWindow));
		// Type sends KeyPress events only, and "\r" acts as Enter to run the line.
		game.Type("ShowDebugWindow true\r");
		Assert.Equal(true, game.Eval(() => enConsole.ShowDebugWindow));
		// The upper-case command name is still taken, but "maybe" is not a bool, so an error line
		// is logged instead of "not recognized".
		game.Type("SHOWDEBUGWINDOW maybe\r");
		Assert.Contains("Error processing command: SHOWDEBUGWINDOW maybe", (string[])game.Eval(() => ConsoleLines()));
		game.Type("COMMANDWINDOWRECT 5 6 300 200\r");
		Assert.Equal(new System.Drawing.RectangleF(5, 6, 300, 200), game.Eval(() => enConsole.CommandWindowRect));
		// Only two numbers are given, and the X of the rectangle becomes 7.
		game.Type("DEBUGWINDOWRECT 7 8\r");
		Assert.Equal(7f, game.Eval(() => enConsole.DebugWindowRect.X));
		game.Type("FROBNICATE\r");
		Assert.Contains("Command \"FROBNICATE\" is not recognized", (string[])game.Eval(() => ConsoleLines()));
		game.Key(Keys.Oemtilde, '`');
		Assert.Equal(false, game.Eval(() => enConsole.ShowCommandWindow));
		game.Key(Keys.OemBackslash, '\\');
		Assert.Equal(false, game.Eval(() => enConsole.ShowDebugWindow));
		game.Key(Keys.Escape, Esc);
		Assert.True(game.WaitForEnd());
	}

	[Fact]
	public void SkirmishStartsAMatchThatTakesKeysAndClicks()
	{
		GameRun game = GameRun.Launch();
		game.Click(960, 424);	// Skirmish
		game.WaitFor("LobbyGameMode");
		// a computer player, who starts inactive, leaves the count of active players as it is
		Assert.Equal(1, game.Eval(() => { Player.RemovePlayer(new Player(0, false)); return Player.NumActivePlayers; }));
		game.Click(640, 452);	// Easy
		game.WaitFor("InGameMode");
		// Until does not fail when time runs out; the assertions after it do the checking.
		GameRun.Until(() => (bool)game.Eval(() => !InGameMode.Instance.Paused), 30);
		Assert.True((int)game.Eval(() => Player.InteractivePlayer.NumUnits) > 0);
		Assert.True((int)game.Eval(() => Player.InteractivePlayer.NumOwnedInkWells) > 0);

		game.Key(Keys.D2, '2');
		Assert.Equal(InkColor.Green, game.Eval(() => Player.InteractivePlayer.CurrentInkColor));
		game.Click(50, 562);	// the blue button
		Assert.Equal(InkColor.Blue, game.Eval(() => Player.InteractivePlayer.CurrentInkColor));
		game.Key(Keys.Space, ' ');
		Assert.Equal(true, game.Eval(() => ((Microsoft.Samples.DirectX.UtilityToolkit.ColorCheckbox)GameRun.Get(GameRun.Get(InGameMode.Instance, "HUD"), "controlButton")).IsChecked));
		game.Key(Keys.F2);
		Assert.Equal(2, game.Eval(() => InGameMode.Instance.Camera.GetActiveSide()));
		game.Click(1240, 707);	// the side 6 button
		Assert.Equal(6, game.Eval(() => InGameMode.Instance.Camera.GetActiveSide()));
		game.Key(Keys.Tab, '\t');
		Assert.Equal(true, game.Eval(() => enGameForm.Instance.ShowStats));
		// The step is read before Up, and the test then waits for it to grow, since the change
		// shows up in a later frame.
		float step = (float)game.Eval(() => InGameMode.Instance.TimeStep);
		game.Key(Keys.Up);
		GameRun.Until(() => (float)game.Eval(() => InGameMode.Instance.TimeStep) > step, 10);
		Assert.True((float)game.Eval(() => InGameMode.Instance.TimeStep) > step);

		// The first Esc leaves the match for the start menu; the second Esc ends the program.
		game.Key(Keys.Escape, Esc);
		game.WaitFor("StartGameMode");
		game.Key(Keys.Escape, Esc);
		Assert.True(game.WaitForEnd());
	}
}

// Network play between copies of the program, each in its own folder and AppDomain, on loopback.
[Collection("Game")]
public class NetworkJobTests
{
	/// <summary>
	/// Each network test uses its own port (Port, +1, +2, +3), so a copy left over from one test
	/// cannot be found by another.
	/// </summary>
	const int Port = 45791;

	static int LobbyPlayers() { return ((Microsoft.Samples.DirectX.UtilityToolkit.ListBox)GameRun.Get(GameRun.Get(enGameForm.CurrentGameMode, "HUD"), "players")).NumberItems; }
	static int HostsFound() { return ((Microsoft.Samples.DirectX.UtilityToolkit.ListBox)GameRun.Get(GameRun.Get(enGameForm.CurrentGameMode, "HUD"), "findOutput")).NumberItems; }
	/// <summary>
	/// Returns -1 when no player has that network ID, and a "&gt; 0" wait never accepts -1.
	/// </summary>
	static int Commands(int networkID)
	{
		for (int i = 0; i < Player.NumPlayers; i++)
			if (Player.Players[i].NetworkID == networkID)
				return Player.Players[i].ActiveCommands.Count;
		return -1;
	}
	/// <summary>
	/// True only when the mode is InGameMode and the match is not paused, which means after loading
	/// and start-up.
	/// </summary>
	static bool Playing() { return enGameForm.CurrentGameMode is InGameMode && !InGameMode.Instance.Paused; }

	/// <summary>
	/// A client copy goes to Find Game, types the host's loopback address, waits up to 10 s for
	/// exactly one host and then clicks Join.
	/// </summary>
	static GameRun Join(string name, int port = Port)
	{
		GameRun client = GameRun.Launch(GameRun.NewFolder(name, port));
		client.Click(960, 527);	// Find Game
		client.Click(960, 601);	// the address box
		client.Type("127.0.0.1:" + port + "\r");
		GameRun.Until(() => (int)client.Eval(() => HostsFound()) > 0, 10);
		Assert.Equal(1, client.Eval(() => HostsFound()));
		// The handler is added inside the client's domain before Join, so a refusal that comes
		// during the join is caught; it returns null because Eval takes a Func<object>.
		client.Eval(() => { StartGameMode.Instance.Network.SessionTerminated += (sender, reason) => Refusal = reason; return null; });
		client.Click(903, 680);	// Join
		return client;
	}

	/// <summary>
	/// Each AppDomain has its own copy of this static: it is set and read only through Eval on the
	/// copy that joined.
	/// </summary>
	static string Refusal;

	[Fact]
	public void HostFindJoinAndPlayALockStepMatch()
	{
		GameRun host = GameRun.Launch(GameRun.NewFolder("Hosting", Port));
		host.Click(960, 629);	// Host Game
		host.Click(873, 322);	// Start
		host.WaitFor("LobbyGameMode");
		GameRun one = Join("One"), two = Join("Two");
		one.WaitFor("LobbyGameMode");
		two.WaitFor("LobbyGameMode");
		// Three players means the host plus the two clients.
		GameRun.Until(() => (int)host.Eval(() => LobbyPlayers()) == 3 && (int)one.Eval(() => LobbyPlayers()) == 3, 10);
		Assert.Equal(3, host.Eval(() => LobbyPlayers()));
		Assert.Equal(3, one.Eval(() => LobbyPlayers()));

		host.Click(726, 307);	// Start
		foreach (GameRun game in new GameRun[] { host, one, two })
			GameRun.Until(() => (bool)game.Eval(() => Playing()), 30);
		Assert.True((bool)two.Eval(() => Playing()));

		// a stroke on one copy becomes that player's command on every copy
		// (a stroke ended while the copy waits for the others' commands is dropped: draw again)
		for (int i = 0; i < 5 && (int)one.Eval(() => Commands(-1)) == 0; i++)
		{
			// A horizontal stroke across the screen centre; the loop tries at most 5 strokes and
			// waits 3 s after each.
			one.Drag(MouseButtons.Left, 640, 512, 760, 512);
			GameRun.Until(() => (int)one.Eval(() => Commands(-1)) > 0, 3);
		}
		int commands = (int)one.Eval(() => Commands(-1));
		// Lock-step play means host and two should come to hold the same number of commands that
		// one holds.
		GameRun.Until(() => (int)host.Eval(() => Commands(-1)) == commands && (int)two.Eval(() => Commands(-1)) == commands, 10);
		Assert.True(commands > 0);
		Assert.Equal(commands, host.Eval(() => Commands(-1)));
		Assert.Equal(commands, two.Eval(() => Commands(-1)));

		// a time step change made on one copy takes effect on all, in the same frame
		one.Key(Keys.Up);
		// One press of Up should take the step to 2/30 (about 0.0667), which is past 0.05; two is
		// then checked to 4 decimal places.
		GameRun.Until(() => (float)host.Eval(() => InGameMode.Instance.TimeStep) > 0.05f, 10);
		Assert.Equal(2f / 30f, (float)two.Eval(() => InGameMode.Instance.TimeStep), 4);

		// a late copy is refused and goes back to its start menu
		GameRun late = Join("Late");
		late.WaitFor("StartGameMode");
		Assert.Equal("Game already in progress.", late.Eval(() => Refusal));
		// The host still lists 3 network players, so the late copy was never added.
		Assert.Equal(3, host.Eval(() => ((System.Collections.ArrayList)GameRun.Get(InGameMode.Instance.Network, "players")).Count));

		two.Key(Keys.Escape, (char)27);
		GameRun.Until(() => host.Eval(() => GameRun.Notice()) != null, 10);
		Assert.Equal("Two has left the game.", host.Eval(() => GameRun.Notice()));

		host.Key(Keys.Escape, (char)27);
		GameRun.Until(() => one.Eval(() => GameRun.Notice()) != null, 20);
		// When the host leaves, each client is told that the session has ended.
		Assert.StartsWith("The session has been terminated", (string)one.Eval(() => GameRun.Notice()));
		// the lobby it came from has let go of the network
		Assert.Equal(false, one.Eval(() => GameRun.Get(GameRun.Get(GameRun.Get(typeof(LobbyGameMode), "instance"), "HUD"), "showError")));
	}

	/// <summary>A shortcut to the end of a match: every well is handed to the host's player, on this copy.</summary>
	static bool HandTheWellsToTheHost()
	{
		// The host's player is found through the host's network ID on this copy's own network
		// object.
		Player host = (Player)InGameMode.Instance.Network.FindPlayerByNetworkID(InGameMode.Instance.Network.HostNetworkID);
		foreach (CubeFace face in InkWars.World.Instance.Faces)
			foreach (InkWell well in face.GetInkWells())
			{
				// The well is first taken from its old owner, so that it ends up owned by the host
				// alone.
				if (well.Owner != null)
					well.Owner.RemoveInkWell(well);
				host.AddInkWell(well);
			}
		return true;
	}

	static string StatsShown()
	{
		GameStats stats = (GameStats)GameRun.Get(enGameForm.CurrentGameMode, "gameStats");
		// Returns "winner count", for example "Hosting 2" for the host winning a game of two
		// players, or null before the statistics arrive.
		return stats == null ? null : stats.Winner + " " + ((PlayerStats[])GameRun.Get(enGameForm.CurrentGameMode, "playerStats")).Length;
	}

	[Fact]
	public void TheHostsStatisticsReachEveryCopy()
	{
		GameRun host = GameRun.Launch(GameRun.NewFolder("Hosting", Port + 1));
		host.Click(960, 629);	// Host Game
		host.Click(873, 322);	// Start
		host.WaitFor("LobbyGameMode");
		GameRun one = Join("One", Port + 1);
		one.WaitFor("LobbyGameMode");
		GameRun.Until(() => (int)host.Eval(() => LobbyPlayers()) == 2, 10);
		host.Click(726, 307);	// Start
		foreach (GameRun game in new GameRun[] { host, one })
		{
			GameRun.Until(() => (bool)game.Eval(() => Playing()), 30);
			// Each copy hands over the wells in its own domain, then waits up to 10 s for its win
			// notice.
			game.Eval(() => HandTheWellsToTheHost());
			GameRun.Until(() => game.Eval(() => GameRun.Notice()) != null, 10);
		}
		Assert.Equal("You have won he game!", host.Eval(() => GameRun.Notice()));
		Assert.Equal("Hosting has won the game!", one.Eval(() => GameRun.Notice()));
		one.Click(640, 527);	// Ok: the client waits for the host's statistics
		// Mode is "" while the loading screen shows, which is where the client waits until the
		// host also clicks Ok.
		one.WaitFor("");
		host.Click(640, 527);
		host.WaitFor("EndGameMode");
		one.WaitFor("EndGameMode");
		// Both copies show the same winner and two player entries, so the host's statistics
		// reached the client.
		Assert.Equal("Hosting 2", one.Eval(() => StatsShown()));
		Assert.Equal("Hosting 2", host.Eval(() => StatsShown()));
		one.Click(1180, 979);	// Done
		one.WaitFor("StartGameMode");
	}

	[Fact]
	public void ACopyThatLeavesASkirmishLobbyIsLetGo()
	{
		GameRun game = GameRun.Launch(GameRun.NewFolder("Skirmish", Port + 3));
		game.Click(960, 424);	// Skirmish
		game.WaitFor("LobbyGameMode");
		GameRun one = Join("One", Port + 3);
		one.WaitFor("LobbyGameMode");
		// Two entries in the lobby's network player list: the skirmish copy and the client.
		GameRun.Until(() => (int)game.Eval(() => LobbyPlayersJoined()) == 2, 10);
		one.Key(Keys.Escape, (char)27);
		one.WaitFor("StartGameMode");
		one.Key(Keys.Escape, (char)27);
		// Ended is checked first, so Eval is never called on a copy that has ended; the assertion
		// then checks that the copy is still in its lobby.
		GameRun.Until(() => game.Ended || (int)game.Eval(() => LobbyPlayersJoined()) == 1, 10);
		Assert.Equal("LobbyGameMode", game.Mode);
		// An empty error log shows that letting the client go raised nothing that was logged.
		Assert.Equal("", File.ReadAllText(Path.Combine(game.Folder, "Log/X3DErrorLog.txt")));
		game.Key(Keys.Escape, (char)27);
		game.WaitFor("StartGameMode");
		game.Key(Keys.Escape, (char)27);
		Assert.True(game.WaitForEnd());
	}

	/// <summary>
	/// The cast throws if the current mode is not a lobby, so call this only while a lobby is
	/// showing.
	/// </summary>
	static int LobbyPlayersJoined() { return ((System.Collections.ArrayList)GameRun.Get(((LobbyGameMode)enGameForm.CurrentGameMode).Network, "players")).Count; }

	[Fact]
	public void AloneFindListsNothingAndTheHostLobbyCancels()
	{
		GameRun game = GameRun.Launch(GameRun.NewFolder("Alone", Port + 2));
		game.Click(960, 527);	// Find Game
		game.Click(960, 601);
		game.Type("127.0.0.1:" + (Port + 2) + "\r");
		// No host listens on this port, so there is nothing to wait for; a fixed 2 s wait gives
		// the search time to run.
		System.Threading.Thread.Sleep(2000);
		Assert.Equal(0, game.Eval(() => HostsFound()));
		game.Click(1016, 680);	// Cancel
		// After Cancel, HUD mode 0 shows the start menu is back to its plain state.
		Assert.Equal(0, game.Eval(() => GameRun.Get(GameRun.Get(enGameForm.CurrentGameMode, "HUD"), "mode")));
		game.Click(960, 629);	// Host Game
		game.Click(873, 322);	// Start
		game.WaitFor("LobbyGameMode");
		// Cancelling a lobby that has no clients goes straight back to the start menu.
		game.Click(726, 476);	// the lobby's Cancel
		game.WaitFor("StartGameMode");
		game.Key(Keys.Escape, (char)27);
		Assert.True(game.WaitForEnd());
	}
}
