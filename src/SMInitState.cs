/*
 * Drives app startup as a frame-by-frame sequence in OnUpdate. Each call runs the step for
 * mLoadingState and then advances it, unless the step returns early to wait for the next frame.
 * The steps create the content manager, download version files, load asset bundles, add the main
 * scene in the editor, set up notifications and finally switch to the menu or game state. Failed
 * version or asset checks clear the version data and send the sequence back to step 1.
 * mLoadingStateProgress drives the loading bar, and the loading text rotates once past step 0.
 */
using System;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class SMInitState : SMBaseState
{
	private const string NEXT_SCENE_NAME = "Brisk";
		
	private float mLoadingStateProgress = 0.0f;
	/// <summary>
	/// The bar shows mLoadingStateProgress divided by this value plus one, so the final progress of
	/// 12 shows 12 / 13, about 92%.
	/// </summary>
	private float mMaxLoadingStates = 12.0f;
	private int mLoadingState = 0;
	private OnlineContentManager mContentManager;
	private bool mContentIsDownloading = false;

	public SMInitState() : base()
	{
	}

	public override bool CanCloseLoadingScreen()
	{
		// Returning false keeps the loading screen up throughout this state.
		return false;
	}

	private void RegisterEvents()
	{
	}

    public override StateMachine.SMLoadAnimation EnterLoadingScreenWithAnimation()
	{
		return StateMachine.SMLoadAnimation.NONE;
	}

	public override StateMachine.SMLoadAnimation ExitLoadingScreenWithAnimation()
	{
		return StateMachine.SMLoadAnimation.NONE;
	}

	public override void OnEnter()
	{
		MTools.MTime.LoadCurrentTime();
		RegisterEvents();

	}

	public override void OnExit()
	{
	}

    public void FirstDownloadBegin()
    {
		MTools.MDialogs.OpenDialog("Connection Error", "Failed to connect to the server. The application must download assets before you can play. Please shutdown the App, check your connection, and try again.", "OK");
	}
	string DownloadingText = "Patience Jedi™! The first load is the longest.";
    public override void OnUpdate()
	{
		if (mLoadingStateProgress == 0.0f)
		{
			LoadingScreen.SetPercentLoaded(0.0f);
		}
		else
		{
			// Example: a progress of 6 after the version downloads gives 6 / 13, about 0.46.
			LoadingScreen.SetPercentLoaded(mLoadingStateProgress/(mMaxLoadingStates+1.0f));
		}

	    if (mLoadingState > 0)
	    {
    	    SetRandomFunnyLoadingText();
	    }

		switch (mLoadingState)
		{
       		// Create the content manager.
            case 0:
            {
	            mContentManager = OnlineContentManager.Instance();
				mLoadingStateProgress = 1;
				break;
			}
            case 1:
            {
				var lServerError = false;
				// With lServerError false, this sets 2, and the increment at the end of OnUpdate
				// makes the next step 3.
				if(!lServerError)
					mLoadingState = 2;
				break;
			}
            case 2:
            {
	            // Wait for dialogs to be finished.
				if (!MTools.MDialogs.IsDialogClosed())
				{
					return;
				}
				MTools.MDialogs.CloseDialog();
				
				// With no network, the state is set to 0, which the increment turns into 1 for the
				// next frame.
				if (Application.internetReachability == NetworkReachability.NotReachable)
		    	{
					mLoadingState = 0;
				}
	            break;
			}
            case 3:
            {
				mContentManager.RunContentManagementSystem();
				break;
			}
            case 4:
            case 5:
            case 6:
            case 7:
            {
	            // Do download version files and 1 asset download.
				if (mContentManager.Proccessing())
				{
					mContentIsDownloading = true;
					// While processing, the method returns before the increment, so this step
					// repeats; a download progress of 0.5 gives 1 + 2.5 = 3.5.
					mLoadingStateProgress = 1 + 5 * mContentManager.VersionManager().DownloadProgress();			
					return;
				}

				mContentIsDownloading = false;
				// Each finished pass that fails the checks below breaks and advances, so steps 4
				// to 7 allow up to four passes before step 8 clears the version data.
				if (!VersionManager.HasInstalledPrimaryFiles())
				{
					if (mContentManager.VersionManager().VersionFilesFirstError())
					{
						break;			
					}
				}

				if (!mContentManager.VersionManager().CheckHaveAllRequiredVersions())
				{
					break;
				}
				
				// The value 8 becomes 9 after the increment, so passing the checks skips the
				// clearing step.
				mLoadingState = 8;
				break;
			}
            case 8:
            {
	            // Clear version files.
				if (!MTools.MDialogs.IsDialogClosed())
				{
					return;
				}
				MTools.MDialogs.CloseDialog();
				OnlineContentManager.Instance().VersionManager().ClearVersionFileData();
				VersionManager.SetHadInstalledPrimaryFiles(false);
				// The value 0 becomes 1 after the increment, so the sequence restarts at step 1.
				mLoadingState = 0;
				break;
			}
            case 9:
            {
	            // Do standard asset download.
				mLoadingStateProgress = 6;
				AssetManager.Instance.StartLoadingAssetBundles();
				break;
			}
            case 10:
            {
	            // Download all assets at once
				if (AssetManager.Instance.AssetsLoadingError() && AssetManager.Instance.AssetsProccessingFinished())
				{
					MTools.MDialogs.OpenDialog("Attention!", "Application assets are corrupt and must be restored. It is recomended you are on wifi to continue.", "Ok");
					// Setting 11 and returning without the increment runs step 11 next frame,
					// which waits for the dialog, clears version data and restarts.
					mLoadingState = 11;
					return;
				}
			
				if (!AssetManager.Instance.FinishedLoading())
				{				
					// Asset loading maps onto 6 to 9 on the progress scale; half loaded gives 7.5.
					mLoadingStateProgress = 6 + AssetManager.Instance.GetPercentLoaded() * 3;				
					return;
				}
				// On success, 11 becomes 12 after the increment, so the clearing step is skipped.
				mLoadingState = 11;
				mLoadingStateProgress = 9;
				break;
			}
			case 11:
			{
				// Clear the version files if we didn't get an asset bundle file.
				if (!MTools.MDialogs.IsDialogClosed())
				{
					return;
				}
				MTools.MDialogs.CloseDialog();
				mContentManager.VersionManager().ClearVersionFileData();				
				mLoadingState = 0;
				break;			
			}
            case 12:
            {
				// Load custom game levels here.
				if (Application.isEditor)
				{
					// In the editor, the scene is added only when it is not already the loaded
					// level; outside the editor, this step only sets progress.
					if (NEXT_SCENE_NAME != Application.loadedLevelName)
					{
						Application.LoadLevelAdditive(NEXT_SCENE_NAME);
					}
				}				
				mLoadingStateProgress = 10;
				break;
			}
            case 13:
            {
				BriskGame lBriskGame = BriskGame.Instance;
				PushNotifications.InitPushNotifications();
				if (lBriskGame != null)
				{
					lBriskGame = null;
				}
				
				OnlineContentManager.Instance().UpdateStatus(null);
				break;
			}
			case 14:
			{
				PushNotifications.RegisterLocalNotifications();
				mLoadingStateProgress = 11;
				break;
			}
			case 15:
			{
				// UIPreferences.IsMenuEnabled decides whether startup ends in the menu or goes
				// straight to the game.
				if (UIPreferences.IsMenuEnabled)
				{
					Debug.Log("OnEnter... About to go into Menu State");
					StateMachine.MainInstance().SwitchState( "MENU" );
				}
				else
				{
					Debug.Log("OnEnter... About to go into Game State");	
					StateMachine.MainInstance().SwitchState( "GAME" );
				}

				mLoadingStateProgress = 12;
				
				PropDatabase.PropDatabase lProp = PropDatabase.PropDatabase.Instance;
					
				// Use it to prevent unused warning message
				if (lProp == null)
				{
					Debug.LogError("SMInitState: Error: Failed to create property instance");
				}
				
				TargetUnlockManager.Instance.ReloadUnlockProperties();
				Achievements.instance.GetType();
				AchievementUnlocks.UnlockAchievements();

				StateMachine.GameWasInited = true;
				break;
			}
		}
		// Update the loading state.
        mLoadingState++;
	}

	float loadingTextTimeStart;
	string[] LoadingScreenTexts = null;

	private void SetRandomFunnyLoadingText()
	{
        string lFirstLoadStr = string.Empty;
        // The first-load line is shown only while steps 4 to 7 report active processing; otherwise
        // it is empty.
        if (mContentIsDownloading)
        {
   	        lFirstLoadStr = DownloadingText;        
        }
	    // loadingTextTimeStart starts at zero, so the text first changes once three seconds have
	    // passed since startup, and then every three seconds of real time.
	    if (Time.realtimeSinceStartup - loadingTextTimeStart >= 3.0f)
        {
			
			if (LoadingScreenTexts == null)
			{
				SetupFunnyTexts();
			}
							
			// Random.Range with integer bounds excludes the upper bound, so every index of the
			// array can be picked.
			StateMachine.MainInstance().SetLoadingScreenText(lFirstLoadStr, LoadingScreenTexts[UnityEngine.Random.Range(0, LoadingScreenTexts.Length)]);
		
	        loadingTextTimeStart = Time.realtimeSinceStartup;
		}
	}

	public void SetupFunnyTexts()
	{
		// The list is built once; later calls return early.
		if (LoadingScreenTexts != null)
		{
			return;
		}
		
		// The list used outside Canada has two extra lines about Brisksaber codes.
		if (!AppSettings.Instance().IsCanada())
		{
		 	LoadingScreenTexts = new string[] {
		 			"Chugging a Brisk, hold plz.",
		 			"Learning how to breathe in space. Hold plz.",
		 			"Charging lightsaber batteries. Hold plz.",
		 			"Stretching for all these jumps. Hold plz.",
		 			"Entering Brisksaber codes, hold plz.",
		 			"Hiding Brisksaber codes in TV, hold plz.",
		 			"Swishy-swiping. Hold, plz.",
		 			"Thinking up combo phrases, hold plz.",
		 			"Taking a Brisk bath. Hold, plz.",
		 			"Emperor yelling at us, hold plz.",
			};		
		}
		else
		{
		 	LoadingScreenTexts = new string[] {
		 			"Chugging a Brisk, hold plz.",
		 			"Learning how to breathe in space. Hold plz.",
		 			"Charging lightsaber batteries. Hold plz.",
		 			"Stretching for all these jumps. Hold plz.",
		 			"Swishy-swiping. Hold, plz.",
		 			"Thinking up combo phrases, hold plz.",
		 			"Taking a Brisk bath. Hold, plz.",
		 			"Emperor yelling at us, hold plz.",
			};					
		}
	}

}
