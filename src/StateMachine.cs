using UnityEngine;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;
using System;
using MTools;

/// <summary>
/// Singleton framework core: owns the named states, the event pools and listener tables, the
/// service wrappers and the pop-up queue. MainInstance builds it on first use, and SMSystemUpdate
/// drives Update each frame.
/// </summary>
public class StateMachine  {
    /// <summary>
    /// The m_ game states.
    /// </summary>
    MDictionary mGameStates;
    /// <summary>
    /// The m_ blank state.
    /// </summary>
    SMBaseState mBlankState;
    /// <summary>
    /// The m_ current state.
    /// </summary>
    SMBaseState mCurrentState;
    /// <summary>
    /// The m_ next state.
    /// </summary>
    SMBaseState mNextState;

    /// <summary>
    /// SMSubState
    /// internal substates used to manage the static number of states
    /// </summary>
    enum SMSubState {
        LOADING,    // Loading the next state
        UNLOADING,  // Unloading the previous state
        RUNNING,    // Running the current state
        LOADING_ANIMATION_IN,  // Loading animation is playing when unloading
        LOADING_ANIMATION_OUT,  // Loading animation is playing when loading
    };

    /// <summary>
    /// SMLoadAnimation
    /// how we want to transition the loading screen in and out
    /// </summary>
    public enum SMLoadAnimation {
        FADE_IN,        // Transition from the previous State to the Load Screen with a fade 
        FADE_OUT,       // Fade the Load Screen out to the Next state
        CROSS_FADE,     // Cross fade between the loading screen and the states
        NONE,           // No special Animation
    };

    SMSubState mSubstate;

    /// <summary>
    /// Holds the animation chosen by the current state for the transition now running. It is
    /// overwritten when a load starts and again when it ends.
    /// </summary>
    SMLoadAnimation mLoadingAnimation = SMLoadAnimation.NONE;

    // Events
    MDictionary mRegistedEvents;
    
    // Delegation
    MDictionary mRegisteredDelegates;

    // Broadcasting
    MArray mBroadcastEvents;

    // Broadcast reciever events
    private MDictionary mDelegateRegisterdEvents;

    // OpenFeint Manager
    private OpenFeintManager mOpenFeint = null;

    // UAirship Manager
    private UAirshipManager mUAirship = null;

    // SocialNetwork Manager that handles Facebook & Twitter
    private SocialNetworkManager mSocialNetwork = null;

    // TapJoy Manager
    private TapjoyManager mTapjoyManager = null;

    // mPanelQueue stores generic panels to be shown
    private MArray mPanelQueue = new MArray(2);

    // Because generic panels only show during menus, we display the one when the game
    // hits the menu - simulating that the message is handed to the menu(s) immediately
    bool mPanelQueuePanelOpen = false;

    // Need a delay before showing subsequent panels
    private float mPanelDelayTimer = 0.0f;


    /// <summary>
    /// Initializes a new instance of the <see cref="StateMachine"/> class.
    /// </summary>
    public StateMachine() {
        // Runs before any collection below is allocated, so the report covers only arrays made
        // after this point.
        MArray.ClearArrayReport();

        mGameStates = new MDictionary(4);

        mRegistedEvents = new MDictionary(12);


        mRegisteredDelegates = new MDictionary(2);

        mBroadcastEvents = new MArray(2);

        mDelegateRegisterdEvents = new MDictionary();


    }

    /// <summary>
    /// -1 means not yet read. It is cached once per run, so a later write of the key does not
    /// change the answer until the next launch.
    /// </summary>
    static sbyte mFirstRun = -1;
    /// <summary>
    /// Determines whether this instance is first run. Returns true, if so.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is first run; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsFirstRun() {
        // The result is 1 while the marker key is absent, as on a fresh install.
        if (mFirstRun == -1) {
            if (PlayerPrefs.HasKey("InstalledPrimaryFiles")) {
                mFirstRun = 0;
            } else {
                mFirstRun = 1;
            }
        }

        return mFirstRun == 1;
    }

    static string mUniqueID = null;

    /// <summary>
    /// Gets the unique user ID.
    /// </summary>
    /// <returns>The user ID.</returns>
    public static string UniqueUserID() {
        if (mUniqueID == null) {

            // A stored ID always wins. A new one is generated only when the stored value is
            // missing or empty.
            mUniqueID = PlayerPrefs.GetString("UserUniqueID", string.Empty);

            if (string.IsNullOrEmpty(mUniqueID)) {
                try {
                    long stamp = MTools.MTime.ConstantTimeStamp();
                    string returnVal = "A";
                    int rand;
                    // The generator is seeded from the same timestamp source, so two IDs made
                    // within the same timestamp share the random part.
                    System.Random r = new System.Random((int)MTools.MTime.ConstantTimeStamp());
                    rand = r.Next();
                    // This keeps the random part in 0..256. For example, 1000 becomes 1000 % 256 =
                    // 232, and a value of exactly 256 is not reduced.
                    if (rand > 256) {
                        rand = rand % 256;
                    }

                    returnVal += rand.ToString();
                    // The stamp is the timestamp added to itself plus seconds since startup. For
                    // example, 1000 + 1000 + 3 gives 2003, which is appended after "A" and the
                    // random part.
                    stamp += MTools.MTime.ConstantTimeStamp();
                    stamp += (long)Time.realtimeSinceStartup;
                    returnVal += stamp.ToString();

                    mUniqueID = returnVal;
                } catch (Exception e) {
                    Debug.Log(e.Message);
                    // If generation throws, the fallback ID is just the timestamp, and it is
                    // persisted like any other.
                    mUniqueID = MTools.MTime.ConstantTimeStamp().ToString();
                }

                // Written once, so later calls and later launches return the same ID.
                PlayerPrefs.SetString("UserUniqueID", mUniqueID);
            }
        }

        return mUniqueID;
    }

    /// <summary>
    /// Inits the state machine.
    /// </summary>
    public void InitGameMachine() {
        // Setup some default events to reduce garbage in the future
        SMEventTemplate<SMEventGeneric>.RegisterEvent();

        // Set Update Loop
        GameObject go = new GameObject("SMSystem");
        // The update driver must outlive scene loads, because states switch scenes while the
        // machine keeps running.
        GameObject.DontDestroyOnLoad(go);
        SMSystemUpdate update = go.AddComponent<SMSystemUpdate>();
        // The component calls back into this instance, so the machine must exist before the first
        // frame ticks.
        update.smInstance = this;

        SMInitState initState = new SMInitState();
        // Registration order fixes the numeric IDs: INIT is 0, MENU is 1, GAME is 2. The int
        // overload of SwitchState depends on this order.
        AddState(initState, "INIT");

        SMMenuState menuState = new SMMenuState();
        AddState(menuState, "MENU");

        SMGameState gameState = new SMGameState();
        AddState(gameState, "GAME");

        // Start the setup cycle
        SwitchState("INIT");
    }

    /// <summary>
    /// Each service wrapper is created at most once, and a second Init call is a no-op. Every
    /// forwarding method below quietly does nothing (or returns false/empty) until its Init has
    /// run.
    /// </summary>
    public void InitSocialNetwork() {
        if (mSocialNetwork != null) {
            return;
        }
        mSocialNetwork = new SocialNetworkManager();
        if (mSocialNetwork != null) {
            mSocialNetwork.Initialize();
        }
    }

    public void PostToFacebook(string description) {
        if (mSocialNetwork != null) {
            mSocialNetwork.LaunchPost(description, null, null, null);
        }
    }
    public void PostToFacebook(string description, string link, string icon, string appName) {
        if (mSocialNetwork != null) {
            mSocialNetwork.LaunchPost(description, link, icon, appName);
        }
    }

    public void LaunchTwitterCredentials() {
        if (mSocialNetwork != null) {
            mSocialNetwork.LaunchTwitter();
        }
    }

    public bool IsTwitterAuthorized() {
        if (mSocialNetwork != null) {
            return mSocialNetwork.IsTwitterAuthorized();
        }
        return false;
    }

    public void PostTweet(string text) {
        if (mSocialNetwork != null) {
            mSocialNetwork.Tweet(text);
        }
    }


    public void InitUAirship(bool production) {
        if  (mUAirship != null) {
            return;
        }
        mUAirship = new UAirshipManager();
        if (mUAirship != null) {
            mUAirship.SetupUAirship(production);
        }
    }

    public void InitTapjoy() {
        if (mTapjoyManager != null) {
            return;
        }
        mTapjoyManager = new TapjoyManager();
    }

    /// <summary>
    /// Creates the offer-wall wrapper on demand, so this method never returns null.
    /// </summary>
    public TapjoyManager GetTapJoyInstance() {
        if (mTapjoyManager == null) {
            InitTapjoy();
        }
        return mTapjoyManager;
    }

    public void InitOpenFeint() {
        if (mOpenFeint != null) {
            return;
        }
        mOpenFeint = new OpenFeintManager();
        if (mOpenFeint != null) {
            mOpenFeint.InitAndLoginOpenFeint();
        }
    }


    public string OFGetUserName() {
        if (mOpenFeint != null) {
            return mOpenFeint.GetUserName();
        }
        return string.Empty;
    }

    public string OFGetUserID() {
        if (mOpenFeint != null) {
            return mOpenFeint.GetUserID();
        }
        return string.Empty;
    }

    public void OFLogout() {
        if (mOpenFeint != null) {
            mOpenFeint.Logout();
        }
    }

    public bool OFHasApproved() {
        if (mOpenFeint != null) {
            return mOpenFeint.HasApprovedFeint();
        }
        return false;
    }

    public void OFUnlockAchievement(int id, double percent, bool notify) {
        if (mOpenFeint == null) {
            return;
        }

        mOpenFeint.UnlockAchievement(id, percent, notify);
    }

    public bool OFIsAchievementUnlocked(int index) {
        if (mOpenFeint == null) {
            return false;
        }

        return mOpenFeint.GetOpenFeintDelegate().IsAchievementUnlocked(index);
    }

    public void OFSubmitLightSurvivalScore(int score) {
        if (mOpenFeint != null) {
            mOpenFeint.SubmitScoreByID(OpenFeintManager.LIGHT_SURVIVAL_ID, score);
        }
    }

    public void OFSubmitDarkSurvivalScore(int score) {
        if (mOpenFeint != null) {
            mOpenFeint.SubmitScoreByID(OpenFeintManager.DARK_SURVIVAL_ID, score);
        }
    }

    public void OFSubmitLightTimeScore(int score) {
        if (mOpenFeint != null) {
            mOpenFeint.SubmitScoreByID(OpenFeintManager.LIGHT_TIME_ID, score);
        }
    }

    public void OFSubmitDarkTimeScore(int score) {
        if (mOpenFeint != null) {
            mOpenFeint.SubmitScoreByID(OpenFeintManager.DARK_TIME_ID, score);
        }
    }

    public void OFBringUpGCAchievements() {
        if (mOpenFeint != null) {
            mOpenFeint.BringUpGameCenterAchievements();
        }
    }

    public void OFBringUpGCLeaderboards(string leaderboardID) {
        if (mOpenFeint != null) {
            mOpenFeint.BringUpGameCenterLeaderboards(leaderboardID);
        }
    }

    public bool OFIsUsingGameCenter() {
        if (mOpenFeint != null) {
            return mOpenFeint.IsUsingGameCenter();
        }
        return false;
    }

    public bool OFIsLoggedIntoGameCenter() {
        if (mOpenFeint != null) {
            return mOpenFeint.IsLoggedIntoGameCenter();
        }
        return false;
    }

    public void OFBringUpDashboard() {
        if (mOpenFeint != null) {
            mOpenFeint.BringUpOpenFeintDashboard();
        }
    }

    public void OFBringUpAchievements() {
        if (mOpenFeint != null) {
            mOpenFeint.BringUpOpenFeintAchievements();
        }
    }

    public void OFBringUpLeaderboards() {
        if (mOpenFeint != null) {
            mOpenFeint.BringUpOpenFeintLeaderboards();
        }
    }

    public void OFBringUpSocialNotification(string text, string imagePath, string url) {
        if (mOpenFeint != null) {
            mOpenFeint.BringUpOpenFeintSocialNotification(text, imagePath, url);
        }
    }

    static StateMachine g_MainInstance = null;

    /// <summary>
    /// Gets the main instance.
    /// </summary>
    /// <returns>
    /// The main instance.
    /// </returns>
    public static StateMachine MainInstance() {
        // Building the instance also registers the states and starts the switch to INIT. That
        // means the first caller triggers the whole boot sequence.
        if (g_MainInstance == null) {
            g_MainInstance = new StateMachine();
            g_MainInstance.InitGameMachine();
        }
        return g_MainInstance;
    }

    /// <summary>
    /// Whether the game was inited.
    /// </summary>
    public static bool GameWasInited = false;

    /// <summary>
    /// Adds the state.
    /// </summary>
    /// <returns>
    /// Return -1 if it fails, 0 < index < numstates if it succeeds.
    /// </returns>
    /// <param name="state">
    /// State.
    /// </param>
    /// <param name="stateName">
    /// State name.
    /// </param>
    public int AddState(SMBaseState state, string stateName) {
        int returnVal = -1;
        if (state != null && stateName != null) {
            // The returned index is the count after insertion minus one, so it relies on addValue
            // appending at the end.
            this.mGameStates.addValue(state, stateName);
            returnVal = this.mGameStates.count() - 1;
            // Called only after the state is stored, so OnRegister can already find itself in the
            // table.
            state.OnRegister();
        }

        return returnVal;
    }

    /// <summary>
    /// Removes the state.
    /// 
    /// 
    /// DEPRECATED FUNCTION
    /// </summary>
    /// <param name="stateID">
    /// The ID for the state we want to remove.
    /// </param>
    public void RemoveState(int stateID) {
        // Removed slots are replaced by a shared blank state rather than deleted, so the IDs of
        // later states do not shift.
        if (mBlankState == null) {
            mBlankState = new SMBaseState();
        }

        MArray arr = this.mGameStates.allValues();
        if (stateID < arr.count() && stateID >= 0) {
            arr.setObjectAtIndex(mBlankState, stateID);
        }
    }
    

    /// <summary>
    /// Update the state machine
    /// </summary>
    public void Update() {
        // Queued events are delivered before the substate advances. This runs even when no state
        // is current, so posted traffic still drains.
        HandleStateMachineEvents();

        if (mCurrentState == null) {
            return;
        }

        switch (mSubstate) {
            // CASE: Loading Animation is playing when unloading
            case SMSubState.LOADING_ANIMATION_IN:
                // Unloading starts only once the fade-in has fully covered the screen, so the old
                // state is never torn down while it is still visible.
                if (LoadingScreen.IsInLoadingSequence()) {
                    mCurrentState.OnExit();
                    mCurrentState.OnUnloadingBegin();
                    mSubstate = SMSubState.UNLOADING;
                }
                break;

            // CASE: Loading Animation is playing when loading
            case SMSubState.LOADING_ANIMATION_OUT:
                // OnEnter is deferred until the fade-out finishes, so the new state starts its
                // logic only when it is fully visible.
                if (!LoadingScreen.IsLoadingScreenUp()) {
                    mCurrentState.OnEnter();
                    mCurrentState.LoadingScreenRemoved();
                    mSubstate = SMSubState.RUNNING;
                }
                break;

                // CASE: Loading New State
            case SMSubState.LOADING:
                // OnLoadingState returning false means loading is finished. While it returns true
                // the state stays in LOADING and is polled every frame.
                if (mCurrentState.OnLoadingState() == false) {
                    mCurrentState.OnLoadingEnd();

                    mLoadingAnimation = mCurrentState.ExitLoadingScreenWithAnimation();
                    if (mLoadingAnimation == SMLoadAnimation.FADE_OUT) {
                        RemoveLoadingScreenWithFadeOut();
                        mSubstate = SMSubState.LOADING_ANIMATION_OUT;
                    } else if (mLoadingAnimation == SMLoadAnimation.CROSS_FADE) {
                        RemoveLoadingScreenWithCrossFade();
                        mSubstate = SMSubState.LOADING_ANIMATION_OUT;
                    } else {
                        // With no animation, OnEnter runs before the screen closes, unlike the
                        // animated paths where it runs after. Close can also be refused by
                        // CanCloseLoadingScreen.
                        mCurrentState.OnEnter();
                        RemoveLoadingScreen();
                        mCurrentState.LoadingScreenRemoved();
                        mSubstate = SMSubState.RUNNING;
                    }
                }
                break;

                // CASE: Running the current state
            case SMSubState.RUNNING:
                mCurrentState.OnUpdate();
                break;

                // CASE: Unloading the previous state
            case SMSubState.UNLOADING:
                // Like loading, unloading is polled each frame until OnUnloadingState returns
                // false.
                if (mCurrentState.OnUnloadingState() == false) {
                    if (mCurrentState != null) {
                        mCurrentState.OnUnloadingEnd();
                    }
                    // The pending target becomes current here. A null target leaves the machine
                    // idle, because Update returns early on a null current state.
                    mCurrentState = mNextState;
                    mNextState = null;

                    if (mCurrentState != null)
                        mCurrentState.OnLoadingBegin();
                    mSubstate = SMSubState.LOADING;
                }
                break;
        }


        /****************************
         * 
         *  Generic Panel Queue Processing
         * 
         * *****************************/
        if (mPanelQueue.count() == 0) {
            // The panel queue is serviced only in frames where the state work above did not return
            // early.
            return;
        }
        
        // Only one queued panel is shown at a time. The close handler clears this flag.
        if (mPanelQueuePanelOpen) {
            return;
        }

        if (GenericSystem.Instance.IsGenericPanelInUse()) {
            return;
        }

        // A gap of 0.5 s of frame time, set on close, separates consecutive queued panels.
        if (mPanelDelayTimer > 0.0f) {
            mPanelDelayTimer -= Time.deltaTime;
            return;
        }

        bool InMenuState = ! isInGameState();

        // The loop scans in queue order, so a menu-only panel that is blocked during gameplay does
        // not stop later non-menu-only panels from showing.
        for (int ix = mPanelQueue.count(), i = 0; i < ix; ++i) {
            bool bBringPanelUp = false;
            SMGenericPanelQueueObject panelObj = (SMGenericPanelQueueObject)mPanelQueue.objectAtIndex(i);

            if (! panelObj.menuOnly || (panelObj.menuOnly && InMenuState)) {
                GenericSystem.Instance.BringInGenericPanel(
                    false,
                    panelObj.titleText,
                    panelObj.buttonText0,
                    panelObj.buttonText1,
                    string.Empty,
                    panelObj.mainText,
                    string.Empty,
                    string.Empty,
                    new GenericPanel.PanelInputDelegate(HandleGenericPanelClose),
                    null,
                    false);

                bBringPanelUp = true;
            }

            if (bBringPanelUp) {
                // Removing the entry while indexing is safe only because the loop breaks right
                // after.
                mPanelQueue.removeObjectAtIndex(i);
                mPanelQueuePanelOpen = true;
                break;
            }
        }
    }

    // Handles generic panel close events...
    // This allows there to be several generic panels, but only one at a time
    private void HandleGenericPanelClose(int buttonID, object data) {
        // Starts the gap before the next queued panel.
        mPanelDelayTimer = 0.5f;
        GenericSystem.Instance.GenericSystemPanelManagerDismiss();
        mPanelQueuePanelOpen = false;
    }


    /// <summary>
    /// Add a Generic Panel to the system - 
    /// If main menu is not up when the addition is first queued, it will remain in queue until the main menu is next loaded
    /// </summary>
    /// <param name="title"></param>
    /// <param name="button0"></param>
    /// <param name="button1"></param>
    /// <param name="text"></param>
    public void AddGenericPanel(string title, string button0, string button1, string text, bool menuOnly) {
        SMGenericPanelQueueObject queueObj = new SMGenericPanelQueueObject();
        queueObj.buttonText0 = button0;
        queueObj.buttonText1 = button1;
        queueObj.mainText = text;
        queueObj.titleText = title;
        queueObj.menuOnly = menuOnly;
        mPanelQueue.addObject(queueObj);
    }

    /// <summary>
    /// Queue entry for a pop-up. menuOnly defaults to true, so an entry waits for a non-game state
    /// unless the caller says otherwise.
    /// </summary>
    public class SMGenericPanelQueueObject {
        public string buttonText0 = string.Empty;
        public string buttonText1 = string.Empty;
        public string titleText = string.Empty;
        public string mainText = string.Empty;
        public bool menuOnly = true;
    }

    /// <summary>
    /// Switchs the state.
    /// </summary>
    /// <param name="stateName">
    /// State name.
    /// </param>
    public void SwitchState(string stateName) {
        SwitchState(stateName, false);
    }

    /// <summary>
    /// Switchs the state.
    /// </summary>
    /// <param name="stateName">
    /// State name.
    /// </param>
    /// <param name="fastLoad">
    /// Fast load.
    /// </param>
    public void SwitchState(string stateName, bool fastLoad) {
        if (stateName == null)
            return;
        // An unknown name maps to -1, which the int overload ignores.
        SwitchState(
            this.mGameStates.indexOfObjectWithKey(stateName),
            fastLoad
        );

    }

    /// <summary>
    /// Switchs the state.
    /// </summary>
    /// <param name="stID">
    /// An ID for the state we want to switch to
    /// </param>
    /// <param name="fastLoad">
    /// Fast load.
    /// </param>
    public void SwitchState(int stID, bool fastLoad) {
        // Rejects only -1 and indices that are too high. Other negative IDs are not filtered here.
        if (stID == -1 || stID >= this.mGameStates.count()) {
            return;
        }

        MArray arr = this.mGameStates.allValues();

        SMBaseState state = (SMBaseState)arr.objectAtIndex(stID);

        SwitchState(state, fastLoad);
    }

    /// <summary>
    /// Switchs the state.
    /// </summary>
    /// <param name="st">
    /// A reference to the state we want to switch to.
    /// </param>
    /// <param name="fastLoad">
    /// Fast load.
    /// </param>
    public void SwitchState(SMBaseState st, bool fastLoad) {
        // The fast path blocks the frame: it spins on unload and load until each reports done,
        // with no animations and no UNLOADING/LOADING substates.
        if (fastLoad == true) {
            DisplayLoadingScreen();
            if (mCurrentState != null) {
                mCurrentState.OnExit();
                // Busy-waits inside this call. A state that keeps returning true here hangs the
                // game.
                while (mCurrentState.OnUnloadingState()) {
                }
            }

            mNextState = null;
            mCurrentState = st;
            if (st != null) {
                while (mCurrentState.OnLoadingState()) {
                }
                // In the fast path OnLoadingBegin and OnLoadingEnd are never called, only OnEnter.
                st.OnEnter();
            }
            RemoveLoadingScreen();
        } else {
            mNextState = st;

            // CASE: There is no current state
            if (mCurrentState == null || mCurrentState == mBlankState) {
                DisplayLoadingScreen();
                mCurrentState = mNextState;
                // OnEnter runs in the LOADING case once loading ends.
                mCurrentState.OnLoadingBegin();
                mSubstate = SMSubState.LOADING;
                mNextState = null;
            } else {
                // On this path the current state's LoadingScreenOpened is called here, and it is
                // called a second time on the cross-fade and no-animation branches below.
                mCurrentState.LoadingScreenOpened();

                mLoadingAnimation = mCurrentState.EnterLoadingScreenWithAnimation();
                // FADE_IN and CROSS_FADE defer OnExit and unloading until the loading screen is
                // fully in, which is handled in the LOADING_ANIMATION_IN case. Any other value
                // unloads immediately.
                if (mLoadingAnimation == SMLoadAnimation.FADE_IN) {
                    DisplayLoadingScreenWithFadeIn();
                    mSubstate = SMSubState.LOADING_ANIMATION_IN;
                } else if (mLoadingAnimation == SMLoadAnimation.CROSS_FADE) {
                    DisplayLoadingScreenWithCrossFade();
                    mCurrentState.LoadingScreenOpened();
                    mSubstate = SMSubState.LOADING_ANIMATION_IN;
                } else {
                    DisplayLoadingScreen();
                    mCurrentState.LoadingScreenOpened();
                    mCurrentState.OnExit();
                    mCurrentState.OnUnloadingBegin();
                    mSubstate = SMSubState.UNLOADING;
                }
            }
        }
    }

    public bool isInGameState() {
        if (mCurrentState == null) {
            return false;
        }
        
        // Any state other than SMGameState counts as a menu for the panel queue, including INIT
        // and the loading phases.
        return (mCurrentState is SMGameState);
    }

    /// <summary>
    /// Sets the loading text.
    /// </summary>
    /// <param name="t">
    /// Title.
    /// </param>
    /// <param name="desc">
    /// Description.
    /// </param>
    public void SetLoadingScreenText(string t, string desc) {
        LoadingScreen.SetStateText(t, desc);
    }

    /// <summary>
    /// Displaies the loading screen. 
    /// </summary>
    public void DisplayLoadingScreen() {
        LoadingScreen.OpenLoadingScreen();
    }

    /// <summary>
    /// Displaies the loading screen with a fade in.
    /// </summary>
    public void DisplayLoadingScreenWithFadeIn() {
        LoadingScreen.OpenLoadingScreenWithFade();
    }

    /// <summary>
    /// Displaies the loading screen cross fade.
    /// </summary>
    public void DisplayLoadingScreenWithCrossFade() {
        LoadingScreen.OpenLoadingScreenWithCrossFade();
    }

    /// <summary>
    /// Determines whether this instance is loading screen up.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance is loading screen up; otherwise, <c>false</c>.
    /// </returns>
    public bool IsLoadingScreenUp() {
        return LoadingScreen.IsLoadingScreenUp();
    }

    /// <summary>
    /// Removes the loading screen.
    /// </summary>
    public void RemoveLoadingScreen() {
        // A state can keep the loading screen up by refusing here. No retry happens later, so the
        // screen stays until something closes it.
        if (mCurrentState != null && ! mCurrentState.CanCloseLoadingScreen()) {
            return;
        }

        LoadingScreen.CloseLoadingScreen();
    }

    /// <summary>
    /// Removes the loading screen with a fade out.
    /// </summary>
    public void RemoveLoadingScreenWithFadeOut() {
        if (mCurrentState != null && ! mCurrentState.CanCloseLoadingScreen()) {
            return;
        }

        LoadingScreen.CloseLoadingScreenWithFadeAnimation();
    }

    /// <summary>
    /// Removes the loading screen with cross fade.
    /// </summary>
    public void RemoveLoadingScreenWithCrossFade() {
        if (mCurrentState != null && ! mCurrentState.CanCloseLoadingScreen()) {
            return;
        }

        LoadingScreen.CloseLoadingScreenWithCrossFadeAnimation();
    }

    /// <summary>
    /// Registers the event. This stores a reference to the event or type, but DOES NOT actually create an event.
    /// 
    /// Do not pass a null field. Always keep it a type. You can create an event after registering it like this:
    /// 
    /// StateMachine.MainInstance().PostEvent("OnPlay");
    /// </summary>
    /// <returns>
    /// The event. -1 if failure
    /// </returns>
    /// <param name='ev'>
    /// Ev TYPE.
    /// </param>
    public static int RegisterEvent(System.Type ev) {
        // Idempotent per type: an ID other than -1 from Event_ID means the type is already
        // registered, and that ID is returned unchanged.
        if (ev == null) {
            return -1;
        }

        // The type must expose a public static Event_ID method. Otherwise inf is null and the
        // Invoke below throws.
        MethodInfo inf = ev.GetMethod("Event_ID", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
        int eventID = (int)inf.Invoke(ev, null);
        if (eventID != -1) {
            return eventID;
        }

        SMEventContainer evCon = new SMEventContainer(ev);

        string typeName = ev.Name;
        MainInstance().mRegistedEvents.addValue_unsafe(evCon, typeName);

        // The ID is the container's position in the table. Pools are found by this index, so
        // entries must never be removed or reordered.
        return MainInstance().mRegistedEvents.count() - 1;
    }


    /// <summary>
    /// Creates an instance of an event
    /// </summary>
    /// <returns>
    /// The created event, or null if creation failed
    /// </returns>
    /// <param name="name">
    /// Name of the event
    /// </param>
    /// <param name="data">
    /// The data to pass with the event
    /// </param>
    public SMEvent CreateEvent(string name, object data) {
        return CreateEvent(name, data, -1);
    }

    /// <summary>
    /// Creates an instance of an event
    /// </summary>
    /// <returns>
    /// The created event, or null if creation failed
    /// </returns>
    /// <param name="name">
    /// Name of the event
    /// </param>
    /// <param name="data">
    /// The data to pass with the event
    /// </param>
    /// <param name="eventID">
    /// Event I. if specified as -1, the system will assume its a generic event
    /// </param>
    public SMEvent CreateEvent(string name, object data, int eventID) {
        // -1 selects the generic event pool, which the constructor path registers first.
        if (eventID == -1) {
            eventID = SMEventTemplate<SMEventGeneric>.Event_ID();
        } else if (eventID >= mRegistedEvents.count()) {
            return null;
        }


        MArray arr = mRegistedEvents.allValues();
        SMEventContainer evCon = (SMEventContainer)arr.objectAtIndex(eventID);
        if (evCon == null) {
            return null;
        }

        // Names are lowercased here, but the string-keyed overload below passes the name through
        // unchanged.
        return evCon.PurchaseEvent(name.ToLower(), data);
    }

    /// <summary>
    /// Creates an instance of an event. You always want to provide this if you are not trying to create
    /// a generic event.
    /// </summary>
    /// <returns>
    /// The event
    /// </returns>
    /// <param name="eventName">
    /// Event name.
    /// </param>
    /// <param name="data">
    /// Data.
    /// </param>
    /// <param name="eventObjectName">
    /// Event object name.
    /// </param>
    public SMEvent CreateEvent(string eventName, object data, string eventObjectName) {
        SMEventContainer con = (SMEventContainer)mRegistedEvents.objectWithKey(eventObjectName);
        if (con == null) {
            return null;
        }

        return con.PurchaseEvent(eventName, data);
    }

    private void ReturnEvent(SMEvent ev) {
        if (ev == null) {
            return;
        }

        MArray arr = mRegistedEvents.allValues();
        // Pools are looked up by the event's own ID, so a recycled event returns to the pool that
        // made it.
        SMEventContainer con = (SMEventContainer)arr.objectAtIndex(ev.EventID());
        if (con == null) {
            return;
        }

        con.StockEvent(ev);
    }

    /// <summary>
    /// Broadcasts an event, cutting prerequisites for an event
    /// </summary>
    /// <param name="eventName">
    /// Event name.
    /// </param>
    static bool SendBroadcastEvent(string eventName) {
        return MainInstance().BroadcastEvent(eventName);
    }

    /// <summary>
    /// Broadcasts an event, cutting prerequisites for an event
    /// </summary>
    /// <param name="eventName">
    /// Event name.
    /// </param>
    public bool BroadcastEvent(string eventName) {
        if (eventName == null) {
            return false;
        }

        SMEvent evt = CreateEvent(eventName, null);
        return BroadcastEvent(evt);
    }

    /// <summary>
    /// Broadcasts an event, cutting prerequisites for an event
    /// </summary>
    /// <param name="ev">
    /// Ev.
    /// </param>
    public bool BroadcastEvent(SMEvent ev) {
        return BroadcastEvent(ev, null);
    }

    /// <summary>
    /// Broadcasts an event, cutting prerequisites for an event
    /// </summary>
    /// <param name="ev">
    /// Ev.
    /// </param>
    /// <param name="reciever">
    /// Reciever.
    /// </param>
    public bool BroadcastEvent(SMEvent ev, string reciever) {
        // Unlike PostEvent, a broadcast is queued even when no state is current.
        if (ev == null) {
            return false;
        }

        if (reciever != null) {
            reciever = reciever.ToLower();
        }

        // Receivers are stored lowercased to match the lowercased keys used at registration.
        ev.SetEventReciever(reciever);
        mBroadcastEvents.addObject(ev);
        return true;
    }

    /// <summary>
    /// Posts an event via its name
    /// </summary>
    /// <param name="eventName">
    /// Event name.
    /// </param>
    public bool PostEvent(string eventName) {
        if (eventName == null) {
            return false;
        }

        SMEvent evt = CreateEvent(eventName, null);
        return PostEvent(evt);
    }

    /// <summary>
    /// Posts an event via an event object
    /// </summary>
    /// <param name="e">
    /// E.
    /// </param>
    public bool PostEvent(SMEvent e) {
        return PostEvent(e, null);
    }

    /// <summary>
    /// Posts an event to a receiver via an event reference
    /// </summary>
    /// <param name="e">
    /// E.
    /// </param>
    /// <param name="reciever">
    /// Reciever.
    /// </param>
    public bool PostEvent(SMEvent e, string reciever) {
        if (e == null) {
            return false;
        }

        // Posting is refused until the first state is set.
        if (mCurrentState == null) {
            return false;
        }

        if (reciever != null) {
            reciever = reciever.ToLower();
        }

        e.SetEventReciever(reciever);
        mBroadcastEvents.addObject(e);
        return true;
    }

    /// <summary>
    /// Handles the state machine events.
    /// </summary>
    private void HandleStateMachineEvents() {
        // Events queued by handlers during dispatch are delivered in the same pass.
        int count = mBroadcastEvents.count();

        MArray regDels = null;
        int rcount = 0;

        if (count != 0) { 
            regDels = mRegisteredDelegates.allValues();
            rcount = regDels.count();

            for (int i = 0; i < mBroadcastEvents.count(); ++i) {
                SMEvent ev = (SMEvent)mBroadcastEvents.objectAtIndex(i);

                // Anonymous Dispatch
                // handle posted events to reciever
                if (ev.EventReciever() == null) {
                    string evName = ev.EventName();

                    // Only events with a null name go to the per-name listener lists. Named events
                    // go to every registered delegate in order. For both, a handler returning true
                    // stops delivery to later handlers.
                    if (evName == null) {
                        // gather who want to know about this event
                        MArray events = (MArray)mDelegateRegisterdEvents.objectWithKey(evName);
                        if (events != null) {
                            int l = events.count();
                            for (int j = 0; j < l; ++j) {
                                ISMEventDelegate evDel = (ISMEventDelegate)events.objectAtIndex(j);
                                if (evDel.OnBroadcaseEvent(ev) == true) {
                                    break;
                                }
                            }
                        }
                    } else {
                        // Dispatch the event to all delegates
                        // this was broadcast
                        for (int j = 0; j < rcount; ++j) {
                            // dispatch events here
                            ISMEventDelegate evDel = (ISMEventDelegate)regDels.objectAtIndex(j);
                            if (evDel.OnBroadcaseEvent(ev) == true) {
                                break;
                            }
                        }
                    }
                } else { 
                    // Post to a Registered Reciever
                    ISMEventDelegate evDel = (ISMEventDelegate)mRegisteredDelegates.objectWithKey(ev.EventReciever());
                    if (evDel != null) {
                        if (ev.EventName() != null) {
                            evDel.OnPostedEvent(ev);
                        } else {
                            // A posted event with no name goes to OnPost instead of OnPostedEvent.
                            evDel.OnPost(ev);
                        }
                    }
                }


                // Every event goes back to its pool after dispatch, so a handler must not keep a
                // reference to an event past its callback.
                ReturnEvent(ev);
            }



            mBroadcastEvents.fastClear();
        }
    }

    /// <summary>
    /// Registers the event delegate, without an event - for POST only events
    /// </summary>
    /// <param name="delegateName">
    /// Delegate name.
    /// </param>
    /// <param name="del">
    /// Del.
    /// </param>
    public void RegisterEventDelegate(string delegateName, ISMEventDelegate del) {
        RegisterEventDelegate(delegateName, del, null);
    }

    /// <summary>
    /// Registers the event delegate, with an array of events to register as a broadcast listener to. If you don't care about broadcasts send NULL as the array.
    /// </summary>
    /// <param name="delegateName">
    /// Delegate name.
    /// </param>
    /// <param name="del">
    /// Del.
    /// </param>
    /// <param name="events">
    /// Events.
    /// </param>
    public void RegisterEventDelegate(string delegateName, ISMEventDelegate del, string[] events) {
        if (del == null || delegateName == null) {
            return;
        }

        // handle brodcast events
        if (events != null) {
            int ec = events.Length;
            for (int i = 0; i < ec; ++i) {
                string evname = events[i];
                if (evname == null) {
                    continue;
                }

                evname = evname.ToLower();

                MArray delegates = mDelegateRegisterdEvents.objectWithKey(evname) as MArray;
                if (delegates == null) {
                    delegates = new MArray(2);
                    mDelegateRegisterdEvents.addValue(delegates, evname);
                }
                // The same delegate can be added to a name's list more than once, and it is then
                // called that many times.
                delegates.addObject(del);

            }
        }

        // setValue replaces any delegate already under this lowercased name, but earlier
        // broadcast-list entries for it remain.
        mRegisteredDelegates.setValue(del, delegateName.ToLower());
    }



    /// <summary>
    /// S mE vent container.
    /// </summary>
    private class SMEventContainer {

        /// <summary>
        /// The warehouse.
        /// </summary>
        public MArray mWarehouse;

        /// <summary>
        /// The m_ method info.
        /// </summary>
        private MethodInfo mMethodInfo;

        /// <summary>
        /// The m_ type info.
        /// </summary>
        private System.Type mTypeInfo;

        ////////////////////////////////////////////////////////
        #region METHODS

        /// <summary>
        /// Initializes a new instance of the <see cref="SMEventContainer"/> class.
        /// </summary>
        /// <param name='type'>
        /// Type.
        /// You want to send the event class reference 
        /// for this argument - NOT THE INSTANCE!
        /// This will be used to create new instances
        /// </param>
        public SMEventContainer(System.Type type) {
            // get instance
            mTypeInfo = type;
            // The event type must expose a public static CreateEvent method. It is used whenever
            // the pool is empty.
            mMethodInfo = type.GetMethod("CreateEvent", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
            mWarehouse = new MArray(2);
        }

        /// <summary>
        /// Gets a reference for an event from this warehouse
        /// </summary>
        /// <returns>
        /// The ev.
        /// </returns>
        /// <param name='data'>
        /// Data instance to issue with this event.
        /// </param>
        public SMEvent PurchaseEvent(string name, object data) {
            SMEvent ev = null;
            // Pool miss: a new event is made by reflection. Pool hit: the oldest stocked event is
            // reused.
            if (mWarehouse.count() == 0) {  // CASE: No stockpiled event
                ev = (SMEvent) mMethodInfo.Invoke(mTypeInfo, null);
            } else {
                // take out of warehouse
                ev = (SMEvent)mWarehouse.objectAtIndex(0);
                mWarehouse.removeObjectAtIndex(0);
            }

            ev.SetEventData(data);
            ev.SetEventName(name);
            return ev;
        }

        /// <summary>
        /// Recieves an event for stockpiling
        /// </summary>
        /// <param name='ev'>
        /// Ev.
        /// </param>
        public void StockEvent(SMEvent ev) {
            if(ev != null){
                // Reset runs before the event is stocked, so a reused event does not carry its
                // previous data or receiver.
                ev.Reset();
                mWarehouse.addObject(ev);
            }
        }
        #endregion

    }


}
