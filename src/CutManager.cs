/*
 * Tracks lightsaber cuts and kills during play. It scores kills, groups quick kills into combos,
 * feeds the force gauge and gathers stats for achievements. The state machine delivers "cut" and
 * "target_reached_out_of_bounds" events to OnEvent. Update closes a combo once no kill has come
 * within the allowed gap. RegisterCombo then looks up the combo tier tables that Reset builds from
 * the pooled "CutData01" editor data. Combo text and orb objects come from GameFactory and go back
 * to it when their callbacks fire. Reset clears all per-game state, and ReportEndOfGameStats adds
 * the session counts to totals kept in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CutManager: ISMEventDelegate 
{
	#region fields
	#region file fields
	/// <summary>
	/// These tier tables are indexed by combo size minus minComboToRegister. Reset gives them all
	/// the same length.
	/// </summary>
	private int maxComboToRegister;
	private int minComboToRegister;
	/// <summary>
	/// How many combos of each size were registered, indexed the same way as the tables above.
	/// </summary>
	private int[] combos;
	private int[] comboAdditionalPoints;
	private float[] comboCharge;
	private string[] comboPfxNames;
	private float comboMaxTimeBetweenCut;
	#endregion
	
	#region state fields
	/// <summary>
	/// Time since the last kill. It is reset on every kill and grows in Update.
	/// </summary>
	private float timeSinceLastCut;
	private int cutsInCurrentCombo;
	
	private int numDarkSideKills;
	private int numLightSideKills;
	private int numAccidentalKills;

	#endregion
	
	#region data fields
	/// <summary>
	/// Per body part, indexed like bodyParts: total cuts, the longest run of consecutive cuts, and
	/// the current run.
	/// </summary>
	private int[] bodyPartCutTotals;
	private int[] bodyPartPartCutChainTotals;
	
	private int[] bodyPartPartCutCurrentChains; 
	private static string[] bodyParts = new string[] {"head", "L_arm", "R_arm", "L_leg", "R_leg", "torso", "waist", "weapon"};
	
	public ForceGauge forceGauge;
	#endregion
	
	#region object fields
	private MTools.MArray comboTexts;
	#endregion
	
	#region combo point text fields
	/// <summary>
	/// Positions and names of targets killed since the last combo closed. RegisterCombo uses them
	/// for text placement, orbs and achievements, then clears them.
	/// </summary>
	private List<Vector3> targetPositions;
	private List<string> targetNames; 
	#endregion
	
	#region orb to gauge fields
	private ParticleEmitter orbToGaugeEmitter;
	#endregion
	
	// map recording target kills for this mode
	public Hashtable numTargetsKilledForType;
	public Hashtable numTargetsMissedForType;
	
	#endregion
	
	#region constructor
	/// <summary>
	/// Registers for events before Reset runs, so cut events reach OnEvent from the start. Reset
	/// builds the gauge and combo tables.
	/// </summary>
	public CutManager()
	{
		StateMachine.MainInstance().RegisterEventDelegate("CutManager", this, new string[] {"target_reached_out_of_bounds", "cut"});
		
		Reset();
	}
	#endregion
	
	#region ISMEventDelegate
	/// <summary>
	/// All three delivery paths go through OnEvent, which always returns false.
	/// </summary>
	bool ISMEventDelegate.OnPost(SMEvent ev)
	{
		return OnEvent(ev);
	}
	
	bool ISMEventDelegate.OnPostedEvent(SMEvent ev)
	{
		return OnEvent(ev);
	}

	bool ISMEventDelegate.OnBroadcaseEvent(SMEvent ev)
	{
		return OnEvent(ev);
	}
	#endregion
	
	#region properties
	public int NumDarkSideKills
	{
		get { return this.numDarkSideKills; }
	}
	
	public int NumLightSideKills
	{
		get { return this.numLightSideKills; }
	}
	#endregion
	
	#region public methods
	/// <summary>
	/// Gets the manager ready for a new game. It returns active combo texts to the pool, shuts down
	/// any old gauge, and builds a new gauge and new combo tables from the pooled cut data. If
	/// there is no data, or the data has no combo entries, the tables stay empty and RegisterCombo
	/// never registers a combo.
	/// </summary>
	public void Reset()
	{
		this.minComboToRegister = 0;
		this.maxComboToRegister = 0;
		this.comboMaxTimeBetweenCut = 0.25f;
		this.timeSinceLastCut = 0;
		this.cutsInCurrentCombo = this.numDarkSideKills = this.numLightSideKills = 0;
		
		this.bodyPartCutTotals = new int[bodyParts.Length];
		this.bodyPartPartCutChainTotals = new int[bodyParts.Length];
		this.bodyPartPartCutCurrentChains = new int[bodyParts.Length];
		
		this.targetPositions = new List<Vector3>();
		this.targetNames = new List<string>();
		numTargetsKilledForType = new Hashtable();
		numTargetsMissedForType = new Hashtable();
		
		
		if(this.comboTexts != null)
		{
			// Each text goes back to the pool before the array is cleared, so none are lost from
			// the pool.
			while(comboTexts.count() > 0)
			{
				ComboText comboText = (ComboText)this.comboTexts.objectAtIndex(0);
				this.comboTexts.removeObjectAtIndex(0);
				GameFactory.Instance.ReturnObject(comboText, GameFactoryBaseObj.GameFactoryObjIDs.eComboText, comboText.gameObject.name);	
			}			
			this.comboTexts.fullClear();
		}
		else
		{
			this.comboTexts = new MTools.MArray();
		}
		
		CutEditorData data = (CutEditorData)GameFactory.Instance.
				GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eCutEditorData, "CutData01");
		
		if(this.forceGauge != null)
		{
			this.forceGauge.ShutDown();
		}
		
		if(data == null)
		{
			this.combos = new int[0];
			this.comboAdditionalPoints = new int[0];
			this.comboCharge = new float[0];
			this.comboPfxNames = new string[0];
			// This gauge is built without editor data.
			this.forceGauge = new ForceGauge();
			return;			
		}
		
		this.forceGauge = new ForceGauge(data.forceGaugeEditorData);
		
		if(data.cutComboEditorDatas.Length > 0)
		{
			// These sentinels are then narrowed by the loop below to the smallest and largest
			// numKillsForCombo.
			this.minComboToRegister = int.MaxValue;
			this.maxComboToRegister = int.MinValue;
		}
		else
		{
			this.combos = new int[0];
			this.comboAdditionalPoints = new int[0];
			this.comboPfxNames = new string[0];
			this.comboCharge = new float[0];
			GameFactory.Instance.ReturnObject(data, GameFactoryBaseObj.GameFactoryObjIDs.eCutEditorData, data.Name);
			return;
		}
		
		for(int i = 0; i < data.cutComboEditorDatas.Length; i++)
		{
			if(this.minComboToRegister > data.cutComboEditorDatas[i].numKillsForCombo)
			{
				this.minComboToRegister = data.cutComboEditorDatas[i].numKillsForCombo;
			}
			
			if(this.maxComboToRegister < data.cutComboEditorDatas[i].numKillsForCombo)
			{
				this.maxComboToRegister = data.cutComboEditorDatas[i].numKillsForCombo;
			}
		}
		
		// There is one slot for every combo size from min to max. For example, entries for 3 and 5
		// kills give 3 slots, for sizes 3, 4 and 5.
		this.combos = new int[maxComboToRegister - minComboToRegister + 1];
		this.comboAdditionalPoints = new int[maxComboToRegister - minComboToRegister + 1];
		this.comboCharge = new float[maxComboToRegister - minComboToRegister + 1];
		this.comboPfxNames = new string[maxComboToRegister - minComboToRegister + 1];
		
		for(int i = 0; i < this.comboAdditionalPoints.Length; i++)
		{
			// Picks the entry with this exact kill count. Failing that, it keeps the entry with
			// the largest count below this size among entries after the first, falling back to
			// entry 0. With entries {3, 5}, sizes 3 and 4 both use entry 0 and size 5 uses entry
			// 1.
			int numCutsInCombo = this.minComboToRegister + i;
			
			int entryIndex = 0;
			for(int j = 1; j < data.cutComboEditorDatas.Length; j++)
			{
				if(data.cutComboEditorDatas[j].numKillsForCombo == numCutsInCombo)
				{
					entryIndex = j;
					break;
				}
				else if(data.cutComboEditorDatas[j].numKillsForCombo < numCutsInCombo &&
						data.cutComboEditorDatas[j].numKillsForCombo > data.cutComboEditorDatas[entryIndex].numKillsForCombo)
				{
					entryIndex = j;
				}
				
			}
			
			this.comboAdditionalPoints[i] = data.cutComboEditorDatas[entryIndex].additionPoints;
			this.comboPfxNames[i] = data.cutComboEditorDatas[entryIndex].pfxName;
			this.comboCharge[i] = data.cutComboEditorDatas[entryIndex].forceCharge;
		}
		
		// The data object is handed back to the factory once its values have been copied.
		GameFactory.Instance.ReturnObject(data, 
			GameFactoryBaseObj.GameFactoryObjIDs.eCutEditorData, data.Name);
	}
	
	/// <summary>
	/// Counts every registered combo of every size.
	/// </summary>
	public int GetTotalCombos()
	{
		int total = 0;
		
		for(int i = 0; i < this.combos.Length; i++)
		{
			total += this.combos[i];
		}
		
		return total;		
	}
	
	public void Update(float dt)
	{
		this.timeSinceLastCut += dt;
		
		// A combo closes only when it has at least one cut and more than comboMaxTimeBetweenCut
		// (0.25 s after Reset) has passed since the last kill.
		if(this.timeSinceLastCut > this.comboMaxTimeBetweenCut && 
			this.cutsInCurrentCombo > 0)
		{
			this.RegisterCombo();
		}
		
		this.forceGauge.Update(dt);
	}
	
	/// <summary>
	/// Handles one cut event. Body-part stats count every cut, but only kills restart the combo
	/// timer. Kills of opposite-side or neutral targets extend the combo and score the target's
	/// points times the gauge multiplier. Kills of the player's own side cost 100 points and notify
	/// the gauge.
	/// </summary>
	private void HandleCut(CutEventData data)
	{
		if ( data == null ) {
			return;
		}
		
		UpdateBodyPartCuts(data);
		
		if(!data.isKill)
		{
			return;
		}

		
		
		// The timer is reset before the null-target check, so a kill with no target still keeps
		// the combo window open.
		this.timeSinceLastCut = 0.0f;
		
		if ( data.target == null ) {
			return;
		}
		
		if ( data.target.fillGauge )
		{
			// A single-position list makes CreateOrbs send one orb carrying a full gauge's charge.
			List<Vector3> targetCenters = new List<Vector3>(1);
			
			targetCenters.Add(data.target.transform.position);
			
			this.CreateOrbs(targetCenters, this.forceGauge.GetChargeAtFull());
		}
		
		// record target kill stats for this mode
		if(!numTargetsKilledForType.Contains(data.target.name))
		{
			numTargetsKilledForType[data.target.name] = 1;
		}
		else
		{	
			numTargetsKilledForType[data.target.name]=((int)numTargetsKilledForType[data.target.name] + 1);
		}
		
		// Only neutral or opposite-side kills (any kill with no game mode) extend the combo.
		// Killing your own side costs 100 points instead. Boss kills score elsewhere.
		if(data.target.isNeutral || GameMode.CurrentGame == null || data.target.isDark != GameMode.CurrentGame.isDark)
		{
			this.cutsInCurrentCombo++;
			
			if(!data.target.isBoss)
			{
				BriskGame.Instance.AddScore((int)(data.target.ScorePoints * this.forceGauge.GetCurrentMultiplier()), true, !this.forceGauge.IsInSlowMo);
				
				// In slow motion the floating multiplier text shows the same scaled score that was
				// just added.
				if(this.forceGauge.IsInSlowMo)
				{
					this.CreateMultiplierText(this.forceGauge.GetCurrentMultiplier(), data.target.transform.position, (int)(data.target.ScorePoints * this.forceGauge.GetCurrentMultiplier()));
				}
			}
		}
		else
		{
			BriskGame.Instance.AddScore(-100, true, true);
		}
		
		
		
		// Every killed target is recorded, including own-side kills that did not extend the combo.
		this.targetPositions.Add(data.target.transform.position);
		this.targetNames.Add(data.target.name);
		
		if(!data.target.isNeutral)
		{			
			if(data.target.isDark)
			{
				this.numDarkSideKills++;
				BriskGame.Instance.totalDarkKills++;
			}
			else
			{
				this.numLightSideKills++;
				BriskGame.Instance.totalLightKills++;
			}
			
			// Without a game mode no kill counts as accidental, because there is no player side to
			// compare against.
			if(GameMode.CurrentGame == null)
			{
				return;
			}
			
			if(data.target.isDark == GameMode.CurrentGame.isDark)
			{
				this.numAccidentalKills++;
				BriskGame.Instance.totalAccidentalKills++;
				
				this.forceGauge.HandleFriendlyKill();
			}
		}
	}
	
	/// <summary>
	/// Counts the two body parts hit by a cut and keeps the run of consecutive cuts per part. Each
	/// part hit now extends its run. Every other part's run is compared to its best, then reset to
	/// 0. For example, head, head, then arm leaves the head's best run at 2. If both parts are the
	/// same part, it counts twice.
	/// </summary>
	private void UpdateBodyPartCuts(CutEventData data)
	{
		if ( data == null || data.bodyPart1 == null || data.bodyPart2 == null ) {
			return;
		}
		
		string name1 = TargetModel.GetBodyPartName(data.bodyPart1);
		string name2 = TargetModel.GetBodyPartName(data.bodyPart2);
		
		int index1 = this.IndexForBodyPart(name1);
		int index2 = this.IndexForBodyPart(name2);
		
		if(index1 != -1 )
			this.bodyPartCutTotals[index1]++;
		if(index2 != -1)
			this.bodyPartCutTotals[index2]++;
		
		for(int i = 0; i < this.bodyPartPartCutCurrentChains.Length; i++)
		{
			if(i == index1 || i == index2)
			{
				if(i == index1)
				{
					this.bodyPartPartCutCurrentChains[index1]++;
				}
				
				if(i == index2)
				{
					this.bodyPartPartCutCurrentChains[index2]++;
				}
			}
			else
			{
				if(this.bodyPartPartCutCurrentChains[i] > this.bodyPartPartCutChainTotals[i])
				{
					this.bodyPartPartCutChainTotals[i] = this.bodyPartPartCutCurrentChains[i];
				}
				
				this.bodyPartPartCutCurrentChains[i] = 0;
			}
		}
	}
	
	/// <summary>
	/// Returns the position in bodyParts, or -1 for a name not in the list. Callers skip -1.
	/// </summary>
	private int IndexForBodyPart(string name)
	{
		for(int i = 0; i < CutManager.bodyParts.Length; i++)
		{
			if(name.Equals(CutManager.bodyParts[i]))
			{
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Closes the current combo. If it reached minComboToRegister, it records the combo size and
	/// fires the tutorial and achievement events. It also shows the combo text and sends orbs worth
	/// that tier's charge, unless the game is in slow motion or boss mode. Otherwise it tells the
	/// gauge about a non-combo kill. Bonus points come from the clamped tier in both cases, then
	/// the combo state is cleared.
	/// </summary>
	private void RegisterCombo()
	{
		StateMachine sm = StateMachine.MainInstance();
		
		int index = 0;
		
		if(this.cutsInCurrentCombo >= this.minComboToRegister && 
			this.combos.Length > 0)
		{
			// Sizes above the largest tier use the last slot. For example, with min 3 and 3 slots,
			// a 7-kill combo maps to index 4, clamped to 2.
			index = this.cutsInCurrentCombo - this.minComboToRegister;
			
			if(index >= this.combos.Length)
			{
				index = this.combos.Length - 1;
			}
			if(index >= 0)
			{
				this.combos[index]++;
			}

			SMEvent tutorialTriggerEvent = sm.CreateEvent("tutorial_trigger", TutorialManager.TutorialTriggerIDs.eCutCombo);
			sm.PostEvent(tutorialTriggerEvent, "Tutorial");
			
			// Achievement listener for Fast Work inboth levels and Marksmen achievements
			Achievements.TriggerID[] ids = new Achievements.TriggerID[1]{Achievements.TriggerID.eCombo};
			Achievements.instance.TriggerEvent(new Achievements.AchievementTriggerEventData(ids, cutsInCurrentCombo, string.Empty, null));
			
			ids = new Achievements.TriggerID[1]{Achievements.TriggerID.eComboTargets};
			Achievements.instance.TriggerEvent(new Achievements.AchievementTriggerEventData(ids, 0, string.Empty, targetNames));
	
			this.CreateComboText(this.cutsInCurrentCombo, this.targetPositions[this.targetPositions.Count-1], true);
			
			if(!this.forceGauge.IsInSlowMo && 
				GameMode.CurrentGame.bossManager.IsInBossMode == false)
			{
				this.CreateOrbs(this.targetPositions, this.comboCharge[index]);
			}
		}
		else
		{
			this.forceGauge.HandleNonComboKill();
		}
		
		// This is recomputed because the combo branch may have been skipped. A combo below the
		// minimum gives a negative index, so no bonus is added.
		index = this.cutsInCurrentCombo - this.minComboToRegister;
		
		if(index >= this.comboAdditionalPoints.Length)
		{
			index = this.comboAdditionalPoints.Length - 1;
		}
		
		if(index >= 0)
		{	
			BriskGame.Instance.AddScore((int)(this.comboAdditionalPoints[index] * this.forceGauge.GetCurrentMultiplier()), true, true);
		}
		
		this.cutsInCurrentCombo = 0;
		this.targetPositions.Clear();
		this.targetNames.Clear();
	}
	
    /// <summary>
    /// Called by a finished combo text. Texts marked GoToScore add their stored Data value to the
    /// score. Every text is then removed from the active list and returned to the pool.
    /// </summary>
    public void ComboTextDoneCallback(ComboText comboText)
    {
        if (comboText.GoToScore)
        {
            BriskGame.Instance.AddScore((int)comboText.Data, false, true);
			AudioManager.Play("Bonus_count_up_loop");
        }

        this.comboTexts.removeObject(comboText);
        GameFactory.Instance.ReturnObject(comboText, GameFactoryBaseObj.GameFactoryObjIDs.eComboText, comboText.gameObject.name);
    }

	/// <summary>
	/// Shows a combo text at the last target's position. With the dark hilt and no combo audio
	/// already playing, there is about a 75% chance it plays the dark saber clip instead and skips
	/// the text, but only if that clip is not already playing.
	/// </summary>
	private void CreateComboText(int numCutsInCombo, Vector3 targetPos, bool enableVoiceText)
	{
		// if an instance of a voice text audio clip is playing, and the player 
		// cuts someone, this prevents the voice text from stopping.  
		bool comboTextPlaying = this.IsComboTextAudioPlaying();
		
		// haxor alert: playing a canned audio sample for the dark saber 
		// special combo text, talking like an announce for 3 or more same-side targets. 
		LightSaber currentSaber = LightSaber.Instance;
		if ( !comboTextPlaying && currentSaber != null && currentSaber.CurrentHilt == "Dark_Hilt" )
		{
			if ( Random.Range( 0f, 1f) > 0.25f )
			{
				int n = 0;
				if ( AudioManager.GetNumClipsPlayingForSound("DarkSaberCombo", ref n) )
				{
					if ( n <= 0 )
					{
						AudioManager.Play("DarkSaberCombo");
						return;
					}
				}
			}
		}

		// The pool may be empty, in which case no text is shown.
		ComboText comboText = (ComboText)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eComboText, "Random");

		if(comboText == null)
		{
			return;
		}
		
		if(enableVoiceText)
		{
			// The voice line is kept only for combos of 4 or more, when no other combo text clip
			// is playing and its own clip actually starts.
			if((numCutsInCombo < 4) || (comboTextPlaying) || (AudioManager.Play(comboText.audioFileNameToPlay) == null))
                enableVoiceText = false;
	
		}
		
		comboTexts.addObject(comboText);

		comboText.cutManager = this;
		// Height from center of target.
		comboText.Prepare(targetPos, false, enableVoiceText, true, false);		
	}
	
	/// <summary>
	/// Shows "X" and the multiplier over a slow-motion kill. Its score is kept in Data for
	/// ComboTextDoneCallback. If no pooled text is available, the score is added right away.
	/// </summary>
	public void CreateMultiplierText(float multiplier, Vector3 targetPos, int score)
	{	
		ComboText multiplierText = (ComboText)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eComboText, "Random");
		
		if(multiplierText == null)
		{
			BriskGame.Instance.AddScore(score, false, true);
			return;
		}
		
		multiplierText.multiplierText.Text = "X" + multiplier;
		
		comboTexts.addObject(multiplierText);

		multiplierText.cutManager = this;
		// Height from center of target.
		multiplierText.Prepare(targetPos, true, false, false, true);	
		
		multiplierText.Data = score;
	}
	
	/// <summary>
	/// The boss score runs from MinScorePoints up, scaled by the share of time left and by the
	/// multiplier. During a toss the multiplier is the gauge's maximum. For example, min 100, max
	/// 500, half the time left and multiplier 2 give 100 + 400 × 0.5 × 2 = 500. Negative results
	/// become 0.
	/// </summary>
	public void CreateBossPointText(Target boss, float percentTimeLeft)
	{
		if(boss == null)
		{
			return;
		}
		
		percentTimeLeft = Mathf.Clamp01(percentTimeLeft);
		
		float multipler = LightSaber.Instance.IsInToss() ? forceGauge.GetMaxMultiplier() : forceGauge.GetCurrentMultiplier();
		
		int bonusPoints = boss.MinScorePoints + (int)((boss.ScorePoints - boss.MinScorePoints) * percentTimeLeft * multipler);
		bonusPoints = Mathf.Max(0, bonusPoints);
		BriskGame.Instance.AddScore(bonusPoints, true, false);
		
		ComboText comboText = (ComboText)GameFactory.Instance.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eComboText, "Random");
		
		if(comboText == null)
		{
			BriskGame.Instance.AddScore(bonusPoints, false, true);
			return;
		}
		
		comboText.multiplierText.Text = "" + bonusPoints;
		
		comboTexts.addObject(comboText);

		comboText.cutManager = this;
		// Height from center of target.
		comboText.Prepare(boss.transform.position, true, false, false, true);	
		
		comboText.Data = bonusPoints;
	}
	
	/// <summary>
	/// Returns true if any active combo text's clip is still playing. CreateComboText uses this so
	/// it does not cut off an ongoing voice line.
	/// </summary>
	private bool IsComboTextAudioPlaying()
	{
		int num = 0;
		for(int i = 0; i < this.comboTexts.count(); i++)
		{
			if(AudioManager.GetNumClipsPlayingForSound(((ComboText)(this.comboTexts.objectAtIndex(i))).audioFileNameToPlay, 
				ref num))
			{
				if(num > 0)
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Sends charge orbs from each position to the HUD multiplier text, splitting chargeAmount
	/// evenly between them. For example, 30 charge over 3 positions gives 10 per orb.
	/// orbReachedGauge pays out each orb's charge when it arrives.
	/// </summary>
	private void CreateOrbs(List<Vector3> positions, float chargeAmount)
	{
		GameFactory gameFactory = GameFactory.Instance;
		GameObject obj = null;
		
		MoveAlongBezierCurve move = null;
		
		Vector3 destPos = Vector3.zero;
		
		if(GameSystem.Instance.hudPanel != null && GameSystem.Instance.hudPanel.gaugeMultiplierText != null)
		{
			destPos = GameSystem.Instance.hudPanel.gaugeMultiplierText.transform.position;
		}
		
		//Transform to screen coordinates then back to world coords.
		//This allows me to pass the z coord the way I want it.
		GameObject gui = GameObject.FindWithTag("GUICamera");
		Camera guiCamera = gui.GetComponent<Camera>();
		// The HUD position is taken to screen space with the GUI camera, then back into world
		// space with the main camera, so the orbs fly in the main camera's space.
		destPos = guiCamera.WorldToScreenPoint(destPos);
		destPos = Camera.main.ScreenToWorldPoint(destPos);
		
		Vector3 bezierPos = Vector3.zero;
		
		for(int i = 0; i < positions.Count; i++)
		{
			bezierPos += positions[i];
		}
		
		// The curve's control point is halfway between the average start position and the
		// destination.
		if(positions.Count > 0)
		{
			bezierPos /= positions.Count;
		}
		
		bezierPos += destPos;
		
		bezierPos *= 0.5f;
		
		float randRange = 0.1f;
		float numOrbsForEachCurve = 1f;
		
		float chargePerOrb = chargeAmount / (positions.Count * numOrbsForEachCurve);
		
		for(int i = 0; i < positions.Count; i++)
		{
			for(int j = 0; j < numOrbsForEachCurve; j++)
			{
				obj = (GameObject)gameFactory.GetObject(GameFactoryBaseObj.GameFactoryObjIDs.eOrbToGauge, "orbToGauge");
				
				if(obj == null)
				{
					continue;
				}
				
				move = obj.GetComponent<MoveAlongBezierCurve>();
				
				if(move == null)
				{
					move = obj.AddComponent<MoveAlongBezierCurve>();
				}
				
				// An orb without a mover cannot travel, so it goes straight back to the pool.
				if(move == null)
				{
					gameFactory.ReturnObject(obj, GameFactoryBaseObj.GameFactoryObjIDs.eOrbToGauge, "orbToGauge");
					continue;
				}
				
				OrbToGaugeData data = obj.GetComponent<OrbToGaugeData>();
				
				if(data != null)
				{
					data.charge = chargePerOrb;
				}
				
				// Each start point is jittered by up to 0.1 in x and y, and each flight lasts 0.5
				// to 0.75.
				move.Initialize(positions[i] + new Vector3(Random.Range(-randRange, randRange), Random.Range(-randRange, randRange), 0f), destPos, 
							bezierPos, Random.Range(0.5f, 0.75f), orbReachedGauge, MoveAlongBezierCurve.MoveToType.eCoserp);	
			}
		}	
	
	}
	
	/// <summary>
	/// Adds the orb's charge to the gauge and returns the orb to the pool.
	/// </summary>
	public void orbReachedGauge(MoveAlongBezierCurve curve)
	{	
		OrbToGaugeData data = curve.gameObject.GetComponent<OrbToGaugeData>();
		
		if(data != null)
		{
			this.forceGauge.AddCharge(data.charge);	
		}
		
		GameFactory.Instance.ReturnObject(curve.gameObject, GameFactoryBaseObj.GameFactoryObjIDs.eOrbToGauge, "orbToGauge");
	}
	
	/// <summary>
	/// Fires session and running-total achievement events for kills per target type and for light
	/// and dark kills. Each call adds this session's counts to the totals stored in PlayerPrefs, so
	/// calling it twice counts them twice.
	/// </summary>
	public void ReportEndOfGameStats()
	{
		// track individual target kill counts
		string suffix = "TargetKills";
		Achievements.TriggerID[] ids;
		int numTimes;
		string elementID; // ie dark_spider
		int totalCount;
		
		// records target kill counts for the session, plus what's in player prefs (total kills per target type)
		// sends achievment trigger events
		foreach(DictionaryEntry entry in numTargetsKilledForType)
		{
			elementID = (string)entry.Key;
			numTimes = (int)entry.Value;
					
			ids = new Achievements.TriggerID[1]{Achievements.TriggerID.eTargetTypeKillCountSession}; // count is session
			Achievements.instance.TriggerEvent(new Achievements.AchievementTriggerEventData(ids, numTimes, elementID, null));
			
			// PlayerPrefs.GetInt returns 0 for a missing key, so the first session starts the
			// total from 0.
			totalCount = PlayerPrefs.GetInt(elementID+suffix) + numTimes; // running total count
			PlayerPrefs.SetInt(elementID+suffix,  totalCount);  // suffix is "TargetKills"
			
			ids = new Achievements.TriggerID[1]{Achievements.TriggerID.eTargetTypeKillCountTotal};
			Achievements.instance.TriggerEvent(new Achievements.AchievementTriggerEventData(ids, totalCount, elementID, null));
		}
		// end achievment stuff 
		
		
		// ///////////////
		// now things from the old BriskGame.sm file
		// ///////////////
		
		suffix = "LightKills";
		
		totalCount = PlayerPrefs.GetInt(suffix) + numLightSideKills;
		PlayerPrefs.SetInt(suffix, totalCount);
		ids = new Achievements.TriggerID[1]{Achievements.TriggerID.eLightKillsSession}; // count is session
		Achievements.instance.TriggerEvent(new Achievements.AchievementTriggerEventData(ids, numLightSideKills, string.Empty, null));
		ids = new Achievements.TriggerID[1]{Achievements.TriggerID.eLightKillsTotal};
		Achievements.instance.TriggerEvent(new Achievements.AchievementTriggerEventData(ids, totalCount, string.Empty, null));
		
		
		suffix = "DarkKills";
		totalCount = PlayerPrefs.GetInt(suffix) + numDarkSideKills;
		PlayerPrefs.SetInt("DarkKills", totalCount);
		ids = new Achievements.TriggerID[1]{Achievements.TriggerID.eDarkKillsSession}; // count is session
		Achievements.instance.TriggerEvent(new Achievements.AchievementTriggerEventData(ids, numDarkSideKills, string.Empty, null));
		ids = new Achievements.TriggerID[1]{Achievements.TriggerID.eDarkKillsTotal};
		Achievements.instance.TriggerEvent(new Achievements.AchievementTriggerEventData(ids, totalCount, string.Empty, null));	
	}

	#endregion
    #region event response methods
	
	/// <summary>
	/// Routes state-machine events. Returning false here lets the event go on to other delegates.
	/// </summary>
	private bool OnEvent(SMEvent ev)
	{
		switch(ev.EventName())
		{
		case "cut":

			HandleCut((CutEventData)ev.EventData());
			
			break;			
		case "target_reached_out_of_bounds":
			
			Target target = (Target)ev.EventData();
			
			// Misses are recorded only when there is a target and a game mode. The gauge is told
			// about a miss only for non-neutral targets on the opposite side.
			if ( target == null || GameMode.CurrentGame == null ) {
				// do things to satisfy warning CS0642, ignoring beow since we need an if/else sstructure for the above.
			} else {
				if(!this.numTargetsMissedForType.Contains(target.name))
				{
					this.numTargetsMissedForType[target.name] = 1;
				}
				else
				{	
					this.numTargetsMissedForType[target.name]=((int)this.numTargetsMissedForType[target.name] + 1);
				}
				if(!target.isNeutral && target.isDark != GameMode.CurrentGame.isDark)
				{
					this.forceGauge.HandleMiss();
				}
			}

			break;
		}
		
		return false;
	}
	#endregion
}

/// <summary>
/// Payload of a "cut" event. It holds the target, the two body parts the cut went through, and
/// whether the cut killed.
/// </summary>
public class CutEventData
{
	public Target target;
	public TargetModel.ModelPartInfo bodyPart1;
	public TargetModel.ModelPartInfo bodyPart2;
	public bool isKill;
	
	public CutEventData()
	{
	}
	
	~CutEventData()
	{
		this.target = null;
		this.bodyPart1 = null;
		this.bodyPart2 = null;
		this.isKill = false;
	}
}
