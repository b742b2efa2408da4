/*
 * Prepares the main menu around the loading screen. OnLoadingBegin sets the menu background and
 * loads menu music, and OnLoadingState builds the menu interface over at least two polls.
 * OnLoadingEnd starts third-party services, status and news updates, analytics, a one-time memory
 * warning and day-based Tapjoy actions. When the loading screen is removed, the state either shows
 * the main panel or, in client mode, switches straight to the game state. menuLoaded and
 * isLoadedForSession guard work that must run only once.
 */
using System;
using UnityEngine;

public class SMMenuState : SMBaseState
{
	/// <summary>
	/// Stays true until OnLoadingState has run its second branch.
	/// </summary>
	public bool isLoading = true;
	/// <summary>
	/// Makes geolocation and the play session start only once per instance of this state.
	/// </summary>
	public bool isLoadedForSession = false;

	public SMMenuState() : base()
	{
	}

	public override void OnLoadingBegin()
	{
		MTools.MArray.SaveArrayReport();

		if (SharedTextures.MenuBackgroundTexture != null)
		{
			BGSwapper.SetTexture(SharedTextures.MenuBackgroundTexture );
		}	
		var lBundleString = "AudioBundleMusicMenu";
		UnityEngine.Object lObject = AssetManager.Instance.LoadAsset(lBundleString, lBundleString, AudioBundle.OnMusicLoaded);
		if( lObject != null )
		{
			AudioBundle.OnMusicLoaded(lObject);
		}
	}

	public override void OnLoadingEnd()
	{
		StateMachine.MainInstance().InitUAirship(true);		
		
		StateMachine.MainInstance().InitOpenFeint();
		StateMachine.MainInstance().InitSocialNetwork();
		StateMachine.MainInstance().InitTapjoy();

		InterfaceManager.Instance.FindAllMenuPieces();
		InterfaceManager.Instance.ColorAllMenuPieces();
		OnlineContentManager.Instance().UpdateStatus( UpdateStatusDelegate );
		OnlineContentManager.Instance().UpdateWebContent(UpdateNewsDelegate);

		LoadingScreen.SetPercentLoaded(1.0f);

		// Fire the session start event for analytics
		Analytics.StartAnalyticSystems();

		// The key joins the platform name with _MemTarget, so the check runs once per platform;
		// below 256 MB of system memory a warning dialog appears.
		if (!PlayerPrefs.HasKey((Application.platform)+"_MemTarget"))
		{
		    if (SystemInfo.systemMemorySize < 256)
		    {
				DialogManager.MainInstance().BringUpDeviceDialog( "Memory Warning", "You may not have enough memory to play Brisksaber.", "Continue" );
			}
		    PlayerPrefs.SetInt((Application.platform)+"_MemTarget", 1);
		}

		// include the Canada Limitations if applicable
		if(!AppSettings.Instance().IsCanada())
		{
		    // check the length of time someone has had Brisksaber on their device, and fire actions at certain intervals (1 day, 2 day, 3 day)
		    int firstTimeLoaded = PlayerPrefs.GetInt("FirstTimeLoaded", 0);
            
		    if(firstTimeLoaded == 0)
		    {
    		    // A stored 0 means no first-load time exists yet, so the current timestamp is
    		    // saved and no action is checked on this load.
    		    PlayerPrefs.SetInt("FirstTimeLoaded", (int)MTools.MTime.ConstantTimeStamp() );
			}
		    else
		    {
    		    int currTime = ((int)MTools.MTime.ConstantTimeStamp());
    		    
		        float secDiff = ( (currTime) - (firstTimeLoaded)); 
		        int actionState = PlayerPrefs.GetInt("ActionState", 0);
		        // actionState is read once, so each call fires at most one action: with three days
		        // elapsed and state 0, only DAY_1 fires and saves 1, and DAY_2 waits for a later
		        // load.
		        if(actionState < 4)
		        {
        		    if( secDiff > 86400f && actionState == 0)
        		    {
		                var lTapjoyInstance = StateMachine.MainInstance().GetTapJoyInstance();
						if (lTapjoyInstance == null)
						{
							// This return leaves OnLoadingEnd entirely, so the session start at
							// its end is skipped for this call.
							return;
						}

		                lTapjoyInstance.FireAction("TAPJOY_ACTION_ID_DAY_1");
        		        PlayerPrefs.SetInt("ActionState", 1);
                        Debug.Log("First 24hrs!!! action 1");
        		    }
        		    
        		    if( secDiff > 172800f && actionState == 1)
        		    {
						var lTapjoyInstance = StateMachine.MainInstance().GetTapJoyInstance();
						if (lTapjoyInstance == null)
						{
							return;
						}

        		        lTapjoyInstance.FireAction("TAPJOY_ACTION_ID_DAY_2");
        		        PlayerPrefs.SetInt("ActionState", 2);
                        Debug.Log("Second 24hrs!!! action 2");
        		    }
        		    
        		    if( secDiff > 259200f && actionState == 2)
        		    {
						var lTapjoyInstance = StateMachine.MainInstance().GetTapJoyInstance();
						if (lTapjoyInstance == null)
						{
							return;
						}

        		        lTapjoyInstance.FireAction("TAPJOY_ACTION_ID_DAY_3");
        		        PlayerPrefs.SetInt("ActionState", 3);
                        Debug.Log("Third 24hrs!!! action 3");
        		    }
				
		            // A saved state of 3 is moved to 4, which ends all further Tapjoy checks.
		            if(actionState == 3 )
		            {
        		        PlayerPrefs.SetInt("ActionState", 4);
						Debug.Log("Done with TJ Actions... action 4");
				    }
		        }
    		}
		}

		if(!isLoadedForSession)
		{
			GeoLocationRun.StartGeoLocation();
			BriskGame.Instance.StartPlaySession();
			isLoadedForSession = true;
		}
	}

	public override bool OnLoadingState()
	{
		// Without the interface manager, the state keeps loading.
		if(InterfaceManager.Instance == null)
		{
			return true;
		}

		// The first poll sets up the menu, and a later poll finishes it and clears isLoading, so
		// at least two polls are needed.
		if(!BriskGame.Instance.menuLoaded)
		{
			InterfaceManager.Instance.SetupMenuState();
			BriskGame.Instance.menuLoaded = true;
		}
		else
		{
		    // In client mode, the HUD is reset and the game is marked started, instead of updating
		    // the menu buttons.
		    if(UIPreferences.IsMenuForClient)
		    {
				BriskGame.Instance.TimeTrial = false;
				BriskGame.Instance.GameStarted = true;
				GameSystem.Instance.hudPanel.ResetGame();
				isLoading = false;
		    }
		    else
		    {
        		InterfaceManager.Instance.UpdateSFXMusicButtons();
				InterfaceManager.Instance.ScaleGUI();
				isLoading = false;	        
		    }
		}

	    // Loading also waits for the background texture.
	    if (BGSwapper.IsTextureLoadPending())
	    {
	        return true;
	    }

		return isLoading || base.OnLoadingState();
	}

	public override StateMachine.SMLoadAnimation EnterLoadingScreenWithAnimation()
	{
		return StateMachine.SMLoadAnimation.FADE_IN;
	}

	public override StateMachine.SMLoadAnimation ExitLoadingScreenWithAnimation()
	{
		return StateMachine.SMLoadAnimation.FADE_OUT;
	}

	public override void LoadingScreenRemoved()
	{
		if(UIPreferences.IsMenuForClient)
		{
			StateMachine.MainInstance().SwitchState( "GAME" );
		}
		else
		{
			if(MenuSystem.Instance != null)
			{
				MenuSystem.Instance.BringInPanel("MainPanel");
			}
			InterfaceManager.Instance.UpdateSFXMusicButtons();
			InterfaceManager.Instance.ScaleGUI();
		}
	}

	public override void OnUnloadingBegin()
	{
	}

	public override void OnUnloadingEnd()
	{
    	
    	AssetManager.Instance.UnloadBundle("AudioBundleMusicMenu");
	}

	public override void OnEnter()
	{
		string lMusicClip = "Menu_loop";
		AudioManager.Instance.FadeInMusic( lMusicClip );
				
	}

	public override void OnExit()
	{
		// Without the interface manager, the method returns before menuLoaded is cleared and the
		// music fades.
		if(InterfaceManager.Instance == null)
		{
			return;
		}

		InterfaceManager.Instance.RemoveMenuState();
		BriskGame.Instance.menuLoaded = false;
		AudioManager.Instance.FadeOutMusic();
	}

	public void UpdateStatusDelegate( bool status, string api, object date ) 
	{	
		TargetUnlockManager.Instance.RefreshDates();
		// The code panel may be absent, so it is refreshed only when present.
		if(MenuSystem.Instance.enterCodePanel != null)
		{
			MenuSystem.Instance.enterCodePanel.RefreshPanel();
		}
	}

	public void UpdateNewsDelegate() 
	{
		// Only the first message in the feed is used.
		MessageFeed.tMessage lMessageObject = OnlineContentManager.Instance().MessageFeed().Message(0);
		if (lMessageObject == null)
		{
			return;
		}

		MenuSystem.Instance.mainPanel.SetNewsText(lMessageObject.MessageTitle, lMessageObject.MessageText, lMessageObject.ButtonText, lMessageObject.ButtonAddress);
		
		// The news button is highlighted only when the message date differs from the stored one;
		// the date is saved afterwards, so the same message is not highlighted again.
		if (lMessageObject.MessageDate != PlayerPrefs.GetString("dateNewsUpdated"))
		{
			MenuSystem.Instance.mainPanel.UpdateNewsButton(true);
		}
		else
		{
			MenuSystem.Instance.mainPanel.UpdateNewsButton(false);
		}
		
		PlayerPrefs.SetString("dateNewsUpdated", lMessageObject.MessageDate);
	}
}
