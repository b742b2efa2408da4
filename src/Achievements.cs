/*
 * Keeps a single registry of achievements, fills it with a fixed catalogue, and feeds game events
 * to the achievements that listen for them. Reset builds three tables: one maps each trigger ID to
 * achievement IDs, and two map achievement IDs to Achievement objects. One of those two is for
 * achievements that can currently progress, the other for those that cannot. The Create helpers
 * build each Achievement with its Conditions, register it on a trigger, and then store it. At run
 * time, callers pass AchievementTriggerEventData to TriggerEvent, which sends each listed trigger
 * through HandleTrigger. HandleTrigger reaches only achievements in the progressing table, and
 * SetAchievementCanBeCompleted moves entries between the two tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Achievements
{
	#region AchievementTriggerEventData

	/// <summary>
	/// Carries one game event: the triggers it fires, a numeric value, a single name and an
	/// optional list of names, all handed unchanged to every listed trigger.
	/// </summary>
	public class AchievementTriggerEventData
	{
		public TriggerID[] triggerIDs;
		public float val;
		public string name;
		public List<string> nameList;
		
		/// <summary>
		/// The name list is copied into a new list, so later changes to the caller's list do not
		/// reach this event; a null list stays null and an empty list stays empty.
		/// </summary>
		public AchievementTriggerEventData(TriggerID[] inTriggerIDs, float inVal, string inName = "", List<string> inNameList = null)
		{
			triggerIDs = inTriggerIDs;
			val = inVal;
			name = inName;

			nameList = null;
			if (inNameList != null)
			{
				nameList = new List<string>(inNameList.Count);
				for (int i = 0; i < inNameList.Count; ++i)
				{
					nameList.Add(inNameList[i]);
				}
			}
		}
	}
	#endregion
	/// <summary>
	/// Keyed by the int value of a TriggerID, never the enum itself, because a boxed enum and a
	/// boxed int are not equal keys in a Hashtable; each value is a List&lt;int&gt; of achievement
	/// IDs.
	/// </summary>
	public Hashtable achievmentIDsForTriggers;
	/// <summary>
	/// Achievement ID to Achievement for entries that exist but get no triggers; HandleTrigger
	/// never looks in here.
	/// </summary>
	public Hashtable mLockedAchievements;
	/// <summary>
	/// Achievement ID to Achievement for entries that HandleTrigger evaluates; a given ID sits in
	/// at most one of these two tables.
	/// </summary>
	public Hashtable mUnlockedAchievements;
	/// <summary>
	/// IDs are appended in completion order when a finished achievement unlocks a target prefab;
	/// only Reset empties this list.
	/// </summary>
	public List<int> mAchievementUnlocksToDsplay;

	#region TriggerID
	
	/// <summary>
	/// The order only has to stay consistent within a run, since values are used as table keys and
	/// loop bounds.
	/// </summary>
	public enum TriggerID : int
	{
		eCombo,
		eComboTargets,
		eReportScore,
		eTargetTypeKillCountSession,
		eTargetTypeKillCountTotal,
		eGameOver,
		eLightKillsSession,
		eLightKillsTotal,
		eDarkKillsSession,
		eDarkKillsTotal,

		/// <summary>
		/// Not a real trigger but the count (10), used to size and seed the trigger table and to
		/// range-check IDs, so new triggers must be added above it.
		/// </summary>
		eNumTriggers
	};

	#endregion

	#region SINGLETON_PATTERN

	/// <summary>
	/// Created lazily by the instance getter; the lock stops two threads from each building one.
	/// </summary>
	private static Achievements g_instance = null; 
	private static readonly object padlock = new object();
	
	/// <summary>
	/// The first access to instance runs Reset, which queries AppSettings and StateMachine for
	/// every catalogue entry, so both must be ready by then.
	/// </summary>
	private Achievements()
	{
		Reset();
	}
	
	public static Achievements instance 
	{
		get 
		{
			lock (padlock) 
			{
				if (g_instance == null)
				{
					g_instance = new Achievements();
				}
				
				return g_instance;
			}
		}
	}
	#endregion
	/// <summary>
	/// Replaces every table rather than clearing it, which drops all progress and any pending
	/// display IDs; outside code that holds the old tables keeps stale copies.
	/// </summary>
	public void Reset()
	{ 
		mLockedAchievements = new Hashtable();
		mUnlockedAchievements = new Hashtable();
		mAchievementUnlocksToDsplay = new List<int>();
		achievmentIDsForTriggers = new Hashtable((int)TriggerID.eNumTriggers);

		// Every trigger is seeded with an empty list because AddTriggerForAchievement only
		// registers on keys that already exist.
		for (int i = 0; i < (int)(TriggerID.eNumTriggers); i++)
		{
			achievmentIDsForTriggers.Add(i, new List<int>());
		}

		#region Achievements
		CreateTargetTypeKillsAchievement(1424102, 1456292, "Tech Support", "Defeat 50 Battle Droids over all games played.", "Defeated 50 Battle Droids over all games played.", false, false, false, "battle_droid", 50, 5);//crc:1424102;canada:1456292
		CreateTargetTypeKillsAchievement(1424112, 1456302, "Tank Stopper", "Defeat 100 AAT Droids over all games played.", "Defeated 100 AAT Droids over all games played.", false, false, false, "aat_droid", 100, 5);//crc:1424112;canada:1456302
		CreateTargetTypeKillsAchievement(1308132, 1456312, "Star Protector", "Defeat 150 Droid Star Fighters over all games played.", "Defeated 150 Droid Star Fighters over all games played.", false, false, false, "droid_star_fighter", 150, 5);//crc:1308132;canada:1456312
		CreateTargetTypeKillsAchievement(1308142, 1456322, "Star Ruler", "Defeat 50 Naboo Star Fighters over all games played.", "Defeated 50 Naboo Star Fighters over all games played.", false, false, false, "naboo_starfighter", 50, 5);//crc:1308142;canada:1456322
		CreateTargetTypeKillsAchievement(1315512, 1456332, "Naboo Conquerer", "Defeat 100 Jar Jars over all games played.", "Defeated 100 Jar Jars over all games played.", false, false, false, "jarjar", 100, 5);//crc:1315512;canada:1456332
		CreateTargetTypeKillsAchievement(1315522, 1456342, "Maul Apprentice", "Defeat 150 Qui Gon over all games played.", "Defeated 150 Qui Gon over all games played.", false, false, false, "quigon", 150, 5);//crc:1315522;canada:1456342

		CreateSideOfForceKillsAchievement(1315542, 1456352, "Sith Recruit", "Defeat 500 Light Side enemies over all games played.", "Defeated 500 Light Side enemies.", false, false, 500, 5);//crc:1315542;canada:1456352
		CreateSideOfForceKillsAchievement(1315552, 1456362, "Sith Apprentice", "Defeat 1000 Light Side enemies over all games played.", "Defeated 1000 Light Side enemies.", false, false, 1000, 10);//crc:1315552;canada:1456362
		CreateSideOfForceKillsAchievement(1315562, 1456372, "Enraged Sith Apprentice", "Defeat 2000 Light Side enemies over all games played.", "Defeated 2000 Light Side enemies.", false, false, 2000, 15);//crc:1315562;canada:1456372
		CreateSideOfForceKillsAchievement(1315572, 1456382, "Sith Master", "Defeat 5000 Light Side enemies over all games played.", "Defeated 5000 Light Side enemies.", false, false, 5000, 20);//crc:1315572;canada:1456382
		CreateSideOfForceKillsAchievement(1315582, 1456392, "Sith Lord", "Defeat 10000 Light Side enemies over all games played.", "Defeated 10000 Light Side enemies.", false, false, 10000, 25);//crc:1315582;canada:1456392
		
		CreateSideOfForceKillsAchievement(1315592, 1456402, "Jedi Recruit", "Defeat 500 Dark Side enemies  over all games played.", "Defeated 500 Dark Side enemies.", true, false, 500, 5);//crc:1315592;canada:1456402
		CreateSideOfForceKillsAchievement(1315602, 1456412, "Jedi Initiate", "Defeat 1000 Dark Side enemies  over all games played.", "Defeated 1000 Dark Side enemies.", true, false, 1000, 10);//crc:1315602;canada:1456412
		CreateSideOfForceKillsAchievement(1315612, 1456422, "Jedi Padawan", "Defeat 2000 Dark Side enemies  over all games played.", "Defeated 2000 Dark Side enemies.", true, false, 2000, 15);//crc:1315612;canada:1456422
		CreateSideOfForceKillsAchievement(1315622, 1456432, "Jedi Knight", "Defeat 5000 Dark Side enemies  over all games played.", "Defeated 5000 Dark Side enemies.", true, false, 5000, 20);//crc:1315622;canada:1456432
		CreateSideOfForceKillsAchievement(1315632, 1456442, "Jedi Master", "Defeat 10000 Dark Side enemies  over all games played.", "Defeated 10000 Dark Side enemies.", true, false, 10000, 25);//crc:1315632;canada:1456442

		CreatePlaySessionPointsAchievement(1315642, 1456452, "Bragging Rights (rank1)", "Get 2000 points in a survival in one play session.", "Earned 500 points in survival.", 2000, 5, true, false);//crc:1315642;canada:1456452
		CreatePlaySessionPointsAchievement(1315652, 1456462, "Bragging Rights (rank2)", "Get 3000 points in a survival in one play session.", "Earned 500 points in survival.", 3000, 10, true, false);//crc:1315652;canada:1456462
		CreatePlaySessionPointsAchievement(1315662, 1456472, "Bragging Rights (rank3)", "Get 4000 points in a survival in one play session.", "Earned 500 points in survival.", 4000, 15, true, false);//crc:1315662;canada:1456472
		
		CreateComboCountAchievement(1308102, 1456262, "Combo Striker (rank 1)", "Strike 2 or more targets in a single strike, 25 times in a play session.", "Struck 2 or more targets in a single strike, 25 times in a play session.", 2, 25, 5);//crc:1308102 canada:1456262
		CreateComboCountAchievement(1308112, 1456272, "Combo Striker (rank 2)", "Strike 3 or more targets in a single strike, 20 times in a play session.", "Struck 3 or more targets in a single strike, 20 times in a play session.", 3, 20, 10);//crc:1308112 canada:1456272
		CreateComboCountAchievement(1308122, 1456282, "Combo Striker (rank 3)", "Strike 4 or more targets in a single strike, 13 times in a play session.", "Struck 4 or more targets in a single strike, 13 times in a play session.", 4, 13, 15);//crc:1308122 canada:1456282

		CreateDefeatInSingleStrikeAchievement(1423312, 1456482, "True Jedi", "Defeat Darth Vader, Darth Sidious and Jabba the Hut in a single strike.", "Defeated Darth Vader, Darth Sidious and Jabba the Hut in a single strike.", new List<string>() {"darth_vader", "darth_sidious", "jabba"}, 10);//crc:1423312;canada:1456482
		CreateDefeatInSingleStrikeAchievement(1423322, 1456492, "True Sith", "Defeat Luke Skywalker, Obi Wan and Qui Gon Jin in a single strike.", "Defeated Luke Skywalker, Obi Wan and Qui Gon Jin in a single strike.", new List<string>() {"luke", "obiwan", "quigon"}, 10);//crc:1423322;canada:1456492

		// These achievements use fixed IDs with no regional swap and are stored as not
		// progressing, so they stay inert until SetAchievementCanBeCompleted enables them.
		if (!AppSettings.Instance().IsCanada())
		{
			/*These achievements can only be planned for release the US*/
			CreateTimeModeSpecificTargetsToKillAchievement(1, "We are the 99%!", "While playing Dark Side, Time Trial, defeat 1 Naboo Starfighter and nothing else.", false, new List<string>() {"naboo_starfighter"}, new List<int>(){1});
			CreateTimeModeSpecificTargetsToKillAchievement(2, "Mace Master", "While playing Light Side Time Trial, defeat 1 Darth Sidious and 1 Battle Droid and nothing else.", false, new List<string>() {"darth_sidious", "battle_droid"}, new List<int>(){1, 1});
			CreateTimeModeSpecificTargetsToKillAchievement(3, "ATT Droid Striker", "While playing Light Side Time Trial, destroy only 3 ATT Droids and nothing else.", false, new List<string>() {"aat_droid"}, new List<int>(){3});
			
			CreateTimeModeSpecificTargetsToKillAchievement(4, "Force Circuit Breaker", "While playing Light Side Time Trial, defeat only 2 Battle Droid and 2 Droid Control Ships and nothing else.", false, new List<string>() {"battle_droid", "droid_control_ship"}, new List<int>(){2, 2});
			CreateTimeModeSpecificTargetsToKillAchievement(5, "Battle Droid Striker", "While playing Light Side Time Trial, strike 3 Battle Droids and nothing else.", false, new List<string>() {"battle_droid"}, new List<int>(){3});
			
			CreateTimeModeSpecificTargetsToKillAchievement(6, "Mauled", "While playing Dark Side Time Trial, destroy 1 Qui Gon and nothing else.", false, new List<string>() {"quigon"}, new List<int>(){1});
			CreateTimeModeSpecificTargetsToKillAchievement(7, "Sebulba's Revenge", "While playing Dark Side Time Trial, Destroy 2 Pod Racers and nothing else", false, new List<string>() {"anakins_pod_racer"}, new List<int>(){2});
			CreateTimeModeSpecificTargetsToKillAchievement(8, "Obi Wan Slayer", "While playing Dark Side Time Trial, defeat only 2 Obi Wans and nothing else.", false, new List<string>() {"obiwan"}, new List<int>(){2});
			
			CreateTimeModeSpecificTargetsToKillAchievement(9, "Amateur Jedi", "While playing the dark side time trial, destroy 1 Jar Jar and 1 Flash Speeder and nothing else", false, new List<string>() {"jarjar", "naboo_flash_speeder"}, new List<int>(){1, 1});
			CreateTimeModeSpecificTargetsToKillAchievement(10, "Chosen One", "While playing Light Side Time Trial, defeat only 2 Darth Sidious and nothing else.", false, new List<string>() {"darth_sidious"}, new List<int>(){2});
		
			CreateTimeModeSpecificTargetsToKillAchievement(12, "Who's your daddy?", "While playing Dark Side Time Trial, defeat only 1 Luke Skywalker and nothing else.", false, new List<string>() {"luke"}, new List<int>(){1});

			CreateTimeModeSpecificTargetsToKillAchievement(15, "Pimp my ride", "While playing Light Side Time Trial, destroy only 1 Darth Maul Speeder.", false, new List<string>() {"darth_maul_speeder"}, new List<int>(){1});
			CreateTimeModeSpecificTargetsToKillAchievement(16, "Anakin's Betrayal", "While playing Light Side Time Trial, Destroy 2 R2-D2 and nothing else.", false, new List<string>() {"r2d2"}, new List<int>(){2});
			CreateTimeModeSpecificTargetsToKillAchievement(17, "Jedi Newbie", "While playing Light Side Time Trial, defeat 1 Pod Racer and nothing else.", false, new List<string>() {"anakins_pod_racer"}, new List<int>(){1});
			CreateTimeModeSpecificTargetsToKillAchievement(18, "Fizzwell Addict", "While playing time trial, destroy 2 Fizzwell Bottles and don't destroy anything else.", false, new List<string>() {"briskbottle"}, new List<int>(){2});
			CreateTimeModeSpecificTargetsToKillAchievement(19, "Balancing Act", "While playing light side time trial, destroy 2 Darth Maul Speeders and don't destroy anything else.", false, new List<string>() {"darth_maul_speeder"}, new List<int>(){2});
			CreateTimeModeSpecificTargetsToKillAchievement(20, "True Jed", "While playing light side time trial, destroy 2 Droid Starfighters and don't destroy anything else.", false, new List<string>() {"droid_star_fighter"}, new List<int>(){2});
			CreateTimeModeSpecificTargetsToKillAchievement(21, "Jabba Hunter", "While playing light side time trial, destroy 2 Jabbas and don't destroy anything else.", false, new List<string>() {"jabba"}, new List<int>(){2});
			CreateTimeModeSpecificTargetsToKillAchievement(22, "Yoda Hunter", "While playing the dark side time trial, destroy only 2 Yoda's and don't destroy anything else.", false, new List<string>() {"yoda_non_boss"}, new List<int>(){2});
			CreateTimeModeSpecificTargetsToKillAchievement(23, "The Queen", "While playing the dark side time trial, destroy only 1 Naboo Royal Cruiser and don't destroy anything else.", false, new List<string>() {"naboo_royal"}, new List<int>(){1});
		}
		#endregion
	}
	
	/// <summary>
	/// Builds a one-shot achievement checked at game over; the same description is passed for both
	/// texts, and the complete flag decides whether progress starts at 1 or 0 with a target of 1.
	/// </summary>
	private void CreateTimeModeSpecificTargetsToKillAchievement(int ID, string name, string description, bool complete, List<string> targets, List<int> numKillCounts)
	{
		Achievement achievement = new Achievement(ID, name, description,
		                                          description, 1, (complete?1:0), Achievement.eMultiplierType.eConditionsMetIncrementOnce, 
		                                          10, false, false);
		// Condition 0 ties the achievement to the time mode.
		achievement.AddCondition(new Condition(0, Condition.eConditionType.eGameIsTimeMode, Condition.eCompareType.eEqualsLimit, Condition.eCompletionType.eReset,
		                                       0, string.Empty), false);
		// Target conditions are numbered from 1 in list order; for two targets they get IDs 1 and
		// 2, and the list condition below gets 3.
		int curConditionID = 1;
		// targets and numKillCounts are read in parallel by index, so numKillCounts needs at least
		// as many entries as targets.
		for (int i=0; i<targets.Count; i++)
		{
			achievement.AddCondition(new Condition(curConditionID++, 
			                                       Condition.eConditionType.eTargetKillList, Condition.eCompareType.eEqualsLimitAndName, Condition.eCompletionType.eReset,
			                                       numKillCounts[i], targets[i]), false);
		}
		// A final condition carries the whole target list with eNameListHasKey, alongside the
		// per-name counts above.
		achievement.AddCondition(new Condition(curConditionID++, 
		                                       Condition.eConditionType.eTargetKillList, Condition.eCompareType.eNameListHasKey, Condition.eCompletionType.eReset,
		                                       0, string.Empty, targets), false);
		AddTriggerForAchievement(achievement, TriggerID.eGameOver);
		
		// Stored as not progressing, unlike every other Create helper, which passes true.
		AddAchievement(achievement, false);
	}

	/// <summary>
	/// Counts qualifying combos: the condition compares each eCombo value with killCount, and the
	/// achievement's target is numTimesCount occurrences (25 for rank 1, with killCount 2).
	/// </summary>
	private void CreateComboCountAchievement(int ID, int CanadaID, string name, string preEarnedDescription, string earnedDescription, int killCount, int numTimesCount, int points)
	{
		// The swap has to happen before the unlocked check, so that the service query and the
		// table key use the same ID.
		if (AppSettings.Instance().IsCanada()) 
		{	// the canada build uses its own achievement IDs
			ID = CanadaID;
		}

		// Progress starts at numTimesCount when StateMachine already reports the ID as unlocked,
		// so an earned achievement is loaded as finished instead of restarting at 0.
		bool isComplete = StateMachine.MainInstance().OFIsAchievementUnlocked(ID);
		Achievement achievement = new Achievement(ID, name, preEarnedDescription,
		                                          earnedDescription, numTimesCount, (isComplete?numTimesCount:0), Achievement.eMultiplierType.eConditionsMetIncrementOnce, 
		                                          points, true, true);
		achievement.AddCondition(new Condition(0, Condition.eConditionType.eTriggerValue, Condition.eCompareType.eEqualsLimit, Condition.eCompletionType.eReset, killCount, string.Empty), false);
		AddTriggerForAchievement(achievement, TriggerID.eCombo);
		
		AddAchievement(achievement, true);
	}
	
	/// <summary>
	/// A single-step achievement that is fed by eReportScore and compares the reported value with
	/// sessionPoints using eGreaterThanEqualLimit.
	/// </summary>
	private void CreatePlaySessionPointsAchievement(int ID, int CanadaID, string name, string preEarnedDescription, string earnedDescription, int sessionPoints, int points, bool forceSurvival, bool forceTimeTrial)
	{
		if (AppSettings.Instance().IsCanada()) 
		{	// the canada build uses its own achievement IDs
			ID = CanadaID;
		}
		bool isComplete = StateMachine.MainInstance().OFIsAchievementUnlocked(ID);
		Achievement achievement = new Achievement(ID, name, preEarnedDescription,
		                                          earnedDescription, 1, (isComplete?1:0), Achievement.eMultiplierType.eConditionsMetIncrementOnce, 
		                                          points, false, true);
		achievement.AddCondition(new Condition(0, Condition.eConditionType.eTriggerValue, Condition.eCompareType.eGreaterThanEqualLimit, Condition.eCompletionType.eReset, sessionPoints, string.Empty), false);
		// forceTimeTrial wins if both flags are set, so at most one mode condition is added; calls
		// in Reset pass survival only.
		if (forceTimeTrial)
		{
			achievement.AddCondition(new Condition(0, Condition.eConditionType.eGameIsTimeMode, Condition.eCompareType.eEqualsLimit, Condition.eCompletionType.eReset,
			                                       0, string.Empty), false);
		} else if (forceSurvival)
		{
			achievement.AddCondition(new Condition(0, Condition.eConditionType.eGameIsSurvivalMode, Condition.eCompareType.eEqualsLimit, Condition.eCompletionType.eReset,
			                                       0, string.Empty), false);
		}
		AddTriggerForAchievement(achievement, TriggerID.eReportScore);
		
		AddAchievement(achievement, true);
	}
	/// <summary>
	/// A single-step achievement fed by eComboTargets: condition 0 requires time mode, and
	/// condition 1 compares the event's name list with targets using eEqualsNameList.
	/// </summary>
	private void CreateDefeatInSingleStrikeAchievement(int ID, int CanadaID, string name, string preEarnedDescription, string earnedDescription, List<string> targets, int points)
	{
		if (AppSettings.Instance().IsCanada()) 
		{	// the canada build uses its own achievement IDs
			ID = CanadaID;
		}
		bool isComplete = StateMachine.MainInstance().OFIsAchievementUnlocked(ID);
		Achievement achievement = new Achievement(ID, name, preEarnedDescription,
		                                          earnedDescription, 1, (isComplete?1:0), Achievement.eMultiplierType.eConditionsMetIncrementOnce, 
		                                          points, false, true);
		achievement.AddCondition(new Condition(0, Condition.eConditionType.eGameIsTimeMode, Condition.eCompareType.eEqualsLimit, Condition.eCompletionType.eReset,
		                                       0, string.Empty), false);
		achievement.AddCondition(new Condition(1, Condition.eConditionType.eNameList, Condition.eCompareType.eEqualsNameList, Condition.eCompletionType.eReset,
		                                       0, string.Empty, targets), false);
		
		AddTriggerForAchievement(achievement, TriggerID.eComboTargets);
		
		AddAchievement(achievement, true);
	}
	/// <summary>
	/// Public, unlike the other builders. isDark picks the dark-kill triggers and isSession picks
	/// the session or running-total variant; calls in Reset use only the total variant.
	/// </summary>
	public void CreateSideOfForceKillsAchievement(int ID, int CanadaID, string name, string preEarnedDescription, string earnedDescription, bool isDark, bool isSession, int numKills, int points)
	{
		if (AppSettings.Instance().IsCanada()) 
		{	// the canada build uses its own achievement IDs
			ID = CanadaID;
		}
		bool isComplete = StateMachine.MainInstance().OFIsAchievementUnlocked(ID);
		Achievement achievement = null;
		// The session variant finishes in one step once the trigger value reaches numKills, and
		// its condition uses eStayComplete.
		if (isSession)
		{
			achievement = new Achievement(ID, name, preEarnedDescription,
			                              earnedDescription, 1, (isComplete?1:0), Achievement.eMultiplierType.eConditionsMetIncrementOnce, 
			                              points, false, true);
			achievement.AddCondition(new Condition(0, Condition.eConditionType.eTriggerValue, Condition.eCompareType.eGreaterThanEqualLimit, Condition.eCompletionType.eStayComplete, numKills, string.Empty), false);
			if (isDark)
				AddTriggerForAchievement(achievement, TriggerID.eDarkKillsSession);
			else
				AddTriggerForAchievement(achievement, TriggerID.eLightKillsSession);
		} else {
			// The total variant has no condition: the target is numKills and eEqualTriggerValue
			// takes progress from the trigger value. For example, Sith Recruit needs 500, and it
			// starts at 500 if it was already unlocked.
			achievement = new Achievement(ID, name, preEarnedDescription,
			                              earnedDescription, numKills, (isComplete?numKills:0), Achievement.eMultiplierType.eEqualTriggerValue, 
			                              points, false, true);
			if (isDark)
				AddTriggerForAchievement(achievement, TriggerID.eDarkKillsTotal);
			else
				AddTriggerForAchievement(achievement, TriggerID.eLightKillsTotal);
		}
		AddAchievement(achievement, true);
	}
	
	/// <summary>
	/// Builds a per-target kill achievement keyed by the target name. Calls in Reset pass false for
	/// isSession, forceSurvival and forceTimeTrial, so only the total branch with no mode condition
	/// is used there.
	/// </summary>
	private void CreateTargetTypeKillsAchievement(int ID, int CanadaID, string name, string preEarnedDescription, string earnedDescription, bool isSession, bool forceSurvival, bool forceTimeTrial, string target, int numKills, int points)
	{
		if (AppSettings.Instance().IsCanada()) 
		{	// the canada build uses its own achievement IDs
			ID = CanadaID;
		}
		bool isComplete = StateMachine.MainInstance().OFIsAchievementUnlocked(ID);
		Achievement achievement = null;
		if (isSession)
		{
			achievement = new Achievement(ID, name, preEarnedDescription,
			                              earnedDescription, 1, (isComplete?1:0), Achievement.eMultiplierType.eConditionsMetIncrementOnce, 
			                              points, false, true);
			// Only this condition is added with true as the second argument; every other
			// AddCondition call in this class passes false.
			achievement.AddCondition(new Condition(0, Condition.eConditionType.eTriggerValueAndName, Condition.eCompareType.eGreaterThanEqualLimit, Condition.eCompletionType.eStayComplete, numKills, target), true);
			AddTriggerForAchievement(achievement, TriggerID.eTargetTypeKillCountSession);
		} else {
			achievement = new Achievement(ID, name, preEarnedDescription,
			                              earnedDescription, numKills, (isComplete?numKills:0), Achievement.eMultiplierType.eEqualTriggerValue, 
			                              points, false, true);
			// In the total branch the limit comes from the achievement's numKills target, and the
			// condition only carries the target name.
			achievement.AddCondition(new Condition(0, Condition.eConditionType.eTriggerValueAndName, Condition.eCompareType.eGreaterThanEqualLimit, Condition.eCompletionType.eReset, 0, target), false);
			AddTriggerForAchievement(achievement, TriggerID.eTargetTypeKillCountTotal);
		}
		// forceTimeTrial takes precedence over forceSurvival, so at most one mode condition is
		// added.
		if (forceTimeTrial)
		{
			achievement.AddCondition(new Condition(0, Condition.eConditionType.eGameIsTimeMode, Condition.eCompareType.eEqualsLimit, Condition.eCompletionType.eReset,
			                                       0, string.Empty), false);
		} else if (forceSurvival)
		{
			achievement.AddCondition(new Condition(0, Condition.eConditionType.eGameIsSurvivalMode, Condition.eCompareType.eEqualsLimit, Condition.eCompletionType.eReset,
			                                       0, string.Empty), false);
		}
		
		AddAchievement(achievement, true);
	}
	
	/// <summary>
	/// Both tables are reset, so achievements that cannot progress yet are also reset. Completed
	/// entries and those without ResetOnGameModeStart keep their state, and the tables are only
	/// read, so enumeration is not disturbed.
	/// </summary>
	public void ResetAchievementsForGameMode()
	{
		Achievement curAchievement = null;
		foreach(DictionaryEntry entry in mLockedAchievements)
		{
			curAchievement = (Achievement)entry.Value;
			if (curAchievement != null && !curAchievement.IsAchievementComplete() && curAchievement.ResetOnGameModeStart)
			{
				curAchievement.Reset();
			}
		}
		foreach(DictionaryEntry entry in mUnlockedAchievements)
		{
			curAchievement = (Achievement)entry.Value;
			if (curAchievement != null && !curAchievement.IsAchievementComplete() && curAchievement.ResetOnGameModeStart)
			{
				curAchievement.Reset();
			}
		}
	}
	
	/// <summary>
	/// An achievement is evaluated only when its ID is in the progressing table and it is not yet
	/// complete; finished ones are skipped without being called.
	/// </summary>
	private void HandleTrigger(TriggerID triggerID, float val, string name, List<string> nameList)
	{
		if (!achievmentIDsForTriggers.ContainsKey((int)triggerID))
			return;
		
		List<int> achievementIDsForTrigger = (List<int>)achievmentIDsForTriggers[(int)triggerID];
		// Tracks IDs already seen in this call, so an ID listed twice for the same trigger is
		// evaluated once per event.
		List<int> handledIDs = new List<int>();
		for (int i=0; i<achievementIDsForTrigger.Count; i++)
		{
			if (!mUnlockedAchievements.ContainsKey(achievementIDsForTrigger[i]) || handledIDs.Contains(achievementIDsForTrigger[i]))
				continue;
			
			Achievement currentAchievement = (Achievement)mUnlockedAchievements[achievementIDsForTrigger[i]];
			if (currentAchievement == null)
				continue;
			
			if (!currentAchievement.IsAchievementComplete())
			{
				// A true return is taken as completion on this event; only then are the log and
				// the prefab unlock run, so each achievement runs them at most once while it stays
				// complete.
				if (currentAchievement.AchievementTriggered(val, name, nameList))
				{
					Debug.Log((currentAchievement.IsOF_GC_Achievement ? "OF_GC " : "UNLOCK ") + "ACHIEVEMENT COMPLETED: ID: " + currentAchievement.NumericalID + " NAME: " + currentAchievement.Name);
					if (currentAchievement.PrefabToUnlock != null)
					{
						// The target unlock, the queued display ID and the save happen together,
						// so the saved unlock state includes this target before any more events
						// arrive.
						TargetUnlockManager.Instance.SetTargetPermanentUnlocked(currentAchievement.PrefabToUnlock);
						mAchievementUnlocksToDsplay.Add(currentAchievement.NumericalID);
						TargetUnlockManager.Instance.SaveUserUnlockProperties();
					}
				}
			}
			handledIDs.Add(achievementIDsForTrigger[i]);
		}
	}

	/// <summary>
	/// Looks in the progressing table first and then the other one; returns null when the ID is in
	/// neither.
	/// </summary>
	public Achievement GetAchievementWithID(int achievementID)
	{
		Achievement outAchievement = null;
		if (mUnlockedAchievements.ContainsKey(achievementID))
		{
			outAchievement = (Achievement)mUnlockedAchievements[achievementID];
		}
		else if (mLockedAchievements.ContainsKey(achievementID))
		{
			outAchievement = (Achievement)mLockedAchievements[achievementID];
		}
		return outAchievement;
	}
	
	/// <summary>
	/// Ignores null achievements, out-of-range triggers and repeat registrations. Registration is
	/// by NumericalID alone, so an achievement only gets events once AddAchievement has stored it
	/// under that ID.
	/// </summary>
	public void AddTriggerForAchievement(Achievement achievement, TriggerID triggerID)
	{
		if (achievement != null && (int)triggerID >= 0 && (int)triggerID < (int)TriggerID.eNumTriggers && achievmentIDsForTriggers.ContainsKey((int)triggerID))
		{
			List<int> achievementIDsForTrigger = (List<int>)achievmentIDsForTriggers[(int)triggerID];
			if (!achievementIDsForTrigger.Contains(achievement.NumericalID))
				achievementIDsForTrigger.Add(achievement.NumericalID);
		}
	}
	/// <summary>
	/// The first achievement stored under an ID wins and later ones are silently dropped, but a
	/// later one's trigger registrations still point at that ID and so feed the first one.
	/// </summary>
	public void AddAchievement(Achievement achievement, bool isUnlocked)
	{
		if (achievement == null || mLockedAchievements.ContainsKey(achievement.NumericalID) || mUnlockedAchievements.ContainsKey(achievement.NumericalID))
			return;
		
		if (isUnlocked)
			mUnlockedAchievements.Add(achievement.NumericalID, achievement);
		else
			mLockedAchievements.Add(achievement.NumericalID, achievement);
	}
	
	
	/// <summary>
	/// Moves an achievement between the two tables; nothing happens if it is already in the
	/// requested table or is unknown, so the one-table-per-ID rule holds.
	/// </summary>
	public void SetAchievementCanBeCompleted(int achievementID, bool canBeCompleted)
	{
		if (!canBeCompleted)
		{
			if (mUnlockedAchievements.ContainsKey(achievementID))
			{
				Achievement achievement = (Achievement)mUnlockedAchievements[achievementID];
				mUnlockedAchievements.Remove(achievementID);
				mLockedAchievements.Add(achievementID, achievement);
			}
		} else {
			if (mLockedAchievements.ContainsKey(achievementID))
			{
				Achievement achievement = (Achievement)mLockedAchievements[achievementID];
				mLockedAchievements.Remove(achievementID);
				mUnlockedAchievements.Add(achievementID, achievement);
			}
		}
	}
	
	/// <summary>
	/// Overwrites the earned description on whichever table holds the ID; a null text or an unknown
	/// ID leaves everything as it was.
	/// </summary>
	public void SetUnlockedText(int achievementID, string text)
	{
		if (text == null)
			return;
		
		Achievement currentAchievement = null;
		if (mUnlockedAchievements.Contains(achievementID))
		{
			currentAchievement = (Achievement)mUnlockedAchievements[achievementID];
		} else if (mLockedAchievements.ContainsKey(achievementID))
		{
			currentAchievement = (Achievement)mLockedAchievements[achievementID];
		}
		if (currentAchievement != null)
			currentAchievement.EarnedDescription = text;
	}
	
	/// <summary>
	/// Sets the prefab that completion will unlock and syncs the completion state from
	/// TargetUnlockManager: a prefab that is already unlocked marks the achievement complete, so
	/// HandleTrigger will skip it.
	/// </summary>
	public void SetAchievementPrefabToUnlock(int achievementID, string prefabName)
	{
		if (prefabName == null)
			return;
		
		Achievement currentAchievement = null;
		if (mUnlockedAchievements.Contains(achievementID))
		{
			currentAchievement = (Achievement)mUnlockedAchievements[achievementID];
		} else if (mLockedAchievements.ContainsKey(achievementID))
		{
			currentAchievement = (Achievement)mLockedAchievements[achievementID];
		}
		if (currentAchievement != null)
		{
			currentAchievement.PrefabToUnlock =  prefabName;
			if (currentAchievement.PrefabToUnlock != null)
			{
				currentAchievement.SetIsComplete(!TargetUnlockManager.Instance.IsTargetLockedWithPrefab(currentAchievement.PrefabToUnlock));
			}
		}
	}
	
	/// <summary>
	/// Sends one event to each listed trigger in array order with the same value and names; a null
	/// event is ignored.
	/// </summary>
	public void TriggerEvent(AchievementTriggerEventData data)
	{
		if (data == null)
			return;
		
		for (int i=0; i<data.triggerIDs.Length; i++)
		{
			HandleTrigger(data.triggerIDs[i], data.val, data.name, data.nameList);
		}
	}
}
