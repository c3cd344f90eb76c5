using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using InkWars;
using Microsoft.DirectX;
using X3D;
using Xunit;

// The match's rules in a skirmish started through the menu. The static methods run in the game's domain
// (game.Eval); Run steps the match's own frames (InGameMode.Update, then the time) without drawing or waiting,
// so minutes of game time pass in a second. Commands go the way a finished stroke sends them.
[Collection("Game")]
public class GameRulesTests
{
	const int Easy = 452, Medium = 527, Hard = 602;

	static GameRun Skirmish(int difficulty)
	{
		GameRun game = GameRun.Launch();
		game.Click(960, 424);	// Skirmish
		game.WaitFor("LobbyGameMode");
		game.Click(640, difficulty);
		game.WaitFor("InGameMode");
		GameRun.Until(() => (bool)game.Eval(() => !InGameMode.Instance.Paused), 30);
		return game;
	}

	static void Quit(GameRun game)
	{
		Assert.Equal("", File.ReadAllText(Path.Combine(game.Folder, "Log/X3DErrorLog.txt")));
		game.Key(Keys.Escape, (char)27);
		game.WaitFor("StartGameMode");
		game.Key(Keys.Escape, (char)27);
		Assert.True(game.WaitForEnd());
	}

	[Fact]
	public void ComputerFacesSpawnByDifficulty()
	{
		// Units of the five computer faces, their zombies and the player's units at 14 s and 16 s of game
		// time: Easy never spawns, Medium spawns every MediumDifficultySpawnFrequency (15) s, Hard every
		// second until the unit limit of their wells. Each spawn builds one unit of each type.
		string[] expected = { "25 5 5, 25 5 5", "25 5 5, 45 10 5", "100 30 5, 100 30 5" };
		int[] difficulties = { Easy, Medium, Hard };
		for (int i = 0; i < 3; i++)
		{
			GameRun game = Skirmish(difficulties[i]);
			game.Eval(() => Run(14 - InGameMode.Instance.CurrentTime));
			string at14 = (string)game.Eval(() => Counts());
			game.Eval(() => Run(2));
			Assert.Equal(expected[i], at14 + ", " + game.Eval(() => Counts()));
			Quit(game);
		}
	}

	[Fact]
	public void ClicksAndStrokesBuildAndMoveUnits()
	{
		GameRun game = Skirmish(Easy);
		game.Key(Keys.Space, ' ');	// Create
		game.Key(Keys.D1, '1');		// red
		int[] well = (int[])game.Eval(() => Screen(0, -25, 25)), middle = (int[])game.Eval(() => Screen(0, 0, 0));
		game.Click(well[0], well[1]);		// beside the red well: a pirate
		game.Click(middle[0], middle[1]);	// away from the wells: nothing
		game.Eval(() => Run(1));
		Assert.Equal("6 units, 3 pirates, 1 built, 25 spent, 25 less red ink", game.Eval(() => Built()));

		game.Key(Keys.Space, ' ');	// Control
		int[] from = (int[])game.Eval(() => Screen(0, -7.5f, -7.5f)), to = (int[])game.Eval(() => Screen(0, 20, -20));
		game.Drag(MouseButtons.Left, from[0], from[1], to[0], to[1]);
		game.Eval(() => Run(10));
		// The stroke takes the red units near its start to its end; the new pirate and the others stay
		Assert.Equal("2 pirates at the end, 4 units in place", game.Eval(() => Moved()));
		// a stroke begun off the cube is no stroke, whatever face the last one ended on
		Assert.Equal(false, game.Eval(() => StrokeBegunAt(0, 0)));

		float x = (float)game.Eval(() => InGameMode.Instance.Camera.Position.X);
		game.Drag(MouseButtons.Right, 640, 512, 740, 512);	// orbits
		Assert.NotEqual(x, game.Eval(() => InGameMode.Instance.Camera.Position.X));
		Quit(game);
	}

	[Fact]
	public void MatchPlaysOutToTheWinner()
	{
		// The player's army takes the faces one by one: built with ink at its wells, sent over the edges,
		// fighting the face's units until none is left; then its pirates push the face's wells until
		// they are captured. The last face is the one opposite, reached over another.
		GameRun game = Skirmish(Easy);
		const string taken = "arrived, hit, 0 left; 4 captured after 10 s of pushing";
		Assert.Equal(taken, game.Eval(() => Take(1)));
		Assert.Equal(false, game.Eval(() => InGameMode.Instance.HasWinner));
		Assert.Equal(taken, game.Eval(() => Take(3)));
		Assert.Equal(taken, game.Eval(() => Take(4)));
		Assert.Equal(taken, game.Eval(() => Take(5)));
		Assert.Equal(taken, game.Eval(() => Take(2)));

		// Holding every well wins: the notice pauses the match, its Ok shows the statistics
		Assert.Equal("24 wells, winner me, paused", game.Eval(() => Won()));
		game.Click(640, 527);	// Ok
		game.WaitFor("EndGameMode");
		Assert.Equal("I won; 1 player stats: mine, all 25 killed, 24 wells at most", game.Eval(() => Stats()));
		game.Click(1180, 979);	// Done
		game.WaitFor("StartGameMode");
		Assert.Equal("", File.ReadAllText(Path.Combine(game.Folder, "Log/X3DErrorLog.txt")));
		game.Key(Keys.Escape, (char)27);
		Assert.True(game.WaitForEnd());
	}

	[Fact]
	public void MessagesSurviveTheirBuffersAndArriveInTheirFrame()
	{
		GameRun game = Skirmish(Easy);
		Assert.Equal("", game.Eval(() => SyncRoundTrip()));
		Assert.Equal("", game.Eval(() => CommandRoundTrip()));
		Assert.Equal("frame 0: A; frame 0 waits", game.Eval(() => CommandsByFrame()));
		Assert.Equal("sender 0, recipient 0", game.Eval(() => DelayedMessageReferences()));
		Quit(game);
	}

	#region In the game's domain

	static readonly MethodInfo advance = typeof(enGameMode).GetMethod("AdvanceTime", BindingFlags.NonPublic | BindingFlags.Instance);

	static Player Me { get { return Player.InteractivePlayer; } }

	static CubeFace Face(int id) { return InkWars.World.Instance.Faces[id]; }

	/// <summary>Steps the match's frames for the given game time, or until it pauses.</summary>
	public static bool Run(float seconds)
	{
		InGameMode mode = InGameMode.Instance;
		float end = mode.CurrentTime + seconds;
		while (mode.CurrentTime < end && !mode.Paused)
		{
			mode.Update(false);
			advance.Invoke(mode, null);
		}
		return true;
	}

	/// <summary>Sends a command as InGameMode.OnMouseUp does with a finished stroke: one a network frame.</summary>
	static void Send(Command command)
	{
		InGameMode mode = InGameMode.Instance;
		while (mode.CommandForCurrentFrame != null)
			Run(mode.TimeStep);
		command.Finalize();
		mode.CommandForCurrentFrame = command;
		Simulation.Instance.QueueCommandForSending(new CommandMessage(mode.NetworkFrameNumber + mode.CommandFrameDelay, command));
	}

	static Vector3 World3(int face, Vector3 p)
	{
		return Vector3.TransformCoordinate(p, Face(face).FaceToWorldTransform);
	}

	/// <summary>Where a point of a face is on the screen.</summary>
	public static int[] Screen(int face, float x, float z)
	{
		Vector3 p = Vector3.TransformCoordinate(World3(face, new Vector3(x, 0, z)), InGameMode.Instance.Camera.CombinedMatrix);
		float w = enGameForm.Device.CurrentRenderTarget.Width / 2f, h = enGameForm.Device.CurrentRenderTarget.Height / 2f;
		return new int[] { (int)Math.Round((p.X + 1) * w), (int)Math.Round((1 - p.Y) * h) };
	}

	static bool Adjacent(int a, int b)
	{
		return Math.Abs(Vector3.Dot(World3(a, new Vector3()), World3(b, new Vector3()))) < 1;
	}

	/// <summary>Face a's point in the middle of its edge with face b.</summary>
	static Vector3 Edge(int a, int b)
	{
		foreach (Vector3 e in new Vector3[] { new Vector3(50, 0, 0), new Vector3(-50, 0, 0), new Vector3(0, 0, 50), new Vector3(0, 0, -50) })
			if (Math.Abs(Vector3.TransformCoordinate(World3(a, e), Face(b).InvFaceToWorldTransform).Y) < 0.01f)
				return e;
		throw new ArgumentException("faces not adjacent");
	}

	/// <summary>Adds the points of a straight stroke on one face, 2 apart.</summary>
	static void Leg(MoveCommand move, int face, Vector3 from, Vector3 to)
	{
		int n = Math.Max(1, (int)Math.Ceiling((to - from).Length() / 2));
		for (int i = 0; i <= n; i++)
			move.AddPoint(Face(face), World3(face, from + Vector3.Scale(to - from, (float)i / n)));
	}

	/// <summary>The player's stroke in one colour from a point of face a to a point of face b, over the
	/// edges' middles; an opposite face over a face next to both.</summary>
	static MoveCommand Move(InkColor color, int a, Vector3 from, int b, Vector3 to)
	{
		MoveCommand move = new MoveCommand(CommandType.Move, Me.NetworkID, color);
		int via = 0;
		while (!Adjacent(a, via) || !Adjacent(via, b))
			via++;
		int[] faces = (a == b) ? new int[] { a } : (Adjacent(a, b) ? new int[] { a, b } : new int[] { a, via, b });
		for (int i = 0; i < faces.Length; i++)
			Leg(move, faces[i], (i == 0) ? from : Edge(faces[i], faces[i - 1]), (i == faces.Length - 1) ? to : Edge(faces[i], faces[i + 1]));
		return move;
	}

	/// <summary>A stroke that starts on an ink well is a push: strokes for units beside a well start beside it.</summary>
	static Vector3 OffWells(int face, Vector3 p)
	{
		foreach (InkWell well in Face(face).GetInkWells())
			if ((p - well.Position).Length() < 4)
				p = well.Position + Vector3.Scale(Vector3.Normalize(p - well.Position + new Vector3(0.01f, 0, 0)), 4);
		return p;
	}

	static int Enemies(int face)
	{
		int n = 0;
		for (int i = 0; i < Player.NumPlayers; i++)
			if (Player.Players[i] != Me)
				n += Face(face).GetAllUnitsForPlayer(Player.Players[i], UnitType.All).Count;
		return n;
	}

	public static bool StrokeBegunAt(int x, int y)
	{
		CommandCreator.Instance.BeginCommand(x, y, Me.CurrentInkColor, false);
		bool begun = CommandCreator.Instance.CreatingCommand;
		CommandCreator.Instance.EndCommand();
		return begun;
	}

	public static string Counts()
	{
		int units = 0, zombies = 0;
		for (int i = 0; i < Player.NumPlayers; i++)
			if (Player.Players[i].NetworkID == 0)
			{
				units += Player.Players[i].NumUnits;
				zombies += Player.Players[i].GetNumUnitsByType(UnitType.Zombie);
			}
		return units + " " + zombies + " " + Me.NumUnits;
	}

	public static string Built()
	{
		return string.Format("{0} units, {1} pirates, {2} built, {3} spent, {4:0} less red ink", Me.NumUnits, Me.GetNumUnitsByType(UnitType.Pirate),
			Me.PlayerStats.UnitsBuilt[(int)InkColor.Red], Me.PlayerStats.InkSpent[(int)InkColor.Red], Me.InkReserves[(int)InkColor.Blue] - Me.InkReserves[(int)InkColor.Red]);
	}

	public static string Moved()
	{
		int atEnd = 0, inPlace = 0;
		foreach (Unit unit in Face(0).GetAllUnitsForPlayer(Me, UnitType.All))
		{
			if ((unit.Position - new Vector3(20, 0, -20)).Length() < 5)
				atEnd++;
			else if (unit.Position.X == -10 || (unit.Position - new Vector3(-25, 0, 25)).Length() < 1)
				inPlace++;
		}
		return atEnd + " pirates at the end, " + inPlace + " units in place";
	}

	public static string Take(int face)
	{
		return Invade(face) + "; " + Capture(face);
	}

	/// <summary>Builds units beside the player's wells of the first face, then sends every unit of the
	/// player's to the middle of the face given and fights there until no enemy is left.</summary>
	static string Invade(int face)
	{
		Run(30);
		foreach (InkWell well in Face(0).GetInkWells().ToArray())
			for (int i = 0; i < 3; i++)
				Send(new BuildUnitCommand(Unit.InkColorToTypeMap[(int)well.Color], 0, Vector3.Scale(well.Position, 0.8f), Me.NetworkID, well.Color));
		int killed = Me.PlayerStats.TotalUnitsKilled;
		bool arrived = false, hit = false;
		for (int pass = 0; pass < 2; pass++)
		{
			foreach (CubeFace f in InkWars.World.Instance.Faces)
				foreach (Unit unit in f.GetAllUnitsForPlayer(Me, UnitType.All))
					if (f.ID != face || unit.Position.Length() > 15)
						Send(Move(unit.Color, f.ID, OffWells(f.ID, unit.Position), face, new Vector3()));
			for (int i = 0; i < 120 && (pass == 1 ? i < 10 : Enemies(face) > 0); i++)
			{
				Run(1);
				arrived |= Face(face).GetAllUnitsForPlayer(Me, UnitType.All).Count > 0;
				foreach (Unit enemy in Face(face).GetAllUnits())
					hit |= enemy.Owner != Me && enemy.HitPoints < enemy.MaxHitPoints;
			}
		}
		hit |= Me.PlayerStats.TotalUnitsKilled > killed;
		return (arrived ? "arrived" : "none arrived") + (hit ? ", hit, " : ", no hits, ") + Enemies(face) + " left";
	}

	/// <summary>The player's pirates gather in the face's middle and push each well in turn until it is theirs.</summary>
	static string Capture(int face)
	{
		int captured = 0;
		float min = float.MaxValue, max = 0;
		foreach (InkWell well in Face(face).GetInkWells().ToArray())
		{
			ArrayList pirates = Face(face).GetAllUnitsForPlayer(Me, UnitType.Pirate);
			foreach (Unit pirate in pirates)
				if (pirate.Position.Length() > 5)
					Send(Move(InkColor.Red, face, OffWells(face, pirate.Position), face, new Vector3()));
			Run(8);
			// Each pirate pushes at SpeedPerPirate: the stroke goes to the middle and back as often as the
			// capture time needs
			MoveCommand push = Move(InkColor.Red, face, well.Position, face, new Vector3());
			for (int leg = 1; leg <= 1 + pirates.Count / 4; leg++)
				Leg(push, face, Vector3.Scale(well.Position, 0.8f * (1 - leg % 2)), Vector3.Scale(well.Position, 0.8f * (leg % 2)));
			Send(push);
			float start = -1;
			for (int i = 0; i < 1000 && well.Owner != Me; i++)
			{
				if (well.CaptureState != null)
					start = well.CaptureState.StartTime;
				Run(1 / 30f);
			}
			if (well.Owner == Me)
			{
				captured++;
				min = Math.Min(min, InGameMode.Instance.CurrentTime - start);
				max = Math.Max(max, InGameMode.Instance.CurrentTime - start);
			}
		}
		return string.Format("{0} captured after {1:0}{2} s of pushing", captured, min, (Math.Round(min) == Math.Round(max)) ? "" : string.Format("-{0:0}", max));
	}

	public static string Won()
	{
		return Me.NumOwnedInkWells + " wells, winner " + (InGameMode.Instance.Winner == Me ? "me" : "not me") + (InGameMode.Instance.Paused ? ", paused" : "");
	}

	/// <summary>The statistics screen shows the match's stats as they came over the network (only human
	/// players have stats).</summary>
	public static string Stats()
	{
		GameStats stats = (GameStats)GameRun.Get(enGameForm.CurrentGameMode, "gameStats");
		PlayerStats[] players = (PlayerStats[])GameRun.Get(enGameForm.CurrentGameMode, "playerStats");
		return string.Format("{0} won; {1} player stats: {2}, {3} killed, {4} wells at most", (stats.Winner == Me.Name) ? "I" : stats.Winner, players.Length,
			(players[0].PlayerName == Me.Name) ? "mine" : players[0].PlayerName, (players[0].TotalUnitsKilled >= 25) ? "all 25" : players[0].TotalUnitsKilled.ToString(), players[0].MaxInkWellsOwned);
	}

	/// <summary>Writes a message as the network does and reads it back into a new one after its type.</summary>
	static T RoundTrip<T>(enMessage message, T into) where T : enMessage
	{
		uint size = message.CalculateSize();
		IntPtr buffer = Marshal.AllocHGlobal((int)size), at = buffer;
		try
		{
			if (message.WriteToBuffer(ref at) != size || (long)at - (long)buffer != size)
				throw new Exception("written size differs from CalculateSize");
			at = buffer;
			int type = 0;
			uint read = enHelpers.Deserialize(ref at, ref type) + into.ReadFromBuffer(ref at);
			if (type != message.Type || read != size || (long)at - (long)buffer != size)
				throw new Exception("read " + read + " of " + size);
			return into;
		}
		finally
		{
			Marshal.FreeHGlobal(buffer);
		}
	}

	public static string SyncRoundTrip()
	{
		Unit unit = (Unit)Face(1).GetAllUnits()[2];
		InkWell well = (InkWell)Face(1).GetInkWells()[0];
		unit.Position = new Vector3(1.5f, 0, -2.25f);
		unit.HitPoints = 41.5f;
		SyncMessage sent = new SyncMessage(1, 2, 1);
		sent.AddNewUnit(unit);
		sent.AddWorldObject(unit);
		sent.AddWorldObject(well);
		sent.AddDeadWorldObject(well);
		SyncMessage got = RoundTrip(sent, new SyncMessage((Player)null));
		SyncMessage.NewUnitData n = got.NewUnits[0];
		SyncMessage.ObjectData u = got.Objects[0], w = got.Objects[1];
		string s = "";
		if (got.NewUnits.Length != 1 || n.playerNetworkID != 0 || n.id != unit.ID || n.type != (byte)unit.Type || n.faceID != 1 || n.x != 1.5f || n.z != -2.25f)
			s += "new unit differs; ";
		if (got.Objects.Length != 2 || u.id != unit.ID || u.x != 1.5f || u.z != -2.25f || u.hitpoints != 42 || u.faceID != 1
			|| w.id != well.ID || w.x != well.Position.X || w.hitpoints != 1000)
			s += "objects differ; ";
		if (got.DeadObjects.Length != 1 || got.DeadObjects[0] != well.ID)
			s += "dead objects differ";
		return s;
	}

	public static string CommandRoundTrip()
	{
		InkWell well = (InkWell)Face(0).GetInkWells()[0];
		MoveCommand move = Move(InkColor.Green, 0, well.Position, 1, new Vector3(10, 0, 5));
		move.Finalize();
		MoveCommand gotMove = (MoveCommand)RoundTrip(new CommandMessage(17, move), new CommandMessage((Player)null)).Command;
		string s = "";
		if (gotMove.Type != CommandType.Move || gotMove.PlayerNetworkID != Me.NetworkID || gotMove.Color != InkColor.Green
			|| gotMove.Path.StartingInkWell != well || gotMove.Path.EndsOnInkWell || !gotMove.Path.TouchesFace(Face(1)))
			s += "move differs; ";
		UnitPath.Point end = gotMove.Path.GetClosestPoint(Face(1), new Vector3(10, 0, 5));
		if (end == null || (end.Vector3 - new Vector3(10, 0.02f, 5)).Length() > 0.001f || gotMove.Path.GetNextPoint(end) != null)
			s += "path differs; ";

		CommandMessage build = RoundTrip(new CommandMessage(18, new BuildUnitCommand(UnitType.Robot, 3, new Vector3(4, 0, -6), 5, InkColor.Green)), new CommandMessage((Player)null));
		BuildUnitCommand b = (BuildUnitCommand)build.Command;
		if (build.FrameToExecute != 18 || b.UnitType != UnitType.Robot || b.FaceID != 3 || b.Location != new Vector3(4, 0, -6) || b.PlayerNetworkID != 5 || b.Color != InkColor.Green)
			s += "build differs; ";

		CommandMessage none = RoundTrip(new CommandMessage(19, new Command(7)), new CommandMessage((Player)null));
		if (none.FrameToExecute != 19 || none.Command.Type != CommandType.Null || none.Command.PlayerNetworkID != 7)
			s += "null command differs";
		return s;
	}

	/// <summary>Commands that come in for this network frame and the next, the later one first, run each in
	/// its own frame; with only the next frame's come in, this frame waits for the player's.</summary>
	public static string CommandsByFrame()
	{
		Run(1);
		uint frame = InGameMode.Instance.NetworkFrameNumber;
		CommandQueue queue = new CommandQueue();
		queue.QueueCommandForFrame(new Command(Me.NetworkID), frame + 1);
		queue.QueueCommandForFrame(new RallyCommand(CommandType.Rally, Me.NetworkID, InkColor.Red, Face(0), new Vector3()), frame);
		ArrayList commands;
		string s = queue.GetCommandsForThisFrame(out commands) ? "frame 0:" : "frame 0 waits";
		foreach (Command command in commands ?? new ArrayList())
			s += (command is RallyCommand) ? " A" : " B";
		queue = new CommandQueue();
		queue.QueueCommandForFrame(new Command(Me.NetworkID), frame + 1);
		return s + (queue.GetCommandsForThisFrame(out commands) ? "; frame 0 runs " + commands.Count : "; frame 0 waits");
	}

	/// <summary>What a delayed message leaves on its sender's and recipient's counts once delivered.</summary>
	public static string DelayedMessageReferences()
	{
		ArrayList units = Face(0).GetAllUnitsForPlayer(Me, UnitType.All);
		Unit sender = (Unit)units[0], recipient = (Unit)units[1];
		int senderCount = sender.ReferenceCount, recipientCount = recipient.ReferenceCount;
		enScheduler.Instance.SendDelayedAIMessage(new enAIMessage(sender, 1000, null), recipient, InGameMode.Instance.CurrentTime);
		Run(1);
		return "sender " + (sender.ReferenceCount - senderCount) + ", recipient " + (recipient.ReferenceCount - recipientCount);
	}

	#endregion
}
