using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// J18, J19, J20 and J24 from the main menu of a game run as the example starts it.
public class SocialNewsTests
{
	[Fact]
	public void SocialPanelPostsAndOpensTheOpenFeintScreensThroughTheServices()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			run.Press("SocialButton");
			run.Press("FacebookButton");
			run.Press("TwitterButton");
			run.Press("DashboardButton");
			run.Press("AchievementsButton");
			run.Press("LeaderboardButton");

			// Nobody approved OpenFeint, so Facebook gets the fixed promotional text.
			Assert.Contains(EngineHost.log, l => l.StartsWith("SocialNetworkManager: LaunchPost \"Download Zestrasaber, the new mobile game"));
			// Not signed in to Twitter: the credentials are asked for and the tweet waits in SocialTwitterUpdate.
			Assert.Contains("SocialNetworkManager: LaunchTwitter, the sign-in is never completed", EngineHost.log);
			Assert.Equal(SocialNetworkManager.TWITTER_POST_TEXT, typeof(SocialTwitterUpdate).GetField("mMsg", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
			Assert.True(BriskGame.Instance.socialTwitterUpdate);
			Assert.DoesNotContain(EngineHost.log, l => l.StartsWith("SocialNetworkManager: Tweet"));
			Assert.Contains("CallStatic com.unity.openfeint.OpenFeintAndroid.BringUpDashboard()", EngineHost.log);
			Assert.Contains("CallStatic com.unity.openfeint.OpenFeintAndroid.BringUpAchievements()", EngineHost.log);
			Assert.Contains("CallStatic com.unity.openfeint.OpenFeintAndroid.BringUpLeaderboards()", EngineHost.log);

			run.Press("BackButton");
			Assert.Equal("MainPanel(Clone)", MenuSystem.Instance.GetComponent<UIPanelManager>().CurrentPanel.name);
			Assert.False(BriskGame.Instance.socialTwitterUpdate);
		}
	}

	[Fact]
	public void NewsFromTheServerFillsTheNewsPanelAndItsButtonOpensTheUrl()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			MainPanel main = MenuSystem.Instance.mainPanel;
			Assert.True(NewsIsNew(main));
			Assert.Equal("2012-06-01", PlayerPrefs.GetString("dateNewsUpdated"));

			run.Press("NewsButtonNew");
			GenericPanel panel = GenericSystem.Instance.genericPanel;
			Assert.Equal("NEWS", panel.panelTitle.Text);
			Assert.Equal("Welcome! Cut as many targets as you can.", panel.text1.Text);
			Assert.Equal("Read more", panel.button1.Text);
			Assert.False(NewsIsNew(main));

			run.Press("Button1");
			Assert.Contains("Application.OpenURL: http://news.example/brisk", EngineHost.log);
		}
	}

	// The badge shows when the feed's date differs from the one last seen, which is then saved.
	[Fact]
	public void NewsBadgeShowsOnlyForADateNotSeenBefore()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			SMMenuState menu = (SMMenuState)GameRun.State;
			MainPanel main = MenuSystem.Instance.mainPanel;

			menu.UpdateNewsDelegate();
			Assert.False(NewsIsNew(main));

			PlayerPrefs.SetString("dateNewsUpdated", "2012-05-01");
			menu.UpdateNewsDelegate();
			Assert.True(NewsIsNew(main));
			Assert.Equal("2012-06-01", PlayerPrefs.GetString("dateNewsUpdated"));
		}
	}

	[Fact]
	public void AboutShowsLegalCreditsAndHelpListsAndBackReturns()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();
			AboutPanel about = MenuSystem.Instance.aboutPanel;
			string[] buttons = { "Button0", "Button1", "Button3" };
			string[] titles = { "LEGAL", "CREDITS", "HELP" };
			UIScrollList[] lists = { about.legalList, about.creditsList, about.helpList };
			for (int i = 0; i < 3; i++)
			{
				run.Press("HelpButton");
				Assert.Equal("ABOUT LORMEBEX", GenericSystem.Instance.genericPanel.panelTitle.Text);
				run.Press(buttons[i]);
				Assert.Equal(AboutPanel.BringInPosition, about.transform.position);
				Assert.True(AboutPanel.IsOpen);
				Assert.Equal(titles[i], about.screenTitle.Text);
				Assert.Equal(lists[i], Front(about));
				Assert.True(lists[i].Count > 10);

				run.Press("BackButton");
				Assert.NotEqual(AboutPanel.BringInPosition, about.transform.position);
				Assert.False(AboutPanel.IsOpen);
			}
			// The legal text outside Canada: the guidelines.
			Assert.Equal("Guidelines", Row(about.legalList, 3));
			Assert.Equal("Developed by", Row(about.creditsList, 11));
		}
	}

	// Canada: the Ontario terms in Legal, and no Tapjoy day actions even a day after the first load.
	[Fact]
	public void CanadaBuildShowsItsTermsAndSkipsTheTapjoyDays()
	{
		using (GameRun run = new GameRun())
		{
			string settings = Path.Combine(run.Persistent, "System/system.bytes");
			File.WriteAllText(settings, File.ReadAllText(settings).Replace("\"sku\": \"us\"", "\"sku\": \"canada\""));
			PlayerPrefs.SetInt("FirstTimeLoaded", (int)MTools.MTime.CurrentTimeSinceEpoch() - 90000);
			run.ToMainMenu();

			Assert.Equal("Terms of Use January 23, 2012", Row(MenuSystem.Instance.aboutPanel.legalList, 5));
			Assert.DoesNotContain(EngineHost.log, l => l.StartsWith("TapjoyManager: FireAction"));
			Assert.False(PlayerPrefs.HasKey("ActionState"));
		}
	}

	[Fact]
	public void MenuLoadStartsTheHooksAndWarnsOfLowMemory()
	{
		int memory = SystemInfo.systemMemorySize;
		SystemInfo.systemMemorySize = 128;
		try
		{
			using (GameRun run = new GameRun())
			{
				// Installed a little more than a day ago.
				PlayerPrefs.SetInt("FirstTimeLoaded", (int)MTools.MTime.CurrentTimeSinceEpoch() - 90000);
				run.ToMainMenu();

				Assert.Contains("UAirshipManager: SetupUAirship production=True, no device registered", EngineHost.log);
				Assert.Contains("TapjoyManager: FireAction TAPJOY_ACTION_ID_DAY_1", EngineHost.log);
				Assert.Equal(1, PlayerPrefs.GetInt("ActionState"));
				// Off Android the dialog is logged, with no Java class looked up.
				Assert.Single(EngineHost.log, l => l == "Memory Warning : You may not have enough memory to play Brisksaber.");
				Assert.DoesNotContain(EngineHost.log, l => l.Contains("com.unity.dialog.AndroidDialog"));
				// The local notification list is read and parsed (nothing is scheduled from it).
				Assert.True(AppSettings.Instance().LocalPushedEnabled());
				Assert.DoesNotContain(EngineHost.log, l => l.StartsWith("PushNotifications") || l.StartsWith("MJson"));
			}
		}
		finally
		{
			SystemInfo.systemMemorySize = memory;
		}
	}

	// Each menu load fires at most the next day's action, once its day has passed; the memory warning is
	// shown once per platform.
	[Fact]
	public void TapjoyDayActionsFollowTheDaysSinceTheFirstLoad()
	{
		int memory = SystemInfo.systemMemorySize;
		SystemInfo.systemMemorySize = 128;
		try
		{
			using (GameRun run = new GameRun())
			{
				run.ToMainMenu();
				SMMenuState menu = (SMMenuState)GameRun.State;
				int now = (int)MTools.MTime.ConstantTimeStamp();
				Assert.InRange(PlayerPrefs.GetInt("FirstTimeLoaded"), now - 60, now);
				Assert.DoesNotContain(EngineHost.log, l => l.StartsWith("TapjoyManager: FireAction"));

				// days since the first load, ActionState before, the action fired (or none), ActionState after
				object[][] cases = {
					new object[] { 0.9f, 0, null, 0 },
					new object[] { 1.1f, 0, "DAY_1", 1 },
					new object[] { 1.9f, 1, null, 1 },
					new object[] { 2.1f, 1, "DAY_2", 2 },
					new object[] { 5.0f, 0, "DAY_1", 1 },
					new object[] { 3.1f, 2, "DAY_3", 3 },
					new object[] { 9.0f, 3, null, 4 },
					new object[] { 9.0f, 4, null, 4 },
				};
				foreach (object[] c in cases)
				{
					PlayerPrefs.SetInt("FirstTimeLoaded", now - (int)((float)c[0] * 86400f));
					PlayerPrefs.SetInt("ActionState", (int)c[1]);
					EngineHost.log.Clear();
					menu.OnLoadingEnd();
					string fired = null;
					foreach (string line in EngineHost.log)
					{
						if (line.StartsWith("TapjoyManager: FireAction TAPJOY_ACTION_ID_"))
						{
							Assert.Null(fired);
							fired = line.Substring("TapjoyManager: FireAction TAPJOY_ACTION_ID_".Length);
						}
					}
					Assert.Equal((string)c[2], fired);
					Assert.Equal((int)c[3], PlayerPrefs.GetInt("ActionState"));
					Assert.DoesNotContain(EngineHost.log, l => l.Contains("Memory Warning"));
				}
			}
		}
		finally
		{
			SystemInfo.systemMemorySize = memory;
		}
	}

	// UpdateNewsButton brings the button shown to z 40 and the other to z -40.
	static bool NewsIsNew(MainPanel main)
	{
		return main.newsButtonNew.transform.localPosition.z > main.newsButton.transform.localPosition.z;
	}

	// SetState brings the list shown to the front (z -2) and the others to z -40.
	static UIScrollList Front(AboutPanel about)
	{
		UIScrollList front = about.legalList;
		foreach (UIScrollList list in new UIScrollList[] { about.creditsList, about.helpList })
		{
			if (list.transform.localPosition.z > front.transform.localPosition.z)
			{
				front = list;
			}
		}
		return front;
	}

	static string Row(UIScrollList list, int index)
	{
		return ((CreditsContainer)list.GetItem(index)).creditsText.Text;
	}
}
