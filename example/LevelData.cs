using System.IO;
using UnityEngine;

/// <summary>
/// The level editor's part: writes the shipped level data into &lt;Application.dataPath&gt;/Resources/Data/
/// with the game's own Save() methods (start option --write-level-data). The scene must hold what
/// the files name: the SpawnPointManager mode names SurvivalLight, TimeModeLight, SurvivalDark,
/// TimeModeDark and the spawn points SpawnLeft, SpawnCenter, SpawnRight; the props table in
/// Resources/Properties/ unlocks the target prefabs named here.
/// </summary>
public static class LevelData
{
	public static void Write()
	{
		string[] folders = { "Game_Modes", "Waves", "Targets", "CutDatas", "TargetGroups" };
		for (int i = 0; i < folders.Length; i++)
		{
			Directory.CreateDirectory(Application.dataPath + "/Resources/Data/" + folders[i]);
		}

		// Light modes: the player is light (IsDark 0), the enemies are dark targets.
		WriteMode("SurvivalLight", false, 0.0f, "WaveLight01");
		WriteMode("TimeModeLight", false, 61.0f, "WaveLight01");
		WriteMode("SurvivalDark", true, 0.0f, "WaveDark01");
		WriteMode("TimeModeDark", true, 61.0f, "WaveDark01");

		// Each wave: three enemies, then one target of the player's own side (a friendly), then a row of four
		// enemies that one swipe can cut; the dark side's wave ends with a boss.
		WriteWave("WaveLight01", new string[] { "battle_droid", "dark_drone" }, "jarjar", null);
		WriteWave("WaveDark01", new string[] { "jarjar", "light_drone" }, "battle_droid", "light_boss");

		WriteTarget("battle_droid", "Battle_Droid", true, 100, false, TargetEditorData.TrajectoryType.eCharacter);
		WriteTarget("dark_drone", "Dark_Drone", true, 150, true, TargetEditorData.TrajectoryType.eRandomRotation);
		WriteTarget("jarjar", "JarJar", false, 100, false, TargetEditorData.TrajectoryType.eCharacter);
		WriteTarget("light_drone", "Light_Drone", false, 150, true, TargetEditorData.TrajectoryType.eRandomRotation);
		// Five cuts kill the boss; its bonus is 500 plus up to 500 more for the time left in its window.
		WriteTarget("light_boss", "Light_Boss", false, 1000, false, TargetEditorData.TrajectoryType.eCharacter, true, 5);

		WriteCutData();

		TargetGroupsEditorData groups = new TargetGroupsEditorData();
		groups.AddGroup("LightSide", new string[] { "jarjar", "light_drone" });
		groups.AddGroup("DarkSide", new string[] { "battle_droid", "dark_drone" });
		groups.Save();
	}

	static void WriteMode(string name, bool isDark, float timeLimit, string wave)
	{
		WaveSequenceEditorData sequence = new WaveSequenceEditorData();
		sequence.name = "Sequence01";
		sequence.minInterval = 1.0f;
		sequence.maxInterval = 2.0f;
		sequence.sequenceType = WaveSequenceEditorData.WaveSequenceSequenceType.eAfterPrev;
		sequence.waveSelectionType = WaveSequenceEditorData.WaveSelectionType.eLinear;
		sequence.waveTypes = new string[] { wave };

		GameModeEditorData mode = new GameModeEditorData();
		mode.Name = name;
		mode.IsDark = isDark;
		mode.Gravity = 9.81f;
		mode.VelocityMultiplier = 1.0f;
		mode.SpeedMultiplier = 1.0f;
		mode.SpeedMultiplierOverTime = 0.0f;
		mode.HealthVolume = 3;
		mode.TimeLimit = timeLimit;
		mode.additionalDeadGravity = 5.0f;
		mode.WaveSequences = new WaveSequenceEditorData[] { sequence };
		mode.LoopedWaveStartIndex = 0;
		mode.Save();
	}

	static void WriteWave(string name, string[] enemies, string friendly, string boss)
	{
		WaveEditorData wave = new WaveEditorData();
		wave.WaveName = name;
		wave.Difficulty = 1;
		wave.SubWaves = new SubWaveEditorData[] { SubWave(3, enemies, 0.0f, 1.0f), SubWave(1, new string[] { friendly }, 0.5f, 5.0f), Row(enemies) };
		if (boss != null)
		{
			wave.SubWaves = new SubWaveEditorData[] { wave.SubWaves[0], wave.SubWaves[1], wave.SubWaves[2], SubWave(1, new string[] { boss }, 0.5f, 1.0f) };
		}
		wave.Save();
	}

	// Launch speed is 500-600 x 0.02 = 10-12 units/s along the spawn point's forward axis, so with
	// gravity 9.81 a target rises 5-7 units before it falls back. A friendly weighs 5 while it waits
	// (Target.EnableFriendlyCollision), so its impulse is mass times as strong.
	static SubWaveEditorData SubWave(int numTargets, string[] targets, float startDelay, float mass)
	{
		string[] points = { "SpawnLeft", "SpawnCenter", "SpawnRight" };
		SubWaveEditorData subWave = new SubWaveEditorData();
		subWave.numTargets = numTargets;
		subWave.subWaveSpawnPointSelectionType = SubWaveEditorData.SubWaveSpawnPointSelectionType.eRandom;
		subWave.useSharedSpawnPointData = true;
		subWave.sharedMinVelocityMagnitude = 500.0f * mass;
		subWave.sharedMaxVelocityMagnitude = 600.0f * mass;
		subWave.sharedMinDOF = -10.0f;
		subWave.sharedMaxDOF = 10.0f;
		subWave.spawnPointDatas = new SpawnPointEditorData[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			subWave.spawnPointDatas[i] = new SpawnPointEditorData();
			subWave.spawnPointDatas[i].name = points[i];
		}
		subWave.minInterval = 0.5f;
		subWave.maxInterval = 1.0f;
		subWave.targetSelectionType = SubWaveEditorData.SubWaveTargetSelectionType.eManual;
		subWave.targetTypes = targets;
		subWave.subWaveStartDelay = startDelay;
		subWave.subWaveSequenceType = SubWaveEditorData.SubWaveTargetSequenceType.eAfterPrev;
		return subWave;
	}

	// Four enemies launched together at one speed, straight up: they rise level with each other, so a level
	// swipe through them cuts all four (a combo with its caption).
	static SubWaveEditorData Row(string[] enemies)
	{
		SubWaveEditorData row = SubWave(4, enemies, 0.5f, 1.0f);
		row.sharedMinVelocityMagnitude = row.sharedMaxVelocityMagnitude = 550.0f;
		row.sharedMinDOF = row.sharedMaxDOF = 0.0f;
		row.minInterval = row.maxInterval = 0.0f;
		return row;
	}

	static void WriteTarget(string name, string prefab, bool isDark, int score, bool fillGauge, TargetEditorData.TrajectoryType trajectory, bool isBoss = false, int hitPoints = 1)
	{
		TargetEditorData target = new TargetEditorData();
		target.Name = name;
		target.TargetPrefab = prefab;
		target.Difficulty = 1;
		target.AttackPoints = 1;
		target.DamageMeter = hitPoints;
		target.IsBoss = isBoss;
		target.Mass = 1.0f;
		target.IsDark = isDark;
		target.ScorePoints = score;
		target.MinScorePoints = score / 2;
		target.FillGauge = fillGauge;
		target.trajectoryType = trajectory;
		target.Save();
	}

	static void WriteCutData()
	{
		CutEditorData cut = new CutEditorData();
		cut.Name = "CutData01";
		// Entry 0 is the default; the others are matched by kill count.
		cut.cutComboEditorDatas = new CutEditorData.CutComboEditorData[] { Combo(2, 50, 0.5f), Combo(3, 100, 1.0f), Combo(5, 250, 2.0f) };
		cut.forceGaugeEditorData.emptyOnMiss = false;
		cut.forceGaugeEditorData.emptyOnFriendlyKill = true;
		cut.forceGaugeEditorData.emptyOnNonComboKill = false;
		cut.forceGaugeEditorData.emptyGaugeLifeTime = 0.0f;
		cut.forceGaugeEditorData.slowTime = 0.3f;
		cut.forceGaugeEditorData.easeInTime = 0.5f;
		cut.forceGaugeEditorData.easeOutTime = 0.5f;
		// Sorted by charge: the first gives slow motion, the last (a full gauge) the saber toss.
		cut.forceGaugeEditorData.gaugeRewards = new ForceGauge.GaugeReward[] { new ForceGauge.GaugeReward(1, 5.0f, 2.0f), new ForceGauge.GaugeReward(2, 5.0f, 3.0f) };
		cut.rotationForceMultiplier = 1.0f;
		cut.saberForceMultiplier = 1.0f;
		cut.splitForceMultiplier = 1.0f;
		cut.saberWidth = 0.05f;
		cut.Save();
	}

	static CutEditorData.CutComboEditorData Combo(int kills, int points, float charge)
	{
		CutEditorData.CutComboEditorData combo = new CutEditorData.CutComboEditorData();
		combo.numKillsForCombo = kills;
		combo.additionPoints = points;
		combo.forceCharge = charge;
		return combo;
	}
}
