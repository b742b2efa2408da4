using System.IO;
using UnityEngine;
using Xunit;

// J9 (the boss that ends the dark side's wave) and J14 (achievements and their rewards), played through
// swipes as the example's `swipe` makes them (RoundTests' helpers), and the rules they rest on.
public class BossAchievementTests
{
	// Achievements.Reset's ids (not the Canada build): the time-trial "only 3 Battle Droids" whose reward the
	// props table gives (Green_Hilt), combo strikes of 2, 3 and 4 targets, 50 Battle Droids and 100 JarJars
	// over all games, 2000 and 3000 points in one survival round.
	const int OnlyThreeBattleDroids = 5;
	const int CombosOf2 = 1308102, CombosOf3 = 1308112, CombosOf4 = 1308122;
	const int BattleDroidTotal = 1424102, JarJarTotal = 1315512;
	const int Survival2000 = 1315642, Survival3000 = 1315652;

	// The first target of that name in flight, in view near the top of its flight (so a level swipe meets
	// it), with no other one near it.
	static Target WaitFor(string name)
	{
		for (int i = 0; i < 1500; i++)
		{
			foreach (Target target in GameFactory.Instance.activeTargets)
			{
				if (target.name == name && RoundTests.InFlight(target) && target.transform.position.y > -3f && Mathf.Abs(target.Rigidbody_Ref.velocity.y) < 3f
					&& RoundTests.Alone(target))
				{
					return target;
				}
			}
			EngineHost.RunFrames(1);
		}
		Assert.Fail("no " + name + " in view");
		return null;
	}

	static float Progress(int id)
	{
		return Achievements.instance.GetAchievementWithID(id).CurrentMultiplier;
	}

	static void WaitForBoard()
	{
		for (int i = 0; i < 2400 && !RoundTests.BoardUp(); i++)
		{
			EngineHost.RunFrames(1);
		}
		Assert.True(RoundTests.BoardUp());
	}

	// A dark time trial up to the boss's first cut, which puts it in boss mode; health as it was before the cut.
	static Target FirstBossCut(GameRun run, out int health)
	{
		RoundTests.StartRound(run, false, true);
		Target boss = WaitFor("light_boss");
		health = BriskGame.Instance.currentHealth;
		RoundTests.Cut(boss);
		Assert.True(GameMode.CurrentGame.bossManager.IsInBossMode);
		return boss;
	}

	// The first cut puts the boss in boss mode: the camera closes in and time all but stops. Four more cuts
	// in its 5 s window kill it for a bonus of 500 plus up to 500 by the time left, and the view comes back.
	[Fact]
	public void J9_ABossCutFiveTimesInItsWindowDiesForItsBonus()
	{
		using (GameRun run = new GameRun())
		{
			int health;
			Target boss = FirstBossCut(run, out health);
			BossManager bosses = GameMode.CurrentGame.bossManager;
			Assert.Equal(Target.TargetStates.eBossHit, boss.targetState);
			Assert.Equal(4f, boss.HitPoints);
			EngineHost.RunFrames(15);
			Assert.Equal(0.3f, Camera.main.orthographicSize, 3);
			Assert.Equal(0.0125f, Time.timeScale, 4);

			for (int i = 0; i < 4; i++)
			{
				RoundTests.Cut(boss);
			}
			Assert.Equal(1, BriskGame.Instance.cutManager.NumLightSideKills);
			// Killed within 1.5 s of the window.
			Assert.InRange(BriskGame.Instance.CurrentScore, 850, 1000);
			EngineHost.RunFrames(40);
			Assert.False(bosses.IsInBossMode);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(5f, Camera.main.orthographicSize);
			Assert.Equal(health, BriskGame.Instance.currentHealth);
		}
	}

	// A boss left uncut when its window runs out hits the player once (a health point, the Boss_Attack
	// effect), falls, and costs nothing more when it leaves the screen.
	[Fact]
	public void ABossNotKilledInItsWindowCostsOneHealthPoint()
	{
		using (GameRun run = new GameRun())
		{
			int health;
			Target boss = FirstBossCut(run, out health);
			BossManager bosses = GameMode.CurrentGame.bossManager;
			// The zoom in (0.5 s) and the window (5 s).
			EngineHost.RunFrames(150);
			Assert.Equal(health, BriskGame.Instance.currentHealth);
			EngineHost.RunFrames(20);
			Assert.Equal(health - 1, BriskGame.Instance.currentHealth);
			Assert.True(RoundTests.EffectShown("Boss_Attack"));
			EngineHost.RunFrames(20);
			Assert.False(bosses.IsInBossMode);
			Assert.Equal(Target.TargetStates.eFalling, boss.targetState);
			while (boss.targetState != Target.TargetStates.ePreLaunch)
			{
				EngineHost.RunFrames(1);
			}
			Assert.Equal(health - 1, BriskGame.Instance.currentHealth);
		}
	}

	// The props table gives "only 3 Battle Droids in a time trial" the Green hilt: strike just those and let
	// the round run out. The hilt unlocks for good (saved in prefs.t, kept when the table is read again),
	// "Gear Unlocked" shows the row's text, and the kills count toward the OpenFeint achievements.
	[Fact]
	public void J14_StrikingOnlyThreeBattleDroidsInATimeTrialEarnsTheGreenHilt()
	{
		using (GameRun run = new GameRun())
		{
			RoundTests.StartRound(run, true, true);
			TargetUnlockManager unlocks = TargetUnlockManager.Instance;
			Assert.True(unlocks.IsTargetLockedWithPrefab("Green_Hilt"));
			for (int i = 0; i < 3; i++)
			{
				RoundTests.Cut(WaitFor("battle_droid"));
				Assert.Equal(i + 1, BriskGame.Instance.cutManager.NumDarkSideKills);
			}
			Assert.Equal(0f, Progress(OnlyThreeBattleDroids));
			WaitForBoard();

			Assert.Equal(1f, Progress(OnlyThreeBattleDroids));
			Assert.Equal("GEAR UNLOCKED", GenericSystem.Instance.genericPanel.panelTitle.Text);
			Assert.Equal("Green Hilt earned: only 3 Battle Droids struck in a Light Side Time Trial!", GenericSystem.Instance.genericPanel.text1.Text);
			Assert.Equal(TargetUnlockManager.UnlockType_Permanent, unlocks.UnlockDataWithName("Green_Hilt").unlockCurrentState);
			Assert.True(File.Exists(run.Persistent + "/System/prefs.t"));
			unlocks.ReloadUnlockProperties();
			Assert.False(unlocks.IsTargetLockedWithPrefab("Green_Hilt"));
			Assert.Equal(3f, Progress(BattleDroidTotal));
		}
	}

	// Combo strikes count toward the achievement of their own size only; a kill total only for its own
	// target; "only 3 Battle Droids" fails with anything else killed; session points count in survival only,
	// and only the points of that round.
	[Fact]
	public void AchievementConditionsAreReachedOnlyByWhatTheyName()
	{
		using (GameRun run = new GameRun())
		{
			RoundTests.StartRound(run, true, true);
			Target droid = (Target)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eTarget, "battle_droid");
			Target drone = (Target)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eTarget, "dark_drone");
			for (int i = 0; i < 3; i++)
			{
				RoundTests.PostKill(droid);
				EngineHost.RunFrames(3);
			}
			EngineHost.RunFrames(10);
			Assert.Equal(0f, Progress(CombosOf2));
			Assert.Equal(1f, Progress(CombosOf3));
			Assert.Equal(0f, Progress(CombosOf4));

			RoundTests.PostKill(drone);
			EngineHost.RunFrames(10);
			// Back to the pool, out of view, so the round can end.
			GameFactory.Instance.ReturnObject(droid, GameFactoryBaseObj.GameFactoryObjIDs.eTarget, "battle_droid");
			GameFactory.Instance.ReturnObject(drone, GameFactoryBaseObj.GameFactoryObjIDs.eTarget, "dark_drone");
			BriskGame.Instance.AddScore(3000, true, true);
			BriskGame.Instance.currentTime = 0.01f;
			WaitForBoard();
			Assert.Equal(0f, Progress(OnlyThreeBattleDroids));
			Assert.True(TargetUnlockManager.Instance.IsTargetLockedWithPrefab("Green_Hilt"));
			Assert.Equal(3f, Progress(BattleDroidTotal));
			Assert.Equal(0f, Progress(JarJarTotal));
			Assert.Equal(0f, Progress(Survival2000));
			Assert.Equal(0f, Progress(Survival3000));

			// A survival round in the same session: 2500 points and one more drone.
			run.Press("MainMenuButton", 400);
			RoundTests.StartRound(run, true, false);
			drone = (Target)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eTarget, "dark_drone");
			RoundTests.PostKill(drone);
			EngineHost.RunFrames(10);
			BriskGame.Instance.AddScore(2500, true, true);
			BriskGame.Instance.currentHealth = 1;
			GameSystem.Instance.hudPanel.RemoveHealth();
			EngineHost.RunFrames(1);
			Assert.True(RoundTests.BoardUp());
			Assert.Equal(1f, Progress(Survival2000));
			Assert.Equal(0f, Progress(Survival3000));
			Assert.Equal(3f, Progress(BattleDroidTotal));
		}
	}
}
