using UnityEngine;
using Xunit;

// J25: pop-ups queued with StateMachine.AddGenericPanel show in the common GenericPanel one at a time.
// J26: the build switches UIPreferences.IsMenuEnabled and IsMenuForClient, set after the run's reset.
public class PanelQueueTests
{
	// The title of the generic panel while it is up, or null.
	static string PopUp()
	{
		GenericSystem generic = GenericSystem.Instance;
		if (generic.GetComponent<UIPanelManager>().CurrentPanel == null)
		{
			return null;
		}
		return generic.genericPanel.panelTitle.Text;
	}

	static void Queue(string title, bool menuOnly)
	{
		StateMachine.MainInstance().AddGenericPanel(title, string.Empty, "Ok", "text", menuOnly);
	}

	// In queue order, each after the panel before it is closed and a 0.5 s gap (15 frames); none
	// over a generic panel that is already up (the About choice).
	[Fact]
	public void QueuedPopUpsShowInTheMenuOneAtATime()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Press("HelpButton");
			Queue("First", true);
			Queue("Second", true);
			EngineHost.RunFrames(30);
			Assert.Equal("ABOUT LORMEBEX", PopUp());

			EngineHost.KeyDown(KeyCode.Escape);
			EngineHost.RunFrames(1);
			Assert.Equal("FIRST", PopUp());
			EngineHost.RunFrames(30);
			Assert.Equal("FIRST", PopUp());

			run.Press("Button1");
			Assert.Null(PopUp());
			EngineHost.RunFrames(10);
			Assert.Equal("SECOND", PopUp());
		}
	}

	// A menu-only pop-up waits through a round and shows back in the menu; one that isn't shows in the
	// round even though it was queued after.
	[Fact]
	public void MenuOnlyPopUpWaitsForTheMenu()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Press("GameModeButton");
			run.Press("PlayButton", 200);
			Assert.IsType<SMGameState>(GameRun.State);
			Assert.Equal("TUTORIAL", PopUp());
			Queue("Menu", true);
			Queue("Round", false);

			run.Press("Button1");
			Assert.Equal("ROUND", PopUp());
			run.Press("Button1", 60);
			Assert.Null(PopUp());

			run.Press("PauseButton");
			run.Press("QuitButton", 300);
			Assert.IsType<SMMenuState>(GameRun.State);
			Assert.Equal("MENU", PopUp());
		}
	}

	// Menu-less: INIT switches straight to GAME and the round starts with no menu built.
	[Fact]
	public void MenuLessStartGoesStraightIntoARound()
	{
		using (GameRun run = new GameRun())
		{
			UIPreferences.IsMenuEnabled = false;
			EngineHost.RunFrames(600);

			Assert.IsType<SMGameState>(GameRun.State);
			Assert.True(BriskGame.Instance.GameStarted);
			Assert.Null(MenuSystem.Instance);
			Assert.NotNull(GameSystem.Instance.hudPanel);
		}
	}

	// Client mode: the menu's loading sets survival and a started game, then resets the HUD, which
	// isn't there on the way in from INIT (GameSystem.Instance is null), so the start stays under the
	// loading screen. Menu-less as well, it starts a round the pause panel's Quit can't leave.
	[Fact]
	public void ClientModeKeepsThePlayerOutOfTheMenu()
	{
		using (GameRun run = new GameRun())
		{
			UIPreferences.IsMenuForClient = true;
			EngineHost.RunFrames(600);

			Assert.IsType<SMMenuState>(GameRun.State);
			Assert.True(LoadingScreen.IsLoadingScreenUp());
			Assert.False(BriskGame.Instance.TimeTrial);
			Assert.True(BriskGame.Instance.GameStarted);
			Assert.Null(MenuSystem.Instance.GetComponent<UIPanelManager>().CurrentPanel);
		}
		using (GameRun run = new GameRun())
		{
			UIPreferences.IsMenuForClient = true;
			UIPreferences.IsMenuEnabled = false;
			EngineHost.RunFrames(600);
			run.Press("Button1");
			run.Press("PauseButton");
			run.Press("QuitButton", 300);

			Assert.IsType<SMGameState>(GameRun.State);
			Assert.True(BriskGame.Instance.GameStarted);
		}
	}

	// A pop-up whose one caption is the first: button0 takes the middle, as button1 does for the second
	// alone, and closes it.
	[Fact]
	public void APopUpWithOnlyTheFirstCaptionShowsThatButton()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			StateMachine.MainInstance().AddGenericPanel("Only", "Ok", string.Empty, "text", true);
			EngineHost.RunFrames(30);
			GenericPanel panel = GenericSystem.Instance.genericPanel;
			Assert.Equal("ONLY", PopUp());
			Assert.Equal("Ok", panel.button0.Text);
			Assert.Equal(0.0f, panel.button0.transform.localPosition.x);

			run.Press("Button0");
			Assert.Null(PopUp());
		}
	}
}
