using System.Collections.Generic;
using MTools;
using UnityEngine;
using Xunit;

// J23: the play session's analytics, read from the calls the Flurry wrapper makes on its Java class (logged by the
// engine stand-in). `suspend` / `resume` are EngineHost.Pause(true / false), as the example does them.
public class AnalyticsTests
{
	const string Flurry = "CallStatic com.unity.flurry.FlurryAndroid.";

	// The Flurry calls logged since the log had `from` lines, without the prefix.
	static List<string> FlurryCalls(int from)
	{
		List<string> calls = new List<string>();
		for (int i = from; i < EngineHost.log.Count; i++)
		{
			if (EngineHost.log[i].StartsWith(Flurry))
			{
				calls.Add(EngineHost.log[i].Substring(Flurry.Length));
			}
		}
		return calls;
	}

	[Fact]
	public void SuspendEndsThePlaySessionWithItsCountsAndResumeStartsTheNext()
	{
		using (GameRun run = new GameRun(false))
		{
			run.ToMainMenu();
			// The menu's session ends; the next one starts at a known time.
			EngineHost.Pause(true);
			EngineHost.Pause(false);
			long start = MTime.ConstantTimeStamp();
			EngineHost.RunFrames(100);
			long time = MTime.ConstantTimeStamp() - start;

			int from = EngineHost.log.Count;
			EngineHost.Pause(true);
			EngineHost.Pause(false);

			string id = PlayerPrefs.GetString("UserUniqueID");
			Assert.StartsWith("A", id);
			Assert.Equal(new string[]
			{
				"LogEvent6(play_session_first, player_id, " + id + ", total_play_sessions, 2, total_game_sessions, 0, total_game_sessions_per_play, 0, total_force_gauge_used, 0, total_play_session_time, " + time + ")",
				"EndFlurry()",
				"StartSession()",
			}, FlurryCalls(from));
			Assert.Equal(2, PlayerPrefs.GetInt("st_TotalPlaySessions"));
		}
	}

	// BriskGame.CheckIfFirstSessions: a session is one of the first while both the play-session and the
	// game-session counts are under 3. The counts a session reports are read from PlayerPrefs when it starts.
	[Fact]
	public void ASessionIsOneOfTheFirstOnlyWhileBothCountsAreUnderThree()
	{
		using (GameRun run = new GameRun(false))
		{
			run.ToMainMenu();
			string[] expected =
			{
				"play_session_first, player_id, {0}, total_play_sessions, 2, total_game_sessions, 2,",
				"play_session, player_id, {0}, total_play_sessions, 3, total_game_sessions, 2,",
				"play_session, player_id, {0}, total_play_sessions, 1, total_game_sessions, 3,",
			};
			int[,] stored = { { 1, 2 }, { 2, 2 }, { 0, 3 } };
			EngineHost.Pause(true);
			for (int i = 0; i < expected.Length; i++)
			{
				PlayerPrefs.SetInt("st_TotalPlaySessions", stored[i, 0]);
				PlayerPrefs.SetInt("st_TotalGameSessions", stored[i, 1]);
				EngineHost.Pause(false);
				int from = EngineHost.log.Count;
				EngineHost.Pause(true);
				Assert.StartsWith("LogEvent6(" + string.Format(expected[i], PlayerPrefs.GetString("UserUniqueID")), FlurryCalls(from)[0]);
			}
		}
	}
}
