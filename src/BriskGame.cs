/*
 * Runs a single game round and the session bookkeeping around it, through a singleton that is
 * found or created on demand. Each frame, Update computes a delta, calls Init once assets have
 * loaded, ticks the tutorial, cut manager and game mode, and detects game over from the timer or
 * from health. Game over goes through TransitionToBonusBoard, which tallies the score, stores
 * per-side, per-mode best scores in PlayerPrefs and clears GameStarted so the round logic stops.
 * Pause, unpause, freeze-frame and eased slow motion all act on the shared Time.timeScale and
 * Time.fixedDeltaTime, which are restored to the values captured in Awake. Application pause and
 * resume bracket play-session counters that are reported to analytics.
 */
using UnityEngine;
using System.Collections.Generic;
using MTools;

// Very simple singleton class that can be used to hold general stats and do game setup.

public class BriskGame : MonoBehaviour
{
	// prefs:
	private const string cTotalGameSessions = "st_TotalGameSessions";
	/// <summary>
	/// Key for the persisted play-session count, which is bumped in StartPlaySession and written
	/// back in EndPlaySession.
	/// </summary>
	private const string cTotalPlaySessions = "st_TotalPlaySessions";
	
	public SocialTwitterUpdate socialTwitterUpdate;
	/// <summary>
	/// Once DisableSocialTwitterUpdate sets this, both CreateSocialTwitterUpdate and
	/// DestroySocialTwitterUpdate return without acting.
	/// </summary>
	private bool socialTwitterUpdateDisabled = false;
	
    // system access
    private bool allegiance = User.MainUser().LastAllegiance(); // true -> LightSide, false -> DarkSide
    /// <summary>
    /// Init picks the mode file from these two fields, so changes made through the properties take
    /// effect at the next Init.
    /// </summary>
    private bool timeTrial = User.MainUser().LastGameMode(); // true -> Time Trial, false -> Survival
    /// <summary>
    /// Update copies this into currentTime whenever updateTime is set, which gives the length of a
    /// time-trial countdown.
    /// </summary>
    public float totalTime = 61.0f;           // In seconds
    /// <summary>
    /// A survival round ends when currentHealth reaches zero; Init sets currentHealth to this
    /// value, and god mode holds it there every frame.
    /// </summary>
    public int totalHealth = 3;
    /// <summary>
    /// Null until Init creates it and again after Shutdown; Update only reaches gameMode calls
    /// after bInitialized is true.
    /// </summary>
    private GameMode gameMode = null;

    public bool Allegiance
    {
        get { return allegiance; }
        // The setter also stores the choice on the main user, so the next launch starts from it.
        set
        {
            allegiance = value;
            User.MainUser().SetLastAllegiance(allegiance);
        }
    }

    /// <summary>
    /// Stays false until Update sees assets loaded and calls Init; Shutdown clears it, so the next
    /// in-game Update initialises again.
    /// </summary>
    private bool bInitialized = false;
    public bool menuLoaded = false;
    public bool gameInterfaceLoaded = false;
    /// <summary>
    /// A one-shot request: the next time-trial Update copies totalTime into currentTime and clears
    /// this flag.
    /// </summary>
    public bool updateTime = false;
    /// <summary>
    /// In time trial, running out of time sets isLastWave, and game over is held back until
    /// lastWaveEnded turns true, that is, until no active target is left in the camera frustum.
    /// </summary>
    public bool waitForLastWaveEnd = false;
    public bool isLastWave = false;
    public bool lastWaveEnded = false;
    /// <summary>
    /// Update skips all round logic while this is false; Awake seeds it, Reset sets it, and
    /// TransitionToBonusBoard and Shutdown clear it.
    /// </summary>
    public bool GameStarted
    {
        get;
        set;
    }
    public bool TimeTrial
    {
        get { return timeTrial; }
        set
        {
            timeTrial = value;
            User.MainUser().SetLastGameMode(timeTrial);
        }
    }
    /// <summary>
    /// Set by PauseTheGame and cleared by ResumeGameDelegate, so during a round it stays true until
    /// the saber's resume callback fires.
    /// </summary>
    public bool isPaused { get; private set; }
    public float startOfTimer;
    public float currentTime;
    public int currentHealth;


    /// <summary>
    /// UnPauseTheGame records one of these for ResumeGameDelegate, and PauseTheGame resets it to
    /// ePaused.
    /// </summary>
    public enum ResumeState
    {
        eResume,
        eQuit,
        eRestart,
        eMenu,

        ePaused
    }
    private ResumeState currentResumeState = ResumeState.ePaused;

	// score/best score values:
    private int currentScore = 0;
    /// <summary>
    /// A separately advanced score that AddScore keeps between zero and currentScore.
    /// </summary>
    private int displayScore = 0;

    public int CurrentScore
    {
        get { return currentScore; }
    }
    public int DisplayScore
    {
        get { return displayScore; }
    }

    /// <summary>
    /// Best score for the current side and mode, copied by UpdateBestScore from one of the four
    /// per-combination fields below, which Awake loads from PlayerPrefs.
    /// </summary>
    public int bestScore = 0;
    public int bestLightSurvivalScore = 0;
    public int bestDarkSurvivalScore = 0;
    public int bestLightTimeScore = 0;
    public int bestDarkTimeScore = 0;

    public int totalLightKills;
    public int totalDarkKills;
    public int totalAccidentalKills;

    public bool IsGodMode { get; set; }
    public bool FreezeFrameOn { get; set; }

    /// <summary>
    /// Captured in Awake, before any pause or slow motion changes them; Reset, Update and the time
    /// transitions restore to these values.
    /// </summary>
    private float initialTimeScale;
    private float initialFixedDeltaTime;
    private float initialCameraOrthoSize;


    // gameplay variables
    public CutManager cutManager = null;
    /// <summary>
    /// Frustum planes of the main camera, computed once in Awake unless they were assigned
    /// beforehand.
    /// </summary>
    public Plane[] cameraPlanes = null;

    /// <summary>
    /// Per-frame delta that keeps advancing while Time.timeScale is zero by falling back to real
    /// time; timeFromStart accumulates it.
    /// </summary>
    public float deltaTime;
    private float lastUpdateTime = 0;
    public float timeFromStart;
    public AudioSource endOfGameAudio = null;

    /// <summary>
    /// Cached in Init; Update ticks it every running frame.
    /// </summary>
    private TutorialManager tutorialManager;

    // session stats
    private int totalGameSessions;
    /// <summary>
    /// The play and game counts are lifetime values from PlayerPrefs; the per-play game count,
    /// force uses and session length are reset in StartPlaySession and used only for the analytics
    /// payload.
    /// </summary>
    private int totalPlaySessions;
    private int totalGameSessionsPerPlay;
    private int totalForceGaugeUsed;
    private int totalPlaySessionTime;
    private int playSessionStartTime;

    /// <summary>
    /// Set when a freeze-frame pause is requested with the pause menu; while it is set,
    /// UnPauseTheGame stops early.
    /// </summary>
    private bool bIsFrozen;


    public float InitialTimeScale
    {
        get { return initialTimeScale; }
    }
    public float InitialFixedDeltaTime
    {
        get { return initialFixedDeltaTime; }
    }
    public float InitialCameraOrthoSize
    {
        get { return initialCameraOrthoSize; }
    }

    private static BriskGame instance = null;
	/// <summary>
	/// Returns the cached instance, else the first BriskGame in the scene, else a fresh component
	/// on a new GameObject, so a caller gets an instance even when none was placed in the scene.
	/// </summary>
	public static BriskGame Instance
	{
		get {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(BriskGame)) as BriskGame;
            }
			if (instance == null) {
                GameObject go = new GameObject("BriskGame");
                instance = go.AddComponent(typeof(BriskGame)) as BriskGame;
                Debug.Log("Could not locate an BriskGame object. \n BriskGame was Generated Automaticly.");
            }
			return instance;
		}
    }

    /// <summary>
    /// Clearing the cache makes any later Instance access search the scene again instead of reusing
    /// this component.
    /// </summary>
    void OnApplicationQuit()
    {
        Analytics.EndAnalyticsSession();
        instance = null;
    }

    /// <summary>
    /// OnApplicationPause calls this when the app returns to the foreground; the game count is read
    /// back here, and the raised play count is saved only by EndPlaySession.
    /// </summary>
    public void StartPlaySession()
    {
        // EndPlaySession subtracts this stamp from its own to get the session length in the same
        // units.
        playSessionStartTime = (int)MTime.ConstantTimeStamp();

        totalGameSessions = PlayerPrefs.GetInt(cTotalGameSessions, 0);
        totalPlaySessions = PlayerPrefs.GetInt(cTotalPlaySessions, 0) + 1;

        totalGameSessionsPerPlay = 0;
        totalForceGaugeUsed = 0;
    }
    
    /// <summary>
    /// Errors are logged instead of thrown, so OnApplicationPause still saves unlocks and handles
    /// the analytics session afterwards.
    /// </summary>
    private void EndPlaySession()
    {
        try
        {
            int endTime = (int)MTime.ConstantTimeStamp();
            totalPlaySessionTime = endTime - playSessionStartTime;

            CheckIfFirstSessions();

            PlayerPrefs.SetInt(cTotalPlaySessions, totalPlaySessions);
        }
        catch (System.Exception e)
        {
            Debug.Log(" ResetPlaySession Error: " + e.Message);
        }
    }

    private void CheckIfFirstSessions()
    {
        // Both lifetime counts must be under 3 for the first-time event; for example, play count 3
        // with game count 1 fires the regular event.
        if ((totalPlaySessions < 3) && (totalGameSessions < 3))
        {
            FireOffPlaySessionFirst();
        }
        else
        {
            FireOffPlaySession();
        }
    }

    private void FireOffPlaySessionFirst()
    {
        // The payload matches FireOffPlaySession exactly; only the event ID differs.
        Analytics.LogPlayerEvent(AnalyticKeys.EventID.SESSION_PLAY_FIRST_TIME,
                                    "total_play_sessions", totalPlaySessions.ToString(),
                                    "total_game_sessions", totalGameSessions.ToString(),
                                    "total_game_sessions_per_play", totalGameSessionsPerPlay.ToString(),
                                    "total_force_gauge_used", totalForceGaugeUsed.ToString(),
                                    "total_play_session_time", totalPlaySessionTime.ToString()
                                    );
    }

    private void FireOffPlaySession()
    {
        Analytics.LogPlayerEvent(AnalyticKeys.EventID.SESSION_PLAY,
                                    "total_play_sessions", totalPlaySessions.ToString(),
                                    "total_game_sessions", totalGameSessions.ToString(),
                                    "total_game_sessions_per_play", totalGameSessionsPerPlay.ToString(),
                                    "total_force_gauge_used", totalForceGaugeUsed.ToString(),
                                    "total_play_session_time", totalPlaySessionTime.ToString()
                                    );
    }


    /// <summary>
    /// Raises and persists the lifetime game count at once, and also counts the round toward the
    /// current play session.
    /// </summary>
    public void StartGameSession()
    {
        try
        {
            totalGameSessions++;
            PlayerPrefs.SetInt(cTotalGameSessions, totalGameSessions);
            
            totalGameSessionsPerPlay++;
        }
        catch (System.Exception e)
        {
            Debug.Log(" StarGameSession Error: " + e.Message);
        }
    }

    public void EndGameSession()
    {
        try
        {
            PlayerPrefs.SetInt(cTotalGameSessions, totalGameSessions);
        }
        catch (System.Exception e)
        {
            Debug.Log(" EndGameSession Error: " + e.Message);
        }
    }

    /// <summary>
    /// Going to the background ends the play session and the analytics session, and returning
    /// restarts both; unlock properties are saved in either case.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        try
        {
            if (paused)
            {
                // user has left the game, let the service get the geolocation now
                GeoLocationRun.StartGeoLocation();
                EndPlaySession();
            }
            else
            {
                // user has reentered the game
                StartPlaySession();
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(" OnApplicationPause Error: " + e.Message);
        }

        TargetUnlockManager.Instance.SaveUserUnlockProperties();

        if (paused)
        {
            Analytics.EndAnalyticsSession();
        }
        else
        {
            Analytics.RestartAnalyticsSession();
        }
        
        // Auto-pauses only during live play: in the game state, not already paused, and with the
        // bonus board present but closed, so a round that has reached the bonus board is not
        // paused.
        if (StateMachine.MainInstance().isInGameState() && paused && (!isPaused) && (GameSystem.Instance.bonusBoardPanel != null) && (!GameSystem.Instance.bonusBoardPanel.IsOpen()))
        {
            PauseTheGame();
        }
    }

    public void AddForceCount()
    {
        totalForceGaugeUsed++;
    }

    void Awake()
    {
        // With the menu disabled, rounds start at once; otherwise Update waits for Reset to set
        // GameStarted.
        GameStarted = !UIPreferences.IsMenuEnabled; // Hack! but is required for now.

        // Targets pass through each other, and the LightSaber layer ignores the Friendly layer,
        // across the whole physics scene.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Targets"), LayerMask.NameToLayer("Targets"), true);
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("LightSaber"), LayerMask.NameToLayer("Friendly"), true);
        initialTimeScale = Time.timeScale;
        initialFixedDeltaTime = Time.fixedDeltaTime;
        initialCameraOrthoSize = Camera.main.orthographicSize;

        if (cameraPlanes == null)
        {
            cameraPlanes = GeometryUtility.CalculateFrustumPlanes(Camera.main);
        }

        // The key suffix marks the mode (BSV for the survival fields, BTT for the time fields);
        // TransitionToBonusBoard and SaveBestScores write the same keys.
        bestDarkSurvivalScore = PlayerPrefs.GetInt("Darkside_BSV", 0);
        bestLightSurvivalScore = PlayerPrefs.GetInt("Lightside_BSV", 0);
        bestDarkTimeScore = PlayerPrefs.GetInt("Darkside_BTT", 0);
        bestLightTimeScore = PlayerPrefs.GetInt("Lightside_BTT", 0);
    }

    /// <summary>
    /// Keeps only letters and digits after trimming; for example, " Time_Mode-1 " becomes
    /// "TimeMode1", and empty input gives an empty string.
    /// </summary>
    private string CleanInputString(string inStr)
    {
        inStr = inStr.Trim();
        string finalStr = string.Empty;
        int iLEN = inStr.Length;
        for (int c = 0; c < iLEN; ++c)
        {
            char cTest = inStr[c];
            if (char.IsLetterOrDigit(cTest))
            {
                finalStr += cTest;
            }
        }
        return finalStr;
    }

    /// <summary>
    /// Update calls this once per initialisation, after AssetManager reports that loading has
    /// finished.
    /// </summary>
    private void Init()
    {
        gameMode = new GameMode();
        string kMode = string.Empty;
        // One of four SpawnPointManager names is chosen, one for each side and mode pair.
        if (timeTrial)
        {
            if (allegiance)
            {
                kMode = SpawnPointManager.Instance.TimeModeLight;
            }
            else
            {
                kMode = SpawnPointManager.Instance.TimeModeDark;
            }
        }
        else
        {
            if (allegiance)
            {
                kMode = SpawnPointManager.Instance.SurvivalLight;
            }
            else
            {
                kMode = SpawnPointManager.Instance.SurvivalDark;
            }
        }
        kMode = CleanInputString(kMode);

        gameMode.LoadModeFromFile(kMode);
        
        // Load Up 5 Targets to Start Us Off
        GameFactory.Instance.PreloadTargets(5, true);
        
        // Init(false) is used here, whereas Update re-initialises with Init(true) when the mode's
        // update reports true.
        gameMode.Init(false);

        Achievements.instance.ResetAchievementsForGameMode();
        lastWaveEnded = isLastWave = false;
        waitForLastWaveEnd = timeTrial;

        cutManager = new CutManager();

        bInitialized = true;
        currentHealth = totalHealth;

        tutorialManager = TutorialManager.Instance;

        // Posts a tutorial_trigger event to the Tutorial target that names the mode which began;
        // Reset posts the same event.
        StateMachine sm = StateMachine.MainInstance();
        SMEvent evt;
        if (timeTrial)
        {
            evt = sm.CreateEvent("tutorial_trigger", TutorialManager.TutorialTriggerIDs.eStartTimedMode);
        }
        else
        {
            evt = sm.CreateEvent("tutorial_trigger", TutorialManager.TutorialTriggerIDs.eStartSurvivalMode);
        }
        sm.PostEvent(evt, "Tutorial");
    }

    /// <summary>
    /// Restarts a round in place: the already loaded game mode is cleaned up and re-initialised
    /// instead of reloaded, and the game-session count rolls over through EndGameSession and then
    /// StartGameSession.
    /// </summary>
    public void Reset()
    {
        Debug.Log(" IN BriskGame.cs  Reset() ");

        EndGameSession();
        StartGameSession();
        
        // Stopping and dropping the last-seconds clip lets Update start it afresh when the new
        // countdown drops below 10.
        if (endOfGameAudio != null)
        {
            endOfGameAudio.Stop();
            AudioManager.OnClipCompleted(endOfGameAudio);
            endOfGameAudio = null;
        }
        LightSaber.Show(true);
        GameStarted = true;
        currentScore = displayScore = 0;
        // Restores the captured time settings and abandons any slow-motion transition by clearing
        // its flags.
        Time.timeScale = initialTimeScale;
        Time.fixedDeltaTime = initialFixedDeltaTime;
        bDoTimeTransition = false;
        bInSlowTime = false;

        lastWaveEnded = isLastWave = false;
        waitForLastWaveEnd = timeTrial;
        Camera.main.orthographicSize = initialCameraOrthoSize;

        // gameMode is null before the first Init and after Shutdown, in which case only the Init
        // in Update creates one.
        if (gameMode != null)
        {
            gameMode.CleanUp();
            gameMode.Init(false);
            Achievements.instance.ResetAchievementsForGameMode();
        }
        if (cutManager != null)
        {
            cutManager.Reset();
        }

        TargetOffscreenEffect.Clear();
        ParticleEffectFactoryInterface.Instance.DeleteLiveAutoDestructs();

        StateMachine sm = StateMachine.MainInstance();
        SMEvent evt;
        if (timeTrial)
        {
            evt = sm.CreateEvent("tutorial_trigger", TutorialManager.TutorialTriggerIDs.eStartTimedMode);
        }
        else
        {
            evt = sm.CreateEvent("tutorial_trigger", TutorialManager.TutorialTriggerIDs.eStartSurvivalMode);
        }
        StateMachine.MainInstance().PostEvent(evt, "Tutorial");
        
        GameFactory.Instance.ClearType(GameFactoryBaseObj.GameFactoryObjIDs.eOrbToGauge);
    }
	
	/// <summary>
	/// Releases the round's objects and clears bInitialized, so the next in-game Update runs Init
	/// again and builds a new GameMode and CutManager.
	/// </summary>
	public void Shutdown()
    {
        if (endOfGameAudio != null)
        {
            endOfGameAudio.Stop();
            AudioManager.OnClipCompleted(endOfGameAudio);
            endOfGameAudio = null;
        }
        LightSaber.Show(false);

        if (cutManager != null)
        {
            cutManager.Reset();
        }
        cutManager = null;
        bInitialized = false;
        if (gameMode != null)
        {
            gameMode.CleanUp();
        }
        GameFactory.Instance.ClearType(GameFactoryBaseObj.GameFactoryObjIDs.eOrbToGauge);
    	GameFactory.Instance.Clear(null);
        TargetModel.Clear();
        gameMode = null;
        GameStarted = false;
        TargetOffscreenEffect.Clear();
    }

    public void SetupDeltaTime()
    {
		// Uses the same realtime formula as Update does at timeScale zero; PauseTheGame calls it
		// so that lastUpdateTime is current at the moment of pausing.
		deltaTime = Time.realtimeSinceStartup - lastUpdateTime;
		lastUpdateTime = Time.realtimeSinceStartup;
    }

    public delegate void TimeTransitionCallback();

    /// <summary>
    /// Closes the topmost open panel in a fixed priority order: tutorial, generic popup, about,
    /// social, enter-code, then game mode. With none open, it quits when outside gameplay and no
    /// loading screen is up; during gameplay it closes the bonus board or toggles pause. Outside
    /// gameplay with a loading screen up, it does nothing.
    /// </summary>
    public void HandleBackButtonPressed()
    {
        if (TutorialManager.IsOpen)
        {
            TutorialManager.Instance.BackOutOfPanel();
        }
        else if (GenericSystem.Instance.CanBackOutOfPanel())
        {
            GenericSystem.Instance.GenericSystemPanelManagerDismiss();
        } // Quit out about the panel
        else if (AboutPanel.IsOpen)
        {
            MenuSystem.Instance.aboutPanel.BackOutOfPanel();
        }
        else if (SocialPanel.IsOpen)
        {
            MenuSystem.Instance.socialPanel.BackOutOfPanel();
        }
        else if (EnterCodePanel.IsOpen)
        {
            MenuSystem.Instance.enterCodePanel.BackOutOfPanel();
        }
        else if (GameModePanel.IsOpen)
        {
            MenuSystem.Instance.gameModePanel.BackOutOfPanel();
        }
        else
            if (StateMachine.MainInstance().isInGameState() == false && StateMachine.MainInstance().IsLoadingScreenUp() == false)
            {
                Application.Quit();
            }
        else if (StateMachine.MainInstance().isInGameState())
            {
                if (GameSystem.Instance.bonusBoardPanel != null && GameSystem.Instance.bonusBoardPanel.IsOpen())
                {
                    GameSystem.Instance.bonusBoardPanel.BackOutOfPanel();
                }
                else if (isPaused == true)
                {
                    UnPauseTheGame(ResumeState.eResume);
                }
                else
                {
                    PauseTheGame();
                }
            }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) // ANDROID BACK BUTTON (MUST BE HANDLED AT GAME LEVEL)
        {
            HandleBackButtonPressed();
        }

        // At timeScale zero, Time.deltaTime is zero, so real elapsed time is measured instead;
        // this keeps deltaTime and timeFromStart moving while paused.
        if (Time.timeScale == 0)
        {
            deltaTime = Time.realtimeSinceStartup - lastUpdateTime;
            lastUpdateTime = Time.realtimeSinceStartup;
        }
        else
        {
            // Once slow motion is back at the initial scale, fixedDeltaTime is put back if a
            // transition left it scaled.
            if ((Time.timeScale == initialTimeScale) && (Time.fixedDeltaTime != initialFixedDeltaTime))
            {
                Time.fixedDeltaTime = initialFixedDeltaTime;
            }
            deltaTime = Time.deltaTime;
        }
        timeFromStart += deltaTime;
        // Everything below is round logic and is skipped outside the game state.
        if (!StateMachine.MainInstance().isInGameState())
        {
            return;
        }

        // Init waits for AssetManager to finish loading, so the first in-game frames may return
        // here.
        if (!bInitialized)
        {
            AssetManager am = AssetManager.Instance;
            if (!am.FinishedLoading())
            {
                return;
            }
            Init();
        }

        if (!GameStarted)
        {
            return;
        }

        if (tutorialManager != null)
        {
            // The tutorial may pause the game during its update, so isPaused is checked right
            // after and timeScale is pinned to zero.
            tutorialManager.Update();
            if (isPaused)
            {
                Time.timeScale = 0;
            }
        }

        if (isPaused)
        {
            return;
        }

        if (IsGodMode)
        {
            currentHealth = totalHealth;
        }

        bool bGameOver = false;
        if (timeTrial)
        {
            if (updateTime)
            {
                currentTime = totalTime;
                updateTime = false;
            }

            // The countdown uses scaled Time.deltaTime, so slow motion slows the clock; the clamp
            // stops it at zero.
            currentTime = Mathf.Clamp(currentTime - Time.deltaTime, 0.0f, float.MaxValue);

            // A non-null endOfGameAudio keeps the clip from being started again on every frame
            // under 10 seconds.
            if (currentTime < 10 && endOfGameAudio == null)
            {
                endOfGameAudio = AudioManager.Play("game_last_seconds", 0, false);
            }

            bGameOver = (currentTime <= 0);
            if (bGameOver)
            {
                isLastWave = true;
            }
        }
        else
        {
            bGameOver = (currentHealth <= 0);
        }

        // After time runs out, each frame checks whether any active target is still inside the
        // frustum, and the round ends only when none is.
        if (waitForLastWaveEnd)
        {
            if (isLastWave && !lastWaveEnded)
            {
                lastWaveEnded = !isActiveTargetInFrustum();
            }
        }
        // Survival ends as soon as health reaches zero; time trial ends when time is up and, if
        // waiting, after the last wave clears. When TransitionToBonusBoard completes, it clears
        // GameStarted, and the early return above then keeps this block from repeating.
        if (bGameOver && (!timeTrial || !waitForLastWaveEnd || lastWaveEnded))
        {
            if (endOfGameAudio != null)
            {
                endOfGameAudio.Stop();
                AudioManager.OnClipCompleted(endOfGameAudio);
                endOfGameAudio = null;
            }
            gameMode.CleanUp();
            ParticleEffectFactoryInterface.Instance.DeleteLiveAutoDestructs();
            TransitionToBonusBoard();
            cutManager.ReportEndOfGameStats();
            cutManager.forceGauge.ShutDown();

            CheckForEOGAchievementUnlockToShow();
        }
        else
        {
            // Converts the frame delta back to roughly unscaled time, so the game mode and time
            // transitions run at real speed during slow motion; for example, initial scale 1,
            // current scale 0.01 and Time.deltaTime 0.0002 give a step of 0.02. The tiny divisor
            // avoids dividing by zero.
            float timeStep = Time.deltaTime * (InitialTimeScale / ((Time.timeScale != 0) ? Time.timeScale : 1E-09f));

            // The cut manager, unlike the game mode, receives scaled time.
            cutManager.Update(Time.deltaTime);

            if (bDoTimeTransition)
            {
                UpdateTimeTransition(timeStep);
            }

            // A true result from the mode's update restarts the mode with Init(true).
            if (gameMode.Update(timeStep))
            {
                gameMode.CleanUp();
                gameMode.Init(true);
            }
        }
    }

    public void CheckForEOGAchievementUnlockToShow()
    {
        // Shows only the first queued unlock; its close callback calls this method again, so
        // queued unlocks appear one panel at a time until the list is empty.
        if (Achievements.instance.mAchievementUnlocksToDsplay.Count > 0)
        {
            Achievement earnedA = Achievements.instance.GetAchievementWithID(Achievements.instance.mAchievementUnlocksToDsplay[0]);
            Achievements.instance.mAchievementUnlocksToDsplay.RemoveAt(0);

            GenericSystem.Instance.BringInGenericPanel(true, "Gear Unlocked", string.Empty, "Ok", string.Empty, earnedA.EarnedDescription, string.Empty, string.Empty, AchievementWindowClosed, (string.Empty), false);
        }
    }

    private void AchievementWindowClosed(int buttonID, object data)
    {
        GenericSystem.Instance.GenericSystemPanelManagerDismiss();
        CheckForEOGAchievementUnlockToShow();
    }

    public void TransitionToBonusBoard()
    {
        // Without a GameSystem it returns before clearing GameStarted.
        if (GameSystem.Instance == null)
        {
            return;
        }
        EndGameSession();

        GameSystem.Instance.bonusBoardPanel.SetFinalScore(currentScore);
        GameSystem.Instance.bonusBoardPanel.StartScoreTally();
        // The kill count shown belongs to the opposing side: dark-side kills when the player is on
        // the light side, and light-side kills otherwise.
        if (allegiance)
        {
            GameSystem.Instance.bonusBoardPanel.SetKills(cutManager.NumDarkSideKills);
        }
        else
        {
            GameSystem.Instance.bonusBoardPanel.SetKills(cutManager.NumLightSideKills);
        }
        GameSystem.Instance.bonusBoardPanel.SetComboCount(cutManager.GetTotalCombos());
        LightSaber.Show(false);

        // Loads the stored best for the current side and mode, so the comparison below is against
        // that pair.
        UpdateBestScore();
               
        Achievements.TriggerID[] triggers = new Achievements.TriggerID[] { Achievements.TriggerID.eReportScore };
        Achievements.instance.TriggerEvent(new Achievements.AchievementTriggerEventData(triggers, currentScore, string.Empty, null));

        triggers = new Achievements.TriggerID[] { Achievements.TriggerID.eGameOver };
        Achievements.instance.TriggerEvent(new Achievements.AchievementTriggerEventData(triggers, TimeTrial ? 1 : 0, string.Empty, null));
        
        // For example, a stored best of 500 and a score of 620 set bestScore to 620 and show the
        // new-best badge, while a score of 400 keeps 500; either way bestScore is then written to
        // the matching field, submitted and persisted below.
        if (currentScore > bestScore)
        {
            bestScore = currentScore;
            GameSystem.Instance.bonusBoardPanel.ShowNewBest(true);
        }
        else
        {
            GameSystem.Instance.bonusBoardPanel.ShowNewBest(false);
        }

        // CREATE TWITTER UPDATE HERE
        CreateSocialTwitterUpdate();
        
        GameSystem.Instance.BringInBonusBoardPanel();

        if (allegiance)
        {
            AudioManager.Play("Yoda_Outtro");
            if (timeTrial)
            {
                bestLightTimeScore = bestScore;
                StateMachine.MainInstance().OFSubmitLightTimeScore(bestLightTimeScore);
                PlayerPrefs.SetInt("Lightside_BTT", bestLightTimeScore);
            }
            else
            {
                bestLightSurvivalScore = bestScore;
                StateMachine.MainInstance().OFSubmitLightSurvivalScore(bestLightSurvivalScore);
                PlayerPrefs.SetInt("Lightside_BSV", bestLightSurvivalScore);
            }
        }
        else
        {
            AudioManager.Play("Maul_Outtro");
            if (timeTrial)
            {
                bestDarkTimeScore = bestScore;
                StateMachine.MainInstance().OFSubmitDarkTimeScore(bestDarkTimeScore);
                PlayerPrefs.SetInt("Darkside_BTT", bestDarkTimeScore);
            }
            else
            {
                bestDarkSurvivalScore = bestScore;
                StateMachine.MainInstance().OFSubmitDarkSurvivalScore(bestDarkSurvivalScore);
                PlayerPrefs.SetInt("Darkside_BSV", bestDarkSurvivalScore);
            }
        }

        // Writes all four bests again and flushes them to disk with PlayerPrefs.Save.
        SaveBestScores();

        GameStarted = false;
    }

    public void SaveBestScores()
    {
        // PauseTheGame calls this as well as TransitionToBonusBoard, so the bests reach disk
        // whenever the game pauses.
        PlayerPrefs.SetInt("Lightside_BTT", bestLightTimeScore);
        PlayerPrefs.SetInt("Lightside_BSV", bestLightSurvivalScore);

        PlayerPrefs.SetInt("Darkside_BTT", bestDarkTimeScore);
        PlayerPrefs.SetInt("Darkside_BSV", bestDarkSurvivalScore);
        PlayerPrefs.Save();
    }

    public void UpdateBestScore()
    {
        // Maps the side and mode pair onto one of the four stored bests without comparing
        // anything.
        if (allegiance)
        {
            if (timeTrial)
            {
                bestScore = bestLightTimeScore;
            }
            else
            {
                bestScore = bestLightSurvivalScore;
            }
        }
        else
        {
            if (timeTrial)
            {
                bestScore = bestDarkTimeScore;
            }
            else
            {
                bestScore = bestDarkSurvivalScore;
            }
        }
    }

    public void PauseTheGame()
    {
        // The default pause asks for the pause menu, which opens only after the saber's pause
        // handling calls back.
        PauseTheGame(true);
    }

    public void PauseTheGame(bool bDoPauseMenu)
    {
        if (endOfGameAudio != null)
        {
            endOfGameAudio.Pause();
        }
        if (cutManager != null && cutManager.forceGauge != null)
        {
            cutManager.forceGauge.GameDidPause();
        }
        SetupDeltaTime();
        // Freeze-frame turns pause into a menu-less toggle: a menu request while already paused
        // unfreezes and resumes; otherwise the game freezes, with bIsFrozen marking freezes that
        // came from a menu request.
        if (FreezeFrameOn)
        {
            if (isPaused)
            {
                if (bDoPauseMenu)
                {
                    bIsFrozen = false;
                    UnPauseTheGame(ResumeState.eResume);
                }
                return;
            }
            if (bDoPauseMenu)
            {
                bIsFrozen = true;
            }
            bDoPauseMenu = false;
        }
        currentResumeState = ResumeState.ePaused;
        // Stops game time, while Update keeps deltaTime advancing through its realtime path.
        Time.timeScale = 0;
        isPaused = true;

        AudioManager.Instance.FadeOutMusic();

        // The saber calls PauseGameDelegate after its pause handling, which opens the pause panel;
        // passing null pauses with no panel.
        if (bDoPauseMenu)
        {
            LightSaber.Instance.OnPause(PauseGameDelegate);
        }
        else
        {
            LightSaber.Instance.OnPause(null);
        }

        // Save all of the Best Scores to PlayerPrefs (if there are any new ones)
        SaveBestScores();
    }

    public void PauseGameDelegate()
    {
        if (PauseSystem.Instance != null)
        {
            PauseSystem.Instance.BringInPanel("PausePanel");
        }
    }

    public void UnPauseTheGame(ResumeState resumeState)
    {
        currentResumeState = resumeState;

	// Restart the last_five_seconds sound if need to.
	if (endOfGameAudio != null)
	{
	    // Seeks the last-seconds clip to match the remaining time; for example, a 10-second clip
	    // with 7 seconds left resumes at 3 seconds.
	    endOfGameAudio.time = endOfGameAudio.clip.length - currentTime;
	    endOfGameAudio.Play();
	}

        if (cutManager != null && cutManager.forceGauge != null)
        {
            cutManager.forceGauge.GameDidUnpause();
        }

        // During a menu-requested freeze nothing further runs here, so timeScale stays zero and
        // isPaused stays set.
        if (FreezeFrameOn && bIsFrozen)
        {
            return;
        }

        if (PauseSystem.Instance)
        {
            PauseSystem.Instance.PauseSystemPanelManagerDismiss();
        }


        // During a round the saber plays its resume handling and then calls ResumeGameDelegate;
        // otherwise time resumes at once.
        if (GameStarted)
        {
            LightSaber.Instance.OnResume(ResumeGameDelegate);
            AudioManager.Instance.FadeInMusic();
        }
        else
        {
            ResumeGameDelegate();
        }
    }

    public void ResumeGameDelegate()
    {
        if (currentResumeState == ResumeState.eResume)
        {
            Time.timeScale = 1f;
        }
        else
        {
            Time.timeScale = 1f;
        }
        // fixedDeltaTime is rescaled with timeScale; for example, an initial 0.02 at scale 1 gives
        // 0.02.
        Time.fixedDeltaTime = Time.timeScale * initialFixedDeltaTime;
        isPaused = false;
        bIsFrozen = false;
    }

    public void CheckTempPanelOpen(int inCurrent)
    {
        // Dismisses the generic panel only when the given item matches the enter-code panel's
        // current item.
        if (MenuSystem.Instance.enterCodePanel == null)
        {
            return;
        }

        if (inCurrent == MenuSystem.Instance.enterCodePanel.CurrentItem)
        {
            GenericSystem.Instance.GenericSystemPanelManagerDismiss();
        }
    }

    /// <summary>
    /// Slow motion runs at 1 / kOneOverSlowSpeed, so 100 gives a time scale of 0.01; the ease times
    /// are measured in the unscaled step passed from Update.
    /// </summary>
    float kOneOverSlowSpeed = 100.0f;
    float kSpeedTransitionTimeIn = 0.5f;
    float kSpeedTransitionTimeOut = 1.5f;

    public float OneOverSlowSpeed
    {
        get { return kOneOverSlowSpeed; }
        set { kOneOverSlowSpeed = value; }
    }
    public float EaseInSlow
    {
        get { return kSpeedTransitionTimeIn; }
        set { kSpeedTransitionTimeIn = value; }
    }
    public float EaseOutSlow
    {
        get { return kSpeedTransitionTimeOut; }
        set { kSpeedTransitionTimeOut = value; }
    }
    /// <summary>
    /// Returns false without changing anything while already slowing or slowed; a zero
    /// kOneOverSlowSpeed is replaced by 1000, giving a target of 0.001. Negative arguments select
    /// the configured scale and ease-in time.
    /// </summary>
    public bool BeginSlowTime(float slowTime = -1, float easeIn = -1, TimeTransitionCallback callback = null)
    {
        if (bInSlowTime)
        {  // If we are currently In Slow Time - just return (nothing to do).
            return false;
        }
        if (kOneOverSlowSpeed == 0)
        {
            kOneOverSlowSpeed = 1000; // Some really slow time scale
        }

        bInSlowTime = true;
        endTimeScale = (slowTime < 0) ? (1.0f / kOneOverSlowSpeed) : slowTime;
        speedTransitionTime = (easeIn < 0) ? kSpeedTransitionTimeIn : easeIn;
        BeginTimeTransition(callback);

        return true;
    }
    /// <summary>
    /// Eases back toward the initial scale whether or not slow time was active; EndTimeTransition
    /// clears bInSlowTime once the scale lands on InitialTimeScale.
    /// </summary>
    public void EndSlowTime(float easeOut = -1, TimeTransitionCallback callback = null)
    {
        endTimeScale = InitialTimeScale;
        speedTransitionTime = (easeOut < 0) ? kSpeedTransitionTimeOut : easeOut;
        BeginTimeTransition(callback);
    }

    private float startTimeScale;
    private float endTimeScale;

    private float transitionTime = 0.0f;
    private float speedTransitionTime;
    private bool bDoTimeTransition = false;
    private TimeTransitionCallback timeTransitionCallback = null;
    private bool bInSlowTime = false;

    /// <summary>
    /// Starts from the current scale, so a transition begun part-way continues from there, and any
    /// pending callback is replaced.
    /// </summary>
    private void BeginTimeTransition(TimeTransitionCallback callback = null)
    {
        startTimeScale = Time.timeScale;
        transitionTime = 0.0f;
        bDoTimeTransition = true;
        timeTransitionCallback = callback;
    }

    private void EndTimeTransition()
    {
        // Snaps to the target scale, matches fixedDeltaTime to it, then invokes the callback once
        // and clears it.
        Time.timeScale = endTimeScale;
        Time.fixedDeltaTime = Time.timeScale * InitialFixedDeltaTime;
        bDoTimeTransition = false;
        if (Time.timeScale == InitialTimeScale)
        {
            bInSlowTime = false;
        }
        if (timeTransitionCallback != null)
        {
            timeTransitionCallback();
            timeTransitionCallback = null;
        }
    }

    private void UpdateTimeTransition(float dt)
    {
        // Advanced from Update with the unscaled timeStep; a zero duration finishes on the first
        // call.
        transitionTime += dt;
        if ((transitionTime > speedTransitionTime) || (speedTransitionTime == 0.0f))
        {
            EndTimeTransition();
            return;
        }
        // Sine ease-out: halfway through, t = sin(π/4) ≈ 0.71, so a transition from 1 to 0.01 sits
        // at about 0.30.
        float t = Mathf.Sin((transitionTime / speedTransitionTime) * Mathf.PI * 0.5f);
        Time.timeScale = Mathf.Lerp(startTimeScale, endTimeScale, t);
        Time.fixedDeltaTime = Time.timeScale * initialFixedDeltaTime;
    }

    public bool isActiveTargetInFrustum()
    {
        List<Target> activeTargets = GameFactory.Instance.activeTargets;
        // True as soon as any active target reports being inside the frustum; an empty list gives
        // false.
        foreach (Target target in activeTargets)
        {
            if (target.targetModel.isInFrustrum())
            {
                return true;
            }
        }
        return false;
    }

    public void AddScore(int score, bool toTotalScore, bool toDisplayScore)
    {
        if (toTotalScore)
        {
            // The total is floored at zero, and the display score is clamped to the total; for
            // example, a total of 100 and a display of 90 plus 20 to the display only gives 100.
            currentScore = Mathf.Max(0, Instance.currentScore + score);
        }
        if (toDisplayScore)
        {
            displayScore = Mathf.Clamp(Instance.displayScore + score, 0, currentScore);
        }
    }

    public void CreateSocialTwitterUpdate()
    {
        if (socialTwitterUpdateDisabled)
        {
            return;
        }
        // Adds the component to this GameObject on first use and reuses it afterwards.
        if (socialTwitterUpdate == null)
        {
            socialTwitterUpdate = (SocialTwitterUpdate)gameObject.AddComponent(typeof(SocialTwitterUpdate));
        }
    }

    public void DestroySocialTwitterUpdate()
    {
        if (socialTwitterUpdateDisabled)
        {
            return;
        }
        // Unity's equality check treats a destroyed component as null, so a later
        // CreateSocialTwitterUpdate adds a new one.
        if (socialTwitterUpdate)
        {
            Destroy(socialTwitterUpdate);
        }
    }

    public void DisableSocialTwitterUpdate()
    {
        this.socialTwitterUpdateDisabled = true;
    }

    public void SocialTwitterUpdatePanel(string msg)
    {
        string s = msg.Replace("(R)", ";");
        s = s.Replace("(TM)", "$");
        // The panel shows the altered copy s, while the unaltered msg is what gets posted through
        // the state machine.
        GenericSystem.Instance.BringInGenericPanel(false, "Message Sent: ", "Okay", string.Empty, string.Empty, "\"" + s + "\"", string.Empty, "to your Twitter account.\n", SocialInput, null, false);
        StateMachine.MainInstance().PostTweet(msg);
    }

    private void SocialInput(int buttonID, System.Object data)
    {
        GenericSystem.Instance.GenericSystemPanelManagerDismiss();
    }



    /// <summary>
    /// Logs the names of background textures, hilt objects and looping audio clips.
    /// </summary>
    public static void IndexAssets()
    {
        // Collected in three passes (textures, then GameObjects, then audio clips) and logged in
        // that order after a header line; FindObjectsOfTypeAll also returns loaded objects that
        // are not in the scene.
        List<UnityEngine.Object> mObjList = new List<UnityEngine.Object>();

        // Backgrounds
        UnityEngine.Object[] found = Resources.FindObjectsOfTypeAll(typeof(Texture));
        foreach (UnityEngine.Object t in found)
        {
            if (t.name.StartsWith("Backgrounds_"))
            {
                mObjList.Add(t);
            }
        }
        // Hilts
        found = Resources.FindObjectsOfTypeAll(typeof(GameObject));
        foreach (UnityEngine.Object t in found)
        {
            if (t.name.StartsWith("Hilts_"))
            {
                mObjList.Add(t);
            }
        }
        // Audio
        found = Resources.FindObjectsOfTypeAll(typeof(AudioClip));
        foreach (UnityEngine.Object t in found)
        {
            if (t.name.EndsWith("_loop"))
            {
                mObjList.Add(t);
            }
        }

        Debug.Log("BEGIN ASSET INDEX");
        foreach (UnityEngine.Object t in mObjList)
        {
            Debug.Log(t.name);
        }
    }
    public const string MenuMusicName = "Menu_loop";
    public const string LightSideMusicName = "Menu_loop";
    public const string DarkSideMusicName = "Empire_loop";
}
