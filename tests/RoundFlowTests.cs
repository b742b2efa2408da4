using System.Collections.Generic;
using System.IO;
using MTools;
using UnityEngine;
using Xunit;

// J11, J12 and J13 (with J22's in-game half): the tutorial pop-up, pause and its ways out, and the results
// board, from the game-mode panel's Play as the example's typed commands make them.
public class RoundFlowTests
{
	// The panel is the one its system's panel manager has up.
	static bool Up(Component panel)
	{
		return panel.transform.parent.GetComponent<UIPanelManager>().CurrentPanel == panel.GetComponent<UIPanelBase>();
	}

	static bool Paused()
	{
		return BriskGame.Instance.isPaused && Time.timeScale == 0f;
	}

	static string TutorialFile(GameRun run)
	{
		return Path.Combine(run.Persistent, "Data/Tutorial/tutorial.bytes");
	}

	// The tutorial file's ints, read with the game's reader.
	static List<int> SavedTutorial(GameRun run)
	{
		MBinaryReader file = new MBinaryReader(TutorialFile(run));
		List<int> ints = new List<int>();
		for (long i = file.FileLengthLong() / 4; i > 0; i--)
		{
			ints.Add(file.ReadInt());
		}
		file.Close();
		return ints;
	}

	// Kills of a light-side round's enemy as TargetModel reports them, apart so they make no combo, then the
	// points and the end of the health.
	static void EndSurvivalRound(int kills, int points)
	{
		Target enemy = (Target)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eTarget, "battle_droid");
		for (int i = 0; i < kills; i++)
		{
			CutEventData data = new CutEventData();
			data.target = enemy;
			data.isKill = true;
			StateMachine.MainInstance().PostEvent(StateMachine.MainInstance().CreateEvent("cut", data));
			EngineHost.RunFrames(15);
		}
		BriskGame.Instance.AddScore(points, true, true);
		while (BriskGame.Instance.currentHealth > 0)
		{
			GameSystem.Instance.hudPanel.RemoveHealth();
		}
		EngineHost.RunFrames(2);
		Assert.True(Up(GameSystem.Instance.bonusBoardPanel));
	}

	[Fact]
	public void J11_TheFirstRoundOfAModeShowsItsTutorialPausedAndSavesIt()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Play(true, false);
			GenericPanel popUp = GenericSystem.Instance.genericPanel;
			Assert.True(Up(popUp));
			Assert.Equal("TUTORIAL", popUp.panelTitle.Text);
			Assert.StartsWith("Stay alive as long as you can", popUp.text1.Text);
			Assert.Equal("Ok", popUp.button1.Text);
			Assert.True(Paused());
			Assert.Equal(new List<int> { 0, 1, (int)TutorialManager.TutorialTriggerIDs.eStartSurvivalMode }, SavedTutorial(run));

			run.Press("Button1");
			Assert.False(Up(popUp));
			Assert.False(BriskGame.Instance.isPaused);
			Assert.Equal(1f, Time.timeScale);
		}
	}

	// With the survival tutorial on file, a survival round starts at once; a time-trial round shows its own (the
	// back key closes it) and the file then marks the tutorial finished.
	[Fact]
	public void TheSavedTutorialShowsOncePerMode()
	{
		foreach (bool timeTrial in new bool[] { false, true })
		{
			using (GameRun run = new GameRun())
			{
				Directory.CreateDirectory(Path.GetDirectoryName(TutorialFile(run)));
				MBinaryWriter file = new MBinaryWriter(TutorialFile(run));
				file.Write(0);
				file.Write(1);
				file.Write((int)TutorialManager.TutorialTriggerIDs.eStartSurvivalMode);
				file.Close();
				run.ToMainMenu();
				run.Play(true, timeTrial);
				Assert.Equal(timeTrial, Up(GenericSystem.Instance.genericPanel));
				Assert.Equal(timeTrial, BriskGame.Instance.isPaused);
				Assert.Equal(timeTrial ? new List<int> { 1 } : new List<int> { 0, 1, 0 }, SavedTutorial(run));
				if (timeTrial)
				{
					EngineHost.KeyDown(KeyCode.Escape);
					EngineHost.RunFrames(10);
					Assert.False(Up(GenericSystem.Instance.genericPanel) || BriskGame.Instance.isPaused);
				}
			}
		}
	}

	// The pause panel from the HUD's button, Escape (again to resume) and the app going to the background; the
	// clock stands still under it; Play resumes and Quit goes to the main menu.
	[Fact]
	public void J12_PauseFromTheHudEscapeAndSuspendResumeAndQuitToTheMenu()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Play(true, true);
			run.Press("Button1");
			PausePanel pausePanel = PauseSystem.Instance.pausePanel;

			run.Press("PauseButton");
			Assert.True(Up(pausePanel) && Paused());
			float time = BriskGame.Instance.currentTime;
			EngineHost.RunFrames(30);
			Assert.Equal(time, BriskGame.Instance.currentTime);
			run.Press("PlayButton");
			Assert.False(Up(pausePanel) || BriskGame.Instance.isPaused);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(BriskGame.Instance.currentTime < time);

			EngineHost.KeyDown(KeyCode.Escape);
			EngineHost.RunFrames(10);
			Assert.True(Up(pausePanel) && Paused());
			EngineHost.KeyDown(KeyCode.Escape);
			EngineHost.RunFrames(10);
			Assert.False(Up(pausePanel) || BriskGame.Instance.isPaused);

			EngineHost.Pause(true);
			EngineHost.Pause(false);
			EngineHost.RunFrames(10);
			Assert.True(Up(pausePanel) && Paused());

			run.Press("QuitButton", 300);
			Assert.True(Up(MenuSystem.Instance.mainPanel));
			Assert.Equal(1f, Time.timeScale);
		}
	}

	// Restart asks first: NO goes back to the pause panel with the round as it was, YES starts it over (61 s,
	// 0 points, running, no tutorial the second time).
	[Fact]
	public void RestartAsksFirst()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Play(true, true);
			run.Press("Button1", 60);
			BriskGame.Instance.AddScore(300, true, true);
			run.Press("PauseButton");
			float time = BriskGame.Instance.currentTime;
			PausePanel pausePanel = PauseSystem.Instance.pausePanel;
			GenericPanel confirm = GenericSystem.Instance.genericPanel;

			run.Press("RestartButton");
			Assert.True(Up(confirm));
			Assert.False(Up(pausePanel));
			Assert.Equal("Are you sure you want to restart the game?", confirm.text1.Text);
			Assert.Equal("YES", confirm.button0.Text);
			Assert.Equal("NO", confirm.button1.Text);
			run.Press("Button1");
			Assert.True(Up(pausePanel) && Paused());
			Assert.Equal(300, BriskGame.Instance.CurrentScore);

			run.Press("RestartButton");
			run.Press("Button0");
			Assert.False(Up(confirm) || Up(pausePanel) || BriskGame.Instance.isPaused);
			Assert.Equal(0, BriskGame.Instance.CurrentScore);
			Assert.True(BriskGame.Instance.currentTime > time);
		}
	}

	// The pause panel's toggles show the menu's settings and set them: sound effects turned off in the menu show
	// off there, and music turned off there shows off in the menu after Quit.
	[Fact]
	public void ThePausePanelsSoundTogglesGoWithTheMenus()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Press("SfxToggleButton");
			run.Play(true, true);
			run.Press("Button1");
			run.Press("PauseButton");
			PausePanel pausePanel = PauseSystem.Instance.pausePanel;
			Assert.Equal(1, pausePanel.sfxToggleButton.StateNum);
			Assert.Equal(0, pausePanel.musicToggleButton.StateNum);

			run.Press("MusicToggleButton");
			Assert.False(AudioManager.IsMusicEnabled);
			Assert.False(User.MainUser().MusicEnabled());
			run.Press("QuitButton", 300);
			MainPanel main = MenuSystem.Instance.mainPanel;
			Assert.True(Up(main));
			Assert.Equal(1, main.sfxToggleButton.StateNum);
			Assert.Equal(1, main.musicToggleButton.StateNum);
		}
	}

	// The board after a first survival round: the score counts up at 750 a second, it is a new best, the best and
	// the kills are saved, and Main Menu goes back to the menu.
	[Fact]
	public void J13_TheResultsBoardCountsUpMarksANewBestSavesItAndGoesToTheMenu()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Play(true, false);
			run.Press("Button1", 30);
			EndSurvivalRound(2, 1500);
			BonusBoardPanel board = GameSystem.Instance.bonusBoardPanel;
			int total = BriskGame.Instance.CurrentScore;
			Assert.Equal("New Best", board.newBestText.Text);
			Assert.Equal("KILL COUNT: 2", board.killsText.Text);

			EngineHost.RunFrames(15);
			Assert.InRange(int.Parse(board.finalScoreText.Text), 1, total - 1);
			EngineHost.RunFrames(total * 30 / 750);
			Assert.Equal(total.ToString(), board.finalScoreText.Text);
			Assert.Equal(total, PlayerPrefs.GetInt("Lightside_BSV"));
			Assert.Equal(2, PlayerPrefs.GetInt("battle_droidTargetKills"));
			Assert.Equal(2, PlayerPrefs.GetInt("DarkKills"));

			run.Press("MainMenuButton", 300);
			Assert.True(Up(MenuSystem.Instance.mainPanel));
		}
	}

	// Play Again starts the round over; a lower score then is no new best and leaves the best saved, while the
	// kill totals add up. On the board the app going to the background pauses nothing, and Escape leaves for the
	// menu.
	[Fact]
	public void ALowerScoreIsNoNewBestAndKillTotalsAddUp()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Play(true, false);
			run.Press("Button1", 30);
			EndSurvivalRound(2, 1500);
			int best = BriskGame.Instance.CurrentScore;

			run.Press("PlayAgainButton", 30);
			Assert.True(Up(GameSystem.Instance.hudPanel));
			Assert.True(BriskGame.Instance.GameStarted && !BriskGame.Instance.isPaused);
			Assert.Equal(0, BriskGame.Instance.CurrentScore);
			Assert.Equal(3, BriskGame.Instance.currentHealth);
			EndSurvivalRound(1, 100);
			Assert.Equal(string.Empty, GameSystem.Instance.bonusBoardPanel.newBestText.Text);
			Assert.Equal(best, PlayerPrefs.GetInt("Lightside_BSV"));
			Assert.Equal(3, PlayerPrefs.GetInt("battle_droidTargetKills"));
			Assert.Equal(3, PlayerPrefs.GetInt("DarkKills"));

			EngineHost.Pause(true);
			EngineHost.Pause(false);
			EngineHost.RunFrames(10);
			Assert.False(BriskGame.Instance.isPaused);
			EngineHost.KeyDown(KeyCode.Escape);
			EngineHost.RunFrames(300);
			Assert.True(Up(MenuSystem.Instance.mainPanel));
		}
	}
}
