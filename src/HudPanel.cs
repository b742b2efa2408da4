/*
 * Drives the in-game HUD: score with a short grow-and-shrink pulse, best score, timer or health
 * icons depending on mode, the light or dark force gauge, the slow-motion border, boss bars and a
 * one-time gauge tutorial hand. Awake hides the optional pieces, and Start builds the health icons
 * and wires the buttons. Each Update then reads state from the BriskGame singleton, which the
 * panel also writes back to through currentHealth and updateTime. The panel registers with the
 * main StateMachine for target events and turns them into health losses through OnEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class HudPanel : BaseLvlPanel, ISMEventDelegate
{
    public UIButton pauseButton = null;
    public UIButton gaugeButton = null;
    public UIStateToggleBtn allegianceIcon = null;
    public SpriteText bestText = null;
    public SpriteText scoreText = null;
    public SpriteText timeText = null;
    public UIStateToggleBtn hudScoreBacking = null;
    public UIStateToggleBtn hudHealthBacking = null;
    /// <summary>
    /// Local x of the health backing at Start, restored when health is shown.
    /// </summary>
    private float hudHealthDefaultX = 0.0f;
    /// <summary>
    /// Backing x used while health is hidden: default plus repositionAmount, so 3 units to the
    /// right.
    /// </summary>
    private float hudHealthTempX = 0.0f;
    private float timeTextDefaultX = 0.0f;
    /// <summary>
    /// Offset added to hudHealthDefaultX to get hudHealthTempX.
    /// </summary>
    private float repositionAmount = 3.0f;
    public SpriteText gaugeMultiplierText = null;
    public PackedSprite LightForceGaugeEmpty = null;
    public PackedSprite LightForceGaugeFill = null;
    public PackedSprite LightForceGaugeFull = null;
    public PackedSprite DarkForceGaugeEmpty = null;
    public PackedSprite DarkForceGaugeFill = null;
    public PackedSprite DarkForceGaugeFull = null;
    public UIProgressBar BossHealthProgressBar = null;
    public UIProgressBar BossTimeProgressBar = null;
	
	/// <summary>
	/// Score last written to scoreText; UpdateScores compares against it so text and pulse only
	/// change when the score does.
	/// </summary>
	public int lastPlayerScore;
    /// <summary>
    /// Last formatted time string shown, so timeText is only rewritten when the string changes.
    /// </summary>
    public string lastGameTime = string.Empty;
    public GameObject healthIconPrefab = null;
    /// <summary>
    /// Parent object for every health icon, created in Start; ShowHealth moves this single parent
    /// to show or hide all icons at once.
    /// </summary>
    private GameObject allHealthIcons = null;
    public GameObject SlowMoBorder = null;
    /// <summary>
    /// Highest multiplier seen by UpdateGauge since the last ResetGame, exposed through GaugeMult.
    /// </summary>
    private float gaugeMult = 0.0f;

    [HideInInspector]
    public List<GameObject> healthIcons = null;

    private Vector3 scorePulseStartScale = Vector3.zero;
    private Vector3 scorePulseEndScale = Vector3.zero;
    private float scorePulseStartTime = 0.0f;
    private float lastUpdateTime = 0.0f;
    private float scorePulseTimeLength = 0.0f;
    private bool inScorePulse = false;

   
    /// <summary>
    /// Horizontal spacing between health icons; each next icon sits this far to the left of the
    /// previous one.
    /// </summary>
    private float xOffsetAmount = 1.82f;
    private BriskGame briskGameInstance = null;
    
    public GameObject forceGaugeHand = null;
    
    /// <summary>
    /// All three delegate callbacks funnel into OnEvent, so the HUD reacts the same way however the
    /// event arrives.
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

    public float GaugeMult
    {
        get
        {
            return gaugeMult;
        }
    }
    
    private void Awake()
    {
        briskGameInstance = BriskGame.Instance;
        // Only these two events are delivered here; OnEvent handles exactly these names.
        StateMachine.MainInstance().RegisterEventDelegate("HudPanel",
            this, new string[] { "target_reached_out_of_bounds", "cut" });
        LightForceGaugeEmpty.gameObject.SetActiveRecursively(false);
        // The fill sprites are truncated to zero before hiding so a later activation does not
        // flash a full bar.
        LightForceGaugeFill.TruncateTop(0.0f);
        LightForceGaugeFill.gameObject.SetActiveRecursively(false);
        LightForceGaugeFull.gameObject.SetActiveRecursively(false);
        DarkForceGaugeEmpty.gameObject.SetActiveRecursively(false);
        DarkForceGaugeFill.TruncateTop(0.0f);
        DarkForceGaugeFill.gameObject.SetActiveRecursively(false);
        DarkForceGaugeFull.gameObject.SetActiveRecursively(false);
        gaugeMultiplierText.gameObject.SetActiveRecursively(false);
        // Boss bars are pushed to z -100000 until StartBossMode brings them to z 50; EndBossMode
        // sends them back.
        this.BossHealthProgressBar.transform.position = new Vector3(this.BossHealthProgressBar.transform.position.x, this.BossHealthProgressBar.transform.position.y, -100000.0f);
        this.BossTimeProgressBar.transform.position = new Vector3(this.BossTimeProgressBar.transform.position.x, this.BossTimeProgressBar.transform.position.y, -100000.0f);
        if (this.scoreText != null)
        {
            this.scoreText.Text = "0";
        }

        // Border sprites are hidden and the border deactivated, matching the state Update expects
        // when slow motion is off.
        SetHideForSlowMoBorder(true);
        SlowMoBorder.SetActiveRecursively(false);

        // Pulse scales are captured from the score text's scale here; the pulse grows it to 1.25
        // times this over the first half of 0.25 seconds and back over the second.
        scorePulseStartScale = scoreText.gameObject.transform.localScale;
        scorePulseEndScale = scorePulseStartScale * 1.25f;
        scorePulseStartTime = 0.0f;
        scorePulseTimeLength = 0.25f;
        inScorePulse = false;
        forceGaugeHand.SetActiveRecursively(false);
    }

    new public void Start()
    {
        base.Start();

        if (this.pauseButton != null)
        {
            this.SetupButtonPressed(this, this.pauseButton, "PauseButton");
        }
        if (this.gaugeButton != null)
        {
            this.SetupButtonPressed(this, this.gaugeButton, "GaugeButton");
        }

        // The list must exist before SetHealth below, which appends to it; RemoveHealth and
        // ShowHealth also test it for null.
        healthIcons = new List<GameObject>();

        this.pauseButton.whenToInvokeSecondary = POINTER_INFO.INPUT_EVENT.RELEASE;

        if (hudHealthBacking != null)
        {
            // Default x values are recorded before any ShowHealth or ShowTime call moves these
            // transforms.
            hudHealthDefaultX = hudHealthBacking.transform.localPosition.x;
            hudHealthTempX = hudHealthDefaultX + repositionAmount;
        }
        
        if (timeText != null)
        {
            timeTextDefaultX = timeText.transform.localPosition.x;
        }
        

        // The icon parent must be created before SetHealth, which parents every new icon to it.
        allHealthIcons = new GameObject("AllHealthIcons");
        allHealthIcons.transform.parent = this.gameObject.transform;

        SetHealth(briskGameInstance.totalHealth);
        SetHideForSlowMoBorder(true);
        SlowMoBorder.SetActiveRecursively(false);

        // LightSaber receives the gauge button object first, then it is hidden until UpdateGauge
        // finds the gauge full or in slow motion.
        LightSaber.Instance.SetGaugeButton(this.gaugeButton.gameObject);
        this.gaugeButton.gameObject.SetActiveRecursively(false);
    }

    private void PauseButtonPressed()
    {
        AudioManager.Play("Button_tap");
        briskGameInstance.PauseTheGame();
    }

    private void GaugeButtonPressed()
    {
        // Pressing is ignored when there is no cut manager or force gauge, so no sound plays
        // either.
        if (briskGameInstance.cutManager != null && briskGameInstance.cutManager.forceGauge != null)
        {
            AudioManager.Play("Button_tap");
            briskGameInstance.cutManager.forceGauge.GaugeButtonPressed();
        }
    }

    public void UpdateAllegiance()
    {
        if (this.allegianceIcon == null)
        {
            return;
        }

        // state1 marks the Allegiance side and state2 the other, applied to the icon and both
        // backings together.
        if (briskGameInstance.Allegiance)
        {
            this.allegianceIcon.SetState((int)UIStateToggleBtn.StateNames.state1);
            this.hudScoreBacking.SetState((int)UIStateToggleBtn.StateNames.state1);
            this.hudHealthBacking.SetState((int)UIStateToggleBtn.StateNames.state1);
        }
        else
        {
            this.allegianceIcon.SetState((int)UIStateToggleBtn.StateNames.state2);
            this.hudScoreBacking.SetState((int)UIStateToggleBtn.StateNames.state2);
            this.hudHealthBacking.SetState((int)UIStateToggleBtn.StateNames.state2);
        }
    }

    public void UpdateScores()
    {
        // The displayed score is the value compared and shown here.
        int newCurrentScore = briskGameInstance.DisplayScore;

        
        if (newCurrentScore != lastPlayerScore)
        {
            StartScorePulse();

            lastPlayerScore = newCurrentScore;
            SetCurrentScore(lastPlayerScore);
            // The best score is refreshed first; the new score only replaces the best text when it
            // is still above the refreshed best.
            briskGameInstance.UpdateBestScore();
            int newBest = briskGameInstance.bestScore; 
            if (newCurrentScore > newBest)
            {
                this.SetBestScore(newCurrentScore);
            }
        }
    }

    public void SetBestScore(int inBest)
    {
        if (this.bestText == null)
        {
            return;
        }

        this.bestText.Text = "Best: " + inBest;
    }

    public void SetCurrentScore(int inCurrent)
    {
        if (this.scoreText == null)
        {
            return;
        }

        this.scoreText.Text = "" + inCurrent;
    }

    public void SetTime(int inTime)
    {
        if (this.timeText == null)
        {
            return;
        }

        this.timeText.Text = "" + inTime;
    }

    /// <summary>
    /// Instantiates inNumHealth icons in a row going left from x 7.55: for 3 icons they sit at x
    /// 7.55, 5.73 and 3.91. It also stores the count as currentHealth; nothing happens without a
    /// prefab.
    /// </summary>
    public void SetHealth(int inNumHealth)
    {
        if (this.healthIconPrefab == null)
        {
            return;
        }

        float curXAmount = 0.0f;
        Vector3 startPos = new Vector3(7.55f, 5.37f, -3.0f);

        for (int i = 0; i < inNumHealth; i++)
        {
            healthIcons.Add((GameObject)GameObject.Instantiate(healthIconPrefab));
            healthIcons[i].transform.parent = this.allHealthIcons.transform;
            healthIcons[i].transform.localPosition = new Vector3(startPos.x + curXAmount, startPos.y, startPos.z);
            curXAmount -= xOffsetAmount;
        }

        briskGameInstance.currentHealth = inNumHealth;
    }

    /// <summary>
    /// Hides the tutorial hand, decrements currentHealth and marks the icon at the new count as
    /// lost, so icons are consumed from the last, leftmost one: with 3 health, the first loss
    /// changes index 2. Once health is below zero the count keeps falling but no icon changes.
    /// </summary>
    public void RemoveHealth()
    {
        this.forceGaugeHand.SetActiveRecursively(false);

        if (this.healthIcons == null)
        {
            return;
        }

        briskGameInstance.currentHealth--;

        if (briskGameInstance.currentHealth < 0)
        {
            return;
        }

        UIStateToggleBtn stateToggleBtn = healthIcons[briskGameInstance.currentHealth].GetComponent<UIStateToggleBtn>();

        if (briskGameInstance.Allegiance)
        {
            // state2 is the lost icon for the Allegiance side and state4 for the other, pairing
            // with state1 and state3 set in ShowHealth.
            stateToggleBtn.SetState((int)UIStateToggleBtn.StateNames.state2);
        }
        else
        {
            stateToggleBtn.SetState((int)UIStateToggleBtn.StateNames.state4);
        }
    }

    public void ResetGame()
    {
        this.forceGaugeHand.SetActiveRecursively(false);

        // The previous score is taken before briskGameInstance.Reset so that UpdateScores below
        // sees any change the reset causes and rewrites the text.
        lastPlayerScore = briskGameInstance.CurrentScore;
        SetCurrentScore(0);
        briskGameInstance.UpdateBestScore();
        this.SetBestScore(briskGameInstance.bestScore);

        briskGameInstance.Reset();
        this.UpdateAllegiance();
        this.UpdateScores();

        // Clearing the stored maximum before UpdateGauge lets the new game's multiplier start
        // over.
        this.gaugeMult = 0.0f;
        UpdateGauge();

        // A time trial shows the timer and hides health; any other mode restores full health and
        // hides the timer.
        if (briskGameInstance.TimeTrial)
        {
            this.ResetTime();
        }
        else
        {
            this.ResetHealth();
        }

        // Runs last because UpdateScores above may have started a pulse; the score text is snapped
        // to its base scale and the pulse cancelled.
        scoreText.gameObject.transform.localScale = scorePulseStartScale;
        inScorePulse = false;
    }

    private void ResetTime()
    {
        if (this.timeText == null)
        {
            return;
        }

        ShowTime(true);
        ShowHealth(false);
        // Asks the game to start counting time; Update then shows it through
        // ConvertTotalSecsToString.
        briskGameInstance.updateTime = true;
    }

    private void ResetHealth()
    {
        if (this.healthIcons == null)
        {
            return;
        }

        // Restores currentHealth only; the icons are reset visually by ShowHealth through their
        // states rather than recreated.
        briskGameInstance.currentHealth = briskGameInstance.totalHealth;
        ShowHealth(true);
        ShowTime(false);
    }

    private void ShowTime(bool inShow)
    {
        if (this.timeText == null)
        {
            return;
        }

        Transform timeTransform = this.timeText.transform;

        if (inShow)
        {
            timeTransform.localPosition = new Vector3(this.timeTextDefaultX, timeTransform.localPosition.y, timeTransform.localPosition.z);
        }
        else
        {
            // Hiding moves the text out to x 1000 instead of deactivating it, and showing puts it
            // back at the x recorded in Start.
            timeTransform.localPosition = new Vector3(1000.0f, timeTransform.localPosition.y, timeTransform.localPosition.z);
        }
    }

    /// <summary>
    /// Shows or hides health by moving the icon parent to x 0 or x 1000 and the backing between its
    /// default and shifted x. Showing also resets every icon to its full state, state1 or state3 by
    /// allegiance.
    /// </summary>
    private void ShowHealth(bool inShow)
    {
        if (this.healthIcons == null)
        {
            return;
        }

        int icon = -1;
        if (inShow)
        {
            Transform allHealthIconsTransform = this.allHealthIcons.transform;
            Transform hudHealthBackingTransform = this.hudHealthBacking.transform;
            allHealthIconsTransform.localPosition = new Vector3(0, allHealthIconsTransform.localPosition.y, allHealthIconsTransform.localPosition.z);
            hudHealthBackingTransform.localPosition = new Vector3(this.hudHealthDefaultX, hudHealthBackingTransform.localPosition.y, hudHealthBackingTransform.localPosition.z);

            if (briskGameInstance.Allegiance)
            {
                icon = (int)UIStateToggleBtn.StateNames.state1;
            }
            else
            {
                icon = (int)UIStateToggleBtn.StateNames.state3;
            }

            if (icon < 0)
            {
                return;
            }

            for (int i = 0; i < this.healthIcons.Count; i++)
            {
                UIStateToggleBtn stateToggleBtn = healthIcons[i].GetComponent<UIStateToggleBtn>();
                stateToggleBtn.SetState(icon);
            }
        }
        else
        {
            Transform allHealthIconsTransform = this.allHealthIcons.transform;
            Transform hudHealthBackingTransform = this.hudHealthBacking.transform;
            allHealthIconsTransform.localPosition = new Vector3(1000.0f, allHealthIconsTransform.localPosition.y, allHealthIconsTransform.localPosition.z);
            hudHealthBackingTransform.localPosition = new Vector3(this.hudHealthTempX, hudHealthBackingTransform.localPosition.y, hudHealthBackingTransform.localPosition.z);

            if (briskGameInstance.Allegiance)
            {
                icon = (int)UIStateToggleBtn.StateNames.state2;
            }
            else
            {
                icon = (int)UIStateToggleBtn.StateNames.state4;
            }
        }
    }

    /// <summary>
    /// A pulse already running is not restarted, so rapid score changes do not keep resetting its
    /// timing.
    /// </summary>
    public void StartScorePulse()
    {
        if (inScorePulse)
        {
            return;
        }
    
        inScorePulse = true;
        scorePulseStartTime = Time.realtimeSinceStartup;
    }

    public void Update()
    {
        // Real time is used, so the pulse runs independently of Time.timeScale, such as during
        // slow motion.
        float frameTime = Time.realtimeSinceStartup - lastUpdateTime;
        lastUpdateTime = Time.realtimeSinceStartup;
        if (!briskGameInstance.GameStarted ||
            briskGameInstance.isPaused)
        {
            // While paused or before the game starts, the pulse start time is shifted by each
            // frame's real time.
            if (inScorePulse)
            {
                // Moving the start forward by the frame time freezes the pulse, so it continues
                // from the same point after unpausing.
                scorePulseStartTime += frameTime;
            }
            return;
        }

        if (inScorePulse)
        {
            // With a 0.25 second pulse the half is 0.125: at 0.0625 seconds the scale is 1.125
            // times the base going up, at 0.1875 seconds 1.125 going down, and from 0.25 seconds
            // on percent is clamped to 1 and the pulse ends.
            float halfScorePulseTimeLength = scorePulseTimeLength * 0.5f;
            float curTime = Time.realtimeSinceStartup - scorePulseStartTime;
            float percent = 0.0f;
            if (curTime < halfScorePulseTimeLength)
            {
                percent = Mathf.Clamp01(curTime / halfScorePulseTimeLength);
                scoreText.gameObject.transform.localScale = scorePulseStartScale + ((scorePulseEndScale - scorePulseStartScale) * percent);
            }
            else
            {
                percent = Mathf.Clamp01((curTime - halfScorePulseTimeLength) / halfScorePulseTimeLength);
                scoreText.gameObject.transform.localScale = scorePulseEndScale + ((scorePulseStartScale - scorePulseEndScale) * percent);
                if (percent == 1.0f)
                {
                    inScorePulse = false;
                }
            }
        }

        UpdateScores();

        if (briskGameInstance.cutManager != null && briskGameInstance.cutManager.forceGauge != null && briskGameInstance.cutManager.forceGauge.IsInSlowMo)
        {
            // The border is only switched on a change of slow-motion state, so its colour is set
            // once per entry: red in a dark game, blue otherwise.
            if (!SlowMoBorder.active)
            {
                SlowMoBorder.SetActiveRecursively(true);
                SetHideForSlowMoBorder(false);
                Color borderColor = (GameMode.CurrentGame.isDark == true) ? Color.red : Color.blue;
                SetColorForSlowMoBorder(borderColor);
            }
        }
        else
        {
            if (SlowMoBorder.active)
            {
                SetHideForSlowMoBorder(true);
                SlowMoBorder.SetActiveRecursively(false);
            }
        }

        if (briskGameInstance.TimeTrial)
        {
            if (this.timeText == null)
            {
                return;
            }

            string newTime = ChangeString.Instance.ConvertTotalSecsToString(briskGameInstance.currentTime);
            if (lastGameTime != newTime)
            {
                lastGameTime = newTime;
                timeText.Text = newTime;
            }
        }

    }

    /// <summary>
    /// Shows the gauge set for the current game's side, hiding the other side's sprites, and
    /// reflects the force gauge's progress. Nothing happens without a current game; without a cut
    /// manager or gauge only the empty sprite is shown.
    /// </summary>
    public void UpdateGauge()
    {
        if (GameMode.CurrentGame != null)
        {
            PackedSprite gaugeEmptyS;
            PackedSprite gaugeFillS; 
            PackedSprite gaugeFullS; 

            if (GameMode.CurrentGame.isDark)
            {
                gaugeEmptyS = this.DarkForceGaugeEmpty;
                gaugeFillS = this.DarkForceGaugeFill;
                gaugeFullS = this.DarkForceGaugeFull;

                LightForceGaugeEmpty.gameObject.SetActiveRecursively(false);
                LightForceGaugeFill.gameObject.SetActiveRecursively(false);
                LightForceGaugeFull.gameObject.SetActiveRecursively(false);
            }
            else
            {
                gaugeEmptyS = this.LightForceGaugeEmpty;
                gaugeFillS = this.LightForceGaugeFill;
                gaugeFullS = this.LightForceGaugeFull;

                DarkForceGaugeEmpty.gameObject.SetActiveRecursively(false);
                DarkForceGaugeFill.gameObject.SetActiveRecursively(false);
                DarkForceGaugeFull.gameObject.SetActiveRecursively(false);
            }

            //show empty gauge whenever we use the gauge
            gaugeEmptyS.gameObject.SetActiveRecursively(true);

            if (briskGameInstance.cutManager != null && briskGameInstance.cutManager.forceGauge != null)
            {
                float percent = 0.0f;
                // This local shadows the field; the field keeps the maximum, while the text below
                // shows the value just read.
                float gaugeMult = 0.0f;
                briskGameInstance.cutManager.forceGauge.GetGaugeProgress(ref percent, ref gaugeMult);

                if (gaugeMult > this.gaugeMult)
                {
                    this.gaugeMult = gaugeMult;
                }

                // A full gauge or active slow motion shows the full sprite, the multiplier text
                // such as "X2" and the gauge button; otherwise the fill sprite is truncated to
                // percent and the button hidden.
                if (percent == 1.0f || briskGameInstance.cutManager.forceGauge.IsInSlowMo)
                {
                    gaugeFillS.gameObject.SetActiveRecursively(false);
                    gaugeFullS.gameObject.SetActiveRecursively(true);
                    gaugeMultiplierText.gameObject.SetActiveRecursively(true);
                    gaugeMultiplierText.Text = "X" + gaugeMult;
                    gaugeButton.gameObject.SetActiveRecursively(true);
                    gaugeFullS.TruncateTop(percent);
                }
                else
                {
                    gaugeFillS.gameObject.SetActiveRecursively(true);
                    gaugeFullS.gameObject.SetActiveRecursively(false);
                    gaugeMultiplierText.gameObject.SetActiveRecursively(false);
                    gaugeFillS.TruncateTop(percent);
                    gaugeButton.gameObject.SetActiveRecursively(false);

                }
            }
        }
    }

    /// <summary>
    /// Moves both boss bars to z 50 and fills them to 1; UpdateBossMode then sets their values each
    /// time it is called.
    /// </summary>
    public void StartBossMode()
    {
        Transform hpT = this.BossHealthProgressBar.transform;
        hpT.position = new Vector3(hpT.position.x, hpT.position.y, 50.0f);

        Transform timeT = this.BossTimeProgressBar.transform;
        timeT.position = new Vector3(timeT.position.x, timeT.position.y, 50.0f);

        this.BossHealthProgressBar.Value = 1.0f;
        this.BossTimeProgressBar.Value = 1.0f;
    }

    public void EndBossMode()
    {
        Transform hpT = this.BossHealthProgressBar.transform;
        hpT.position = new Vector3(hpT.position.x, hpT.position.y, -100000.0f);

        Transform timeT = this.BossTimeProgressBar.transform;
        timeT.position = new Vector3(timeT.position.x, timeT.position.y, -100000.0f);
    }

    private void SetHideForSlowMoBorder(bool hide)
    {
        PackedSprite[] childSprites = this.SlowMoBorder.GetComponentsInChildren<PackedSprite>();

        foreach (PackedSprite sprite in childSprites)
        {
            sprite.Hide(hide);
        }
    }

    private void SetColorForSlowMoBorder(Color c)
    {
        PackedSprite[] childSprites = this.SlowMoBorder.GetComponentsInChildren<PackedSprite>();

        foreach (PackedSprite sprite in childSprites)
        {
            sprite.SetColor(c);
        }
    }

    public void UpdateBossMode(float healthPercent, float timePercent)
    {
        this.BossHealthProgressBar.Value = healthPercent;
        this.BossTimeProgressBar.Value = timePercent;
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a missing key, so the hand shows until ForceGaugeUsed
    /// records the key as 1.
    /// </summary>
    public void GaugeReachedFirstReward()
    {
        if (PlayerPrefs.GetInt("ForceGaugeTutHandShown") == 0)
        {
            forceGaugeHand.SetActiveRecursively(true);
        }
    }

    public void ForceGaugeUsed()
    {
        // The key is only written when the hand was on screen, so using the gauge before the hand
        // appears does not mark the tutorial as seen.
        if (forceGaugeHand.active == true)
        {
            PlayerPrefs.SetInt("ForceGaugeTutHandShown", 1);
            forceGaugeHand.SetActiveRecursively(false);
        }
    }

    public void ForceGaugeEmpty()
    {
        forceGaugeHand.SetActiveRecursively(false);
    }
 
    /// <summary>
    /// Turns target events into health loss and always returns false. An enemy target leaving the
    /// screen costs health unless it is a boss that was in boss mode; a cut counts only when it
    /// kills a target of the player's own side. Neutral targets, a missing target or no current
    /// game change nothing.
    /// </summary>
    private bool OnEvent(SMEvent ev)
    {
        switch (ev.EventName())
        {
            case "target_reached_out_of_bounds":
                {
                    Target target = (Target)ev.EventData();
                    if (target == null || GameMode.CurrentGame == null)
                    {
                        return false;
                    }

                    if (target.isNeutral == false &&
                        target.isDark != GameMode.CurrentGame.isDark)
                    {
                        if (target.isBoss == false ||
                            !target.wasInBossMode)
                        {
                            RemoveHealth();
                        }
                    }
                }
                break;
            case "cut":
                {
                    CutEventData eventData = (CutEventData)ev.EventData();
                    Target target = eventData.target;
                    if (target == null || GameMode.CurrentGame == null)
                    {
                        return false;
                    }
                    if (target.isNeutral == false &&
                        target.isDark == GameMode.CurrentGame.isDark)
                    {
                        if (eventData.isKill)
                        {
                            RemoveHealth();
                        }
                    }
                }
                break;
        }

        return false;
    }

}
