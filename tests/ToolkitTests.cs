using System;
using System.Windows.Forms;
using InkWars;
using InkWars.User_Interfaces;
using Xunit;

// The rules the menus rest on, through the game's HUDs in a started program (1280x1024 defaults).
[Collection("Game")]
public class ToolkitTests : IClassFixture<ToolkitTests.Program>
{
	/// <summary>One run of the program for these tests, left at its start menu by each.</summary>
	public class Program : IDisposable
	{
		public GameRun Game = GameRun.Launch();

		public void Dispose()
		{
			Game.Key(Keys.Escape, (char)27);
			Game.WaitForEnd();
		}
	}

	GameRun game;

	public ToolkitTests(Program program) { game = program.Game; }

	static MouseEventArgs Left(int x, int y) { return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0); }

	/// <summary>In the program: what the match's HUD, made for a player of its own, answers.</summary>
	static object WithMatchHud(Func<InGameHUD, object> use)
	{
		UnitDefinition.Load();
		Player.InteractivePlayer = new Player(0, true);
		try { return use(new InGameHUD()); }
		finally { Player.RemovePlayer(Player.InteractivePlayer); Player.InteractivePlayer = null; }
	}

	static object ClicksTaken()
	{
		return WithMatchHud(hud => new bool[] {
			hud.OnMouseDown(Left(640, 512)), hud.OnMouseUp(Left(640, 512)),
			// the red ink button; the release outside still goes to it
			hud.OnMouseDown(Left(50, 362)), hud.OnMouseUp(Left(640, 512)) });
	}

	static object ErrorAnswers()
	{
		return WithMatchHud(hud => {
			int answered = 0;
			hud.ErrorOkButtonClicked += delegate { answered++; };
			hud.ShowError("test", false);
			hud.OnMouseDown(Left(751, 527));	// the hidden Cancel
			hud.OnMouseUp(Left(751, 527));
			int before = answered;
			hud.OnMouseDown(Left(640, 527));	// Ok
			hud.OnMouseUp(Left(640, 527));
			return new int[] { before, answered };
		});
	}

	static object MenuMode() { return StartGameMode.Instance.Mode; }

	[Fact]
	public void MatchHudTakesNoClickOutsideItsControls()
	{
		Assert.Equal(new bool[] { false, false, true, true }, (bool[])game.Eval(ClicksTaken));
	}

	[Fact]
	public void HiddenControlTakesNoClick()
	{
		Assert.Equal(new int[] { 0, 1 }, (int[])game.Eval(ErrorAnswers));
	}

	[Fact]
	public void MouseUpOnAControlNotPressedDoesNothing()
	{
		game.Click(960, 731);	// Options; its release reaches the options screen too
		Assert.Equal(1, game.Eval(MenuMode));
		game.Drag(MouseButtons.Left, 10, 10, 1016, 629);	// released on Cancel
		Assert.Equal(1, game.Eval(MenuMode));
		game.Click(1016, 629);
		Assert.Equal(0, game.Eval(MenuMode));
	}
}
