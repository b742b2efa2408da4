using System;
using System.IO;
using UnityEngine;
using Xunit;

// J15 and J16: the code entry and the gear store of the EnterCodePanel, reached by the main menu's Gear button.
public class StoreTests
{
	static EnterCodePanel OpenGearPanel(GameRun run)
	{
		run.ToMainMenu();
		run.Press("GearButton");
		return MenuSystem.Instance.enterCodePanel;
	}

	static StoreItemContainer Item(EnterCodePanel panel, int index)
	{
		return panel.storeItemList.GetItem(index).gameObject.GetComponent<StoreItemContainer>();
	}

	static string UnlockStates()
	{
		string states = string.Empty;
		foreach (TargetUnlockManager.TargetUnlockData row in TargetUnlockManager.Instance.GetTargetUnlockArray())
		{
			states += row.prefabName + " " + row.unlocked + " " + row.unlockCurrentState + "; ";
		}
		return states;
	}

	[Fact]
	public void MalformedCodeRefusedAtOnceWellFormedOneRefusedByTheServer()
	{
		using (GameRun run = new GameRun())
		{
			EnterCodePanel panel = OpenGearPanel(run);
			string before = UnlockStates();

			Assert.True(UIHostInput.Type("codeField", "Zx81Qw7"));
			run.Press("SubmitButton", 1);
			Assert.Equal("Please try again!", panel.promptText.Text);

			Assert.True(UIHostInput.Type("codeField", "Zx81Qw77Pa"));
			run.Press("SubmitButton", 1);
			Assert.Equal("Checking Code...", panel.promptText.Text);
			EngineHost.RunFrames(10);
			Assert.Equal("Please try again!", panel.promptText.Text);
			Assert.Equal(before, UnlockStates());
		}
	}

	// ValidateCode's own check: anything but exactly 10 letters or digits goes nowhere and gets no answer.
	[Fact]
	public void CodesNotTenLettersOrDigitsAreRefusedWithoutARequest()
	{
		string persistent = Path.Combine(Path.GetTempPath(), "brisk-test-" + Guid.NewGuid().ToString("N"));
		EngineHost.Reset();
		TestSetup.ResetGame();
		EngineHost.SetPaths(Program.FindRepoRoot(), persistent);
		bool answered = false;
		foreach (string code in new string[] { "", "Zx81Qw77P", "Zx81Qw77Pa1", "Zx81-w77Pa", "Zx81 w77Pa" })
		{
			Assert.False(OnlineContentManager.Instance().ValidateCode(code, "user", delegate { answered = true; }), code);
		}
		Assert.False(answered);
		Assert.False(OnlineContentManager.Instance().DownloadManager().mDownloadsArePending);
		if (Directory.Exists(persistent))
		{
			Directory.Delete(persistent, true);
		}
	}

	[Fact]
	public void GearStoreListsTheUnlockTableAtTheNextUnlockWithTheServersCount()
	{
		using (GameRun run = new GameRun())
		{
			EnterCodePanel panel = OpenGearPanel(run);

			TargetUnlockManager.TargetUnlockData[] rows = TargetUnlockManager.Instance.GetTargetUnlockArray();
			Assert.Equal(rows.Length, panel.storeItemList.Count);
			for (int i = 0; i < rows.Length; i++)
			{
				StoreItemContainer item = Item(panel, i);
				Assert.Equal(rows[i].prefabName, item.PropName);
				Assert.True(item.UsingRealRender, rows[i].prefabName);
				Assert.Equal(rows[i].prefabName + "(Clone)", item.gameObject.GetComponentInChildren<PackedSprite>().name);
			}
			// Selected: the next item to unlock. The bottle shows the server's count (0), not that item's own progress.
			int next = TargetUnlockManager.Instance.CurrentUnlockedIndex;
			Assert.Equal("Green_Hilt", rows[next].prefabName);
			Assert.Equal(next, panel.CurrentItemSelected);
			Assert.Equal("Green Hilt", panel.modText.Text);
			Assert.True(rows[next].unlockProgress > 0.1f);
			Assert.Equal("0%", panel.percentText.Text);
			Assert.Equal("0%", MenuSystem.Instance.mainPanel.percentText.Text);

			// The list shows the selected item and its neighbours; the first is the unlocked hilt before it.
			run.Press("ItemButton");
			Assert.Equal("ITEM PERMANENTLY UNCAPPED!", GenericSystem.Instance.genericPanel.panelTitle.Text);
			Assert.Equal("Thanks to all the players entering Zestly Codes, this character is now permanently uncapped.", GenericSystem.Instance.genericPanel.text1.Text);
		}
	}

	// A drag brings the item to the list's scroll point, between its two shown neighbours; then a tap on it.
	static void Tap(int index)
	{
		Assert.True(UIHostInput.Scroll("storeItemList", index));
		EngineHost.RunFrames(1);
		Assert.True(UIHostInput.Press("ItemButton", 1));
		EngineHost.RunFrames(2);
	}

	[Fact]
	public void StoreStatusPopUpsPerStatus()
	{
		using (GameRun run = new GameRun())
		{
			EnterCodePanel panel = OpenGearPanel(run);
			GenericPanel popUp = GenericSystem.Instance.genericPanel;

			Tap(7);
			Assert.Equal("locked Green Hilt", Item(panel, 7).CurrentStatus + " " + Item(panel, 7).CharName);
			Assert.Equal("ITEM UNAVAILABLE", popUp.panelTitle.Text);
			Assert.StartsWith("Easy does it, Jedi$. More cap codes must be entered before this lightsaber will be released", popUp.text1.Text);
			Assert.Equal("codes-promo.example", popUp.appLinkPrefab.GetComponent<UIButton>().Text);

			// The shipped table has no easter egg.
			Item(panel, 1).UpdateStatus(ItemStatus.easter_egg);
			Tap(1);
			Assert.Equal("ITEM UNAVAILABLE!", popUp.panelTitle.Text);
			Assert.Equal("Go to                                and watch 'Yoda. Maul. The ultimate brawl' for hints to release this character.", popUp.text1.Text);
		}
	}

	// A props table row that no store icon matches (one a newer table brings) is dropped from the list: each
	// item shown keeps its own row's name and progress, and the list opens at the next unlock.
	[Fact]
	public void ItemsWithoutAnIconAreDroppedAndTheRestKeepTheirOwnRows()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			string props = Path.Combine(run.Persistent, "Properties/Brisk-Saber-Unlock-Properties.tsv");
			File.WriteAllText(props, File.ReadAllText(props).Replace("Dark_Drone\t", "Tree_Stump\tTree Stump\t0\t0\t1\t2012-01-01\t1\tcharacter\t\t\t0\t\t\t\t\nDark_Drone\t"));
			run.Restart();
			EnterCodePanel panel = OpenGearPanel(run);

			TargetUnlockManager.TargetUnlockData[] rows = TargetUnlockManager.Instance.GetTargetUnlockArray();
			Assert.Equal("Tree_Stump", rows[1].prefabName);
			Assert.Equal(rows.Length - 1, panel.storeItemList.Count);
			for (int i = 0; i < panel.storeItemList.Count; i++)
			{
				TargetUnlockManager.TargetUnlockData row = rows[i < 1 ? i : i + 1];
				Assert.Equal(row.prefabName + " " + row.targetName, Item(panel, i).PropName + " " + Item(panel, i).CharName);
			}
			Assert.Equal("Green_Hilt", Item(panel, panel.CurrentItemSelected).PropName);

			// Away to an unlocked item and back: the bar shows the server's count for the next unlock again.
			Assert.True(UIHostInput.Scroll("storeItemList", 3));
			EngineHost.RunFrames(1);
			Assert.Equal("100%", panel.percentText.Text);
			Assert.True(UIHostInput.Scroll("storeItemList", panel.storeItemList.Count - 2));
			EngineHost.RunFrames(1);
			Assert.Equal("Green Hilt", panel.modText.Text);
			Assert.Equal("0%", panel.percentText.Text);
		}
	}
}
