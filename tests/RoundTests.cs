using System.Collections.Generic;
using UnityEngine;
using Xunit;

// J6, J7, J8 and J10: a round from the game-mode panel's Play, with swipes as the example's `swipe` makes
// them, and the rules the round rests on.
public class RoundTests
{
	// Side and mode chosen on the game-mode panel, Play, then the first round's tutorial closed.
	internal static void StartRound(GameRun run, bool light, bool timeTrial)
	{
		run.ToMainMenu();
		run.Play(light, timeTrial);
		run.Press("Button0");
		Assert.True(BriskGame.Instance.GameStarted && !BriskGame.Instance.isPaused);
	}

	// The first target of that kind in flight and in view, with no other one near it (a swipe cuts only it).
	static Target WaitForTarget(bool friendly)
	{
		for (int i = 0; i < 900; i++)
		{
			foreach (Target target in GameFactory.Instance.activeTargets)
			{
				if (InFlight(target) && target.IsFriendly() == friendly && target.transform.position.y > -3f && Alone(target))
				{
					return target;
				}
			}
			EngineHost.RunFrames(1);
		}
		Assert.Fail("no target in view");
		return null;
	}

	internal static bool InFlight(Target target)
	{
		return target.targetState != Target.TargetStates.ePreLaunch && !target.IsDead();
	}

	internal static bool Alone(Target target)
	{
		foreach (Target other in GameFactory.Instance.activeTargets)
		{
			if (other != target && InFlight(other) && Vector3.Distance(other.transform.position, target.transform.position) < 5f)
			{
				return false;
			}
		}
		return true;
	}

	// A swipe across the target, as the example's `swipe` makes it (a touch, four moves, a lift). It goes
	// level, so it misses the targets below that may come up behind this one.
	internal static void Cut(Target target)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(target.transform.position);
		Swipe(p.x - 120f, p.x + 120f, Screen.height - p.y);
	}

	static void Swipe(float x1, float x2, float y)
	{
		EngineHost.Touch(x1, y, TouchPhase.Began);
		EngineHost.RunFrames(1);
		for (int i = 1; i <= 4; i++)
		{
			EngineHost.Touch(x1 + (x2 - x1) * i / 4f, y, TouchPhase.Moved);
			EngineHost.RunFrames(1);
		}
		EngineHost.Touch(x2, y, TouchPhase.Ended);
		// The cut ends 0.075 s after the blade met the target; its event goes out in the next frame.
		EngineHost.RunFrames(5);
	}

	internal static bool BoardUp()
	{
		return GameSystem.Instance.GetComponent<UIPanelManager>().CurrentPanel == GameSystem.Instance.bonusBoardPanel.GetComponent<UIPanelBase>();
	}

	internal static bool EffectShown(string name)
	{
		foreach (Transform effect in ParticleEffectFactoryInterface.Instance.transform)
		{
			if (effect.name == name)
			{
				return true;
			}
		}
		return false;
	}

	static float GaugePercent()
	{
		float percent = 0f;
		float multiplier = 0f;
		BriskGame.Instance.cutManager.forceGauge.GetGaugeProgress(ref percent, ref multiplier);
		return percent;
	}

	// A kill as TargetModel reports it.
	internal static void PostKill(Target target)
	{
		CutEventData data = new CutEventData();
		data.target = target;
		data.isKill = true;
		StateMachine.MainInstance().PostEvent(StateMachine.MainInstance().CreateEvent("cut", data));
	}

	[Fact]
	public void J6_TimeTrialLaunchesTheWavesAtTheSpawnPointsRunsDownFrom61AndEndsOnceTheLastTargetsAreGone()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, true);
			Assert.True(BriskGame.Instance.currentTime > 60.5f && BriskGame.Instance.currentTime <= 61f);
			List<Vector3> spawnPoints = new List<Vector3>();
			foreach (string name in new string[] { "SpawnLeft", "SpawnCenter", "SpawnRight" })
			{
				spawnPoints.Add(SpawnPointManager.Instance.GetSpawnPointByName(name).transform.position);
			}
			foreach (Target waiting in GameFactory.Instance.activeTargets)
			{
				Assert.Contains(waiting.transform.position, spawnPoints);
			}

			// The first target flies up into view, then falls out of it.
			Target target = WaitForTarget(false);
			float top = target.transform.position.y;
			while (target.targetState != Target.TargetStates.eFalling)
			{
				EngineHost.RunFrames(1);
				top = System.Math.Max(top, target.transform.position.y);
			}
			Assert.True(top > -2f);

			for (int i = 0; i < 1900 && BriskGame.Instance.currentTime > 0f; i++)
			{
				Assert.False(BoardUp());
				EngineHost.RunFrames(1);
			}
			Assert.Equal(0f, BriskGame.Instance.currentTime);
			Assert.True(BriskGame.Instance.isLastWave);
			for (int i = 0; i < 300 && !BoardUp(); i++)
			{
				EngineHost.RunFrames(1);
			}
			Assert.True(BoardUp());
		}
	}

	[Fact]
	public void J6_SurvivalStartsWithThreeHealthAndEndsWhenItIsGone()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, false, false);
			Assert.Equal(3, BriskGame.Instance.currentHealth);
			for (int i = 0; i < 900 && !BoardUp(); i++)
			{
				EngineHost.RunFrames(1);
			}
			Assert.True(BoardUp());
			Assert.Equal(0, BriskGame.Instance.currentHealth);
		}
	}

	[Fact]
	public void J7_ASwipeThroughAnEnemyCutsItForItsPointsAndAKill()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, false);
			Target target = WaitForTarget(false);
			Cut(target);
			Assert.True(target.IsDead());
			Assert.Equal(target.ScorePoints, BriskGame.Instance.CurrentScore);
			Assert.Equal(1, BriskGame.Instance.cutManager.NumDarkSideKills);
			// Both parts fly off on body chunks, with a flash where they parted.
			Assert.Equal(0, target.targetModel.transform.childCount);
			Assert.True(EffectShown("ImpactFlash"));
		}
	}

	// J7's own-side rule: a friendly dies at one cut, costs 100 points (never below 0) and a health point,
	// counts as an accidental kill, and empties the gauge (the shipped cut data's emptyOnFriendlyKill).
	[Fact]
	public void CuttingAFriendlyCosts100PointsAndAHealthPoint()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, true);
			Cut(WaitForTarget(false));
			BriskGame.Instance.cutManager.forceGauge.AddCharge(0.5f);
			int score = BriskGame.Instance.CurrentScore;
			Target friendly = WaitForTarget(true);
			int health = BriskGame.Instance.currentHealth;
			Cut(friendly);
			Assert.True(friendly.IsDead());
			Assert.Equal(Mathf.Max(0, score - 100), BriskGame.Instance.CurrentScore);
			Assert.Equal(health - 1, BriskGame.Instance.currentHealth);
			Assert.Equal(1, BriskGame.Instance.totalAccidentalKills);
			Assert.Equal(0f, GaugePercent());
			Assert.True(EffectShown("friendly"));
		}
	}

	// Kills closer than 0.25 s make one combo, registered 0.25 s after the last: its count, its bonus (50 for
	// two kills in the shipped cut data), its text, and orbs that carry its charge (0.5) to the gauge. A lone
	// kill is no combo.
	[Fact]
	public void KillsWithinAQuarterSecondMakeACombo()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, true);
			CutManager cuts = BriskGame.Instance.cutManager;
			// An enemy that brings no orbs of its own.
			Target first = (Target)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eTarget, "battle_droid");
			PostKill(first);
			EngineHost.RunFrames(10);
			Assert.Equal(0, cuts.GetTotalCombos());
			int score = BriskGame.Instance.CurrentScore;

			PostKill(first);
			EngineHost.RunFrames(3);
			PostKill(first);
			EngineHost.RunFrames(3);
			Assert.Equal(0, cuts.GetTotalCombos());
			EngineHost.RunFrames(6);
			Assert.Equal(1, cuts.GetTotalCombos());
			Assert.Equal(score + 2 * first.ScorePoints + 50, BriskGame.Instance.CurrentScore);
			ComboText text = (ComboText)Object.FindObjectOfType(typeof(ComboText));
			Assert.NotNull(text);
			Assert.Contains(text.comboText.Text, new string[] { "IMPRESSIVE", "POWERFUL", "UNSTOPPABLE" });

			EngineHost.RunFrames(30);
			Assert.Equal(0.5f, GaugePercent());
		}
	}

	// J7's caption: each shipped wave's row of four enemies rises level, one level swipe through it makes a combo
	// of four, and that shows its caption (with a light hilt: the dark one mostly speaks instead).
	[Fact]
	public void J7_OneSwipeThroughTheRowOfFourShowsTheCombosCaption()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, true);
			List<Target> row = new List<Target>();
			for (int i = 0; i < 1800 && row.Count < 4; i++)
			{
				EngineHost.RunFrames(1);
				row = GameFactory.Instance.activeTargets.FindAll(t => InFlight(t) && !t.IsFriendly() && t.transform.position.y > -1f);
			}
			Assert.Equal(4, row.Count);
			float left = Camera.main.WorldToScreenPoint(row[0].transform.position).x;
			float right = left;
			foreach (Target target in row)
			{
				Vector3 p = Camera.main.WorldToScreenPoint(target.transform.position);
				Assert.Equal(row[0].transform.position.y, target.transform.position.y);
				left = System.Math.Min(left, p.x);
				right = System.Math.Max(right, p.x);
			}
			Swipe(left - 120f, right + 120f, Screen.height - Camera.main.WorldToScreenPoint(row[0].transform.position).y);
			EngineHost.RunFrames(10);

			Assert.True(row.TrueForAll(t => t.IsDead()));
			ComboText text = (ComboText)Object.FindObjectOfType(typeof(ComboText));
			Assert.True(text.comboText.gameObject.active);
		}
	}

	[Fact]
	public void J8_AFullGaugeShowsItsButtonAndPressingItSlowsTimeWhileTheGaugeDrains()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, true);
			ForceGauge gauge = BriskGame.Instance.cutManager.forceGauge;
			GameObject button = GameSystem.Instance.hudPanel.gaugeButton.gameObject;
			gauge.AddCharge(0.5f);
			EngineHost.RunFrames(1);
			Assert.False(button.active);
			// What a combo's orbs bring (the shipped data's first reward is at 1).
			gauge.AddCharge(0.5f);
			EngineHost.RunFrames(1);
			Assert.True(button.active);

			run.Press("GaugeButton", 30);
			Assert.True(gauge.IsInSlowMo);
			Assert.Contains(EngineHost.log, line => line.Contains("force_gauge_usage"));
			Assert.True(Time.timeScale < 1f);
			Assert.Equal(2f, gauge.GetCurrentMultiplier());
			float percent = GaugePercent();
			EngineHost.RunFrames(30);
			Assert.True(GaugePercent() < percent);
			// The reward lasts 5 s of real time.
			EngineHost.RunFrames(120);
			Assert.False(gauge.IsInSlowMo);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(button.active);
		}
	}

	// At the top reward (2 in the shipped data) the press throws the saber instead and empties the gauge.
	[Fact]
	public void AGaugeChargedToTheTopRewardTossesTheSaber()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, true);
			BriskGame.Instance.cutManager.forceGauge.AddCharge(2f);
			EngineHost.RunFrames(1);
			run.Press("GaugeButton", 2);
			Assert.True(LightSaber.Instance.IsInToss());
			Assert.False(BriskGame.Instance.cutManager.forceGauge.IsInSlowMo);
			Assert.Equal(0f, GaugePercent());
		}
	}

	[Fact]
	public void J10_AMissedEnemyCostsAHealthPointAndFlashesWhereItLeft()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, false, false);
			Target enemy = WaitForTarget(false);
			while (enemy.targetState != Target.TargetStates.ePreLaunch)
			{
				Assert.Equal(3, BriskGame.Instance.currentHealth);
				EngineHost.RunFrames(1);
			}
			Assert.Equal(2, BriskGame.Instance.currentHealth);
			Assert.True(EffectShown("pflash_bottom"));
			Assert.True(EffectShown("pflash"));
		}
	}

	// A wave's second sub-wave (the friendly, eAfterPrev) waits until every target of the first has gone, a
	// friendly that leaves costs nothing, and after the row of four the mode starts its wave again.
	[Fact]
	public void SubWavesFollowEachOtherAndTheWaveSequenceLoops()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, true);
			Target friendly = null;
			foreach (Target target in GameFactory.Instance.activeTargets)
			{
				if (target.IsFriendly())
				{
					friendly = target;
				}
			}
			Assert.NotNull(friendly);
			while (friendly.targetState == Target.TargetStates.ePreLaunch)
			{
				EngineHost.RunFrames(1);
			}
			Assert.Equal(new List<Target> { friendly }, GameFactory.Instance.activeTargets.FindAll(InFlight));
			int health = BriskGame.Instance.currentHealth;
			// Gone, it goes back to the pool; the row follows, then all eight targets of the next wave wait.
			while (friendly.targetState != Target.TargetStates.ePreLaunch)
			{
				EngineHost.RunFrames(1);
			}
			Assert.Equal(health, BriskGame.Instance.currentHealth);
			for (int i = 0; i < 300 && GameFactory.Instance.activeTargets.Count != 8; i++)
			{
				EngineHost.RunFrames(1);
			}
			Assert.Equal(8, GameFactory.Instance.activeTargets.Count);
		}
	}

	// A locked target never spawns: the sub-wave takes only the unlocked names.
	[Fact]
	public void ASubWaveSkipsLockedTargets()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, true);
			TargetUnlockManager.Instance.GetUnlockedTargetData("Dark_Drone").unlocked = TargetUnlockManager.UnlockType_None;
			SpawnPointEditorData point = new SpawnPointEditorData();
			point.name = "SpawnCenter";
			Wave.SubWave subWave = new Wave.SubWave(SubWaveEditorData.SubWaveSpawnPointSelectionType.eLinear, new SpawnPointEditorData[] { point }, 0f, 0f, 0f,
				6, new string[] { "dark_drone", "battle_droid" }, string.Empty, SubWaveEditorData.SubWaveTargetSelectionType.eManual, SubWaveEditorData.SubWaveTargetSequenceType.eAfterPrev);
			Assert.True(subWave.Init());
			Assert.Equal(6, subWave.targets.count());
			for (int i = 0; i < subWave.targets.count(); i++)
			{
				Assert.Equal("battle_droid", ((Target)subWave.targets.objectAtIndex(i)).name);
			}
		}
	}

	// Time trial: at 0 s the last wave launches nothing more and the round waits for the targets in view to
	// go. Survival: the board comes as the last health point goes.
	[Fact]
	public void ATimeTrialEndsOnlyWhenNoTargetIsInViewASurvivalRoundWhenHealthIsGone()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, true);
			Target target = WaitForTarget(false);
			BriskGame.Instance.currentTime = 0.01f;
			EngineHost.RunFrames(2);
			Assert.True(BriskGame.Instance.isLastWave);
			Assert.False(BoardUp());
			while (target.targetState != Target.TargetStates.ePreLaunch)
			{
				EngineHost.RunFrames(1);
			}
			EngineHost.RunFrames(20);
			Assert.True(BoardUp());
		}
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, false);
			BriskGame.Instance.currentHealth = 1;
			GameSystem.Instance.hudPanel.RemoveHealth();
			EngineHost.RunFrames(1);
			Assert.True(BoardUp());
		}
	}

	// The parts of a cut target fall on body chunks pulled down by the mode's additionalDeadGravity (5 in the
	// shipped data) on top of gravity.
	[Fact]
	public void CutPartsFallWithTheModesExtraGravity()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, true);
			Cut(WaitForTarget(false));
			foreach (Transform chunk in ((Acceleration)Object.FindObjectOfType(typeof(Acceleration))).transform)
			{
				if (chunk.childCount > 0 && !chunk.rigidbody.isKinematic)
				{
					float speed = chunk.rigidbody.velocity.y;
					EngineHost.RunFrames(1);
					Assert.Equal((Physics.gravity.y - GameMode.CurrentGame.additionalDeadGravity) / 30f, chunk.rigidbody.velocity.y - speed, 3);
					return;
				}
			}
			Assert.Fail("no part in flight");
		}
	}

	// Slow motion first runs time at 1.75 while it lifts the targets below to their apex, then slows down.
	[Fact]
	public void SlowMotionFirstLiftsTheTargetsBelowAtSpeed()
	{
		using (GameRun run = new GameRun())
		{
			StartRound(run, true, true);
			Target target = null;
			for (int i = 0; i < 900 && target == null; i++)
			{
				EngineHost.RunFrames(1);
				target = GameFactory.Instance.activeTargets.Find(t => InFlight(t) && t.transform.position.y < -3f && t.Rigidbody_Ref.velocity.y > 0f);
			}
			Assert.NotNull(target);
			BriskGame.Instance.cutManager.forceGauge.AddCharge(1f);
			EngineHost.RunFrames(1);
			run.Press("GaugeButton");
			Assert.True(BriskGame.Instance.cutManager.forceGauge.IsInSlowMo);
			Assert.Equal(1.75f, Time.timeScale);
		}
	}
}
