using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// J4, J5, J21 and J22 through the example's menu, pressed as the typed commands press it.
public class MenuTests
{
	static string MenuPanel
	{
		get { return MenuSystem.Instance.GetComponent<UIPanelManager>().CurrentPanel.name; }
	}

	static void Escape()
	{
		EngineHost.KeyDown(KeyCode.Escape);
		EngineHost.RunFrames(10);
	}

	static string Names(List<GameObject> objects)
	{
		string names = string.Empty;
		foreach (GameObject o in objects)
		{
			names += (names == string.Empty ? "" : " ") + o.name;
		}
		return names;
	}

	[Fact]
	public void MainMenuButtonsBringInTheirPanelsAndPopUps()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			string[] buttonsAndPanels = { "GameModeButton", "GameModePanel(Clone)", "SocialButton", "SocialPanel(Clone)", "GearButton", "EnterCodePanel(Clone)" };
			for (int i = 0; i < buttonsAndPanels.Length; i += 2)
			{
				run.Press(buttonsAndPanels[i]);
				Assert.Equal(buttonsAndPanels[i + 1], MenuPanel);
				Escape();
				Assert.Equal("MainPanel(Clone)", MenuPanel);
			}
			run.Press("NewsButton");
			Assert.Equal("NEWS", GenericSystem.Instance.genericPanel.panelTitle.Text);
			Escape();
			run.Press("HelpButton");
			Assert.Equal("ABOUT LORMEBEX", GenericSystem.Instance.genericPanel.panelTitle.Text);
			Assert.True(GenericSystem.Instance.CanBackOutOfPanel());
		}
	}

	// Every main-panel handler returns early while the About panel sits in view; the toggles go on
	// showing the setting. The back key takes About away first.
	[Fact]
	public void MainMenuIgnoresItsButtonsWhileAboutIsInView()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Press("HelpButton");
			run.Press("Button0");
			Assert.Equal(AboutPanel.BringInPosition, MenuSystem.Instance.aboutPanel.transform.position);
			foreach (string name in new string[] { "GameModeButton", "SocialButton", "GearButton", "NewsButton", "NewsButtonNew", "HelpButton", "SfxToggleButton", "MusicToggleButton" })
			{
				run.Press(name);
				Assert.Equal("MainPanel(Clone)", MenuPanel);
				Assert.False(GenericSystem.Instance.CanBackOutOfPanel());
			}
			Assert.True(AudioManager.IsSFXEnabled && AudioManager.IsMusicEnabled);
			Assert.Equal(0, MenuSystem.Instance.mainPanel.sfxToggleButton.StateNum);
			Assert.Equal(0, MenuSystem.Instance.mainPanel.musicToggleButton.StateNum);

			Escape();
			Assert.False(AboutPanel.IsOpen);
			Assert.False(EngineHost.hasQuit);
			run.Press("GameModeButton");
			Assert.Equal("GameModePanel(Clone)", MenuPanel);
		}
	}

	// Side and mode are kept through User across a restart; the saber button steps through the table's
	// hilts of the side: the locked one holds Play back, the unlocked one becomes the saber's hilt.
	[Fact]
	public void GameModePanelSavesSideAndModeCyclesHiltsAndPlays()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			// The main panel's button picks the side at random.
			run.Press("GameModeButton");
			bool side = BriskGame.Instance.Allegiance;
			Assert.False(BriskGame.Instance.TimeTrial);
			run.Press("AllegianceButton");
			run.Press("GameModeButton");
			Assert.Equal(!side, BriskGame.Instance.Allegiance);
			Assert.True(BriskGame.Instance.TimeTrial);
			Assert.Equal(BriskGame.Instance.Allegiance ? SaberColor.menuBlue : SaberColor.menuRed, GameObject.FindWithTag("MenuPiece").GetComponent<PackedSprite>().color);

			run.Restart();
			Assert.Equal(!side, BriskGame.Instance.Allegiance);
			Assert.True(BriskGame.Instance.TimeTrial);

			run.Press("GameModeButton");
			GameModePanel panel = MenuSystem.Instance.gameModePanel;
			Assert.Equal("Brisk_Hilt Green_Hilt", Names(panel.lightSideHilts));
			Assert.Equal("Dark_Hilt Purple_Hilt", Names(panel.darkSideHilts));
			string[] hilts = BriskGame.Instance.Allegiance ? new string[] { "Brisk_Hilt", "GREEN HILT" } : new string[] { "Dark_Hilt", "PURPLE HILT" };
			Assert.Equal(hilts[0], LightSaber.Instance.CurrentHilt);

			run.Press("SaberButton");
			Assert.Equal(hilts[1], panel.hiltText.Text);
			Assert.StartsWith("Easy does it", panel.lockedText.Text);
			run.Press("PlayButton", 90);
			Assert.IsType<SMMenuState>(GameRun.State);
			Assert.Equal(hilts[0], LightSaber.Instance.CurrentHilt);

			run.Press("SaberButton");
			Assert.Equal(string.Empty, panel.lockedText.Text);
			run.Press("PlayButton", 90);
			Assert.IsType<SMGameState>(GameRun.State);
		}
	}

	// Without promotions a locked hilt says when it comes out instead of the hint.
	[Fact]
	public void LockedHiltShowsItsDateWithoutPromotions()
	{
		using (GameRun run = new GameRun())
		{
			string settings = Path.Combine(run.Persistent, "System/system.bytes");
			File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"promotional\": 1", "\"promotional\": 0"));
			run.ToMainMenu();
			run.Press("GameModeButton");
			run.Press("SaberButton");
			Assert.Equal("This item will be available on " + (BriskGame.Instance.Allegiance ? "2099-01-01" : "2099-06-01"),
				MenuSystem.Instance.gameModePanel.lockedText.Text);
		}
	}

	// State 1 shows a sound off. The pause panel's pair, made with the round, shows what the menu's
	// pair set; the settings come back after a restart.
	[Fact]
	public void SoundTogglesDriveAudioAreSavedAndBothSetsAgree()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Press("SfxToggleButton");
			run.Press("MusicToggleButton");
			Assert.False(AudioManager.IsSFXEnabled);
			Assert.False(AudioManager.IsMusicEnabled);
			Assert.True(AudioManager.Instance.musicSource.mute);

			run.Press("GameModeButton");
			run.Press("PlayButton", 90);
			Assert.Equal(1, InterfaceManager.Instance.pauseSFXButton.StateNum);
			Assert.Equal(1, InterfaceManager.Instance.pauseMusicButton.StateNum);

			run.Restart();
			Assert.False(AudioManager.IsSFXEnabled);
			Assert.False(AudioManager.IsMusicEnabled);
			Assert.Equal(1, MenuSystem.Instance.mainPanel.sfxToggleButton.StateNum);
			Assert.Equal(1, MenuSystem.Instance.mainPanel.musicToggleButton.StateNum);
		}
	}

	[Fact]
	public void BackKeyQuitsFromTheBareMenu()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			Escape();
			Assert.True(EngineHost.hasQuit);
			// OnApplicationQuit ends the analytics session.
			Assert.Contains("CallStatic com.unity.flurry.FlurryAndroid.EndFlurry()", EngineHost.log);
		}
	}

	// The back key closes the most specific thing open: a pop-up before the code panel under it.
	[Fact]
	public void BackKeyClosesThePopUpBeforeThePanelUnderIt()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Press("GearButton");
			run.Press("ItemButton");
			Assert.True(GenericSystem.Instance.CanBackOutOfPanel());
			Escape();
			Assert.False(GenericSystem.Instance.CanBackOutOfPanel());
			Assert.Equal("EnterCodePanel(Clone)", MenuPanel);
			Escape();
			Assert.Equal("MainPanel(Clone)", MenuPanel);
			Assert.False(EngineHost.hasQuit);
		}
	}
}
