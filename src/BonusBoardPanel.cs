/*
 * Shows the end-of-round bonus board, wires its buttons to handler methods by name, counts the
 * final score up on screen while a looping sound plays, and passes share, replay, menu and
 * leaderboard presses to the game's managers. Callers must set the total with SetFinalScore before
 * StartScoreTally, because the tally reads that total. Update then advances the count each frame
 * until the computed duration ends. The looping AudioSource is state shared by several methods:
 * the end of the tally, PlayAgainButtonPressed and BackOutOfPanel each stop and destroy it, then
 * clear the field so later checks skip it.
 */
using UnityEngine;

public class BonusBoardPanel : BaseLvlPanel
{
	public void Start()
	{
		// Runs the base setup first so interfaceManager is resolved before the buttons are wired.
		base.Start();
		
		if(twitterButton!=null)
		{
			// The helper appends "Pressed" to the button name to find the handler, so this
			// resolves to TwitterButtonPressed on release; renaming either side breaks the link.
			SetupButtonPressed(this, twitterButton, "TwitterButton");
		}
		
		if(facebookButton != null)
		{
			SetupButtonPressed(this, facebookButton, "FacebookButton");
		}
		
		if(playAgainButton != null)
		{
			SetupButtonPressed(this, playAgainButton, "PlayAgainButton");
		}

		if(mainMenuButton != null)
		{
			SetupButtonPressed(this, mainMenuButton, "MainMenuButton");
		}
		
		if(leaderBoardButton != null)
		{
			SetupButtonPressed(this, leaderBoardButton, "LeaderBoardButton");
		}
		
		// Only the replay, menu and leaderboard buttons are toggled here; the share buttons keep
		// their scene state.
		ShowButtons(true);
	}

	public void StartScoreTally()
	{
		if(finalScoreText!=null)
			finalScoreText.Text = "0";
		
		// Setup for score tally
		scoreTallyStartTime = Time.realtimeSinceStartup;
		// The duration scales with the score at 750 points per second, so a total of 1500 counts
		// up over 2 seconds.
		scoreTallyTimeLength = scoreTallyTotal / scoreTallyPointsPerSecond;
		updateScoreTally = true;
		
		// The handle is kept so the loop can be stopped when the tally ends or the panel is left.
		scoreTallyAudioSource = AudioManager.Play("Bonus_count_up_loop", 0.0f, false);
		
		if(scoreTallyAudioSource!=null)
		{
			scoreTallyAudioSource.loop = true;
		}
	}
	
	private void Update()
	{
		if(updateScoreTally)
		{
			float elapsedSecs = Time.realtimeSinceStartup - scoreTallyStartTime;
			// Progress is elapsed time over duration, clamped to 0..1 and scaled by the total;
			// with 1500 over 2 s, 0.5 s elapsed shows 375.
			int currentScore = (int) Mathf.Clamp( (Mathf.Clamp01(elapsedSecs / scoreTallyTimeLength) * scoreTallyTotal),0.0f,scoreTallyTotal );
			if(finalScoreText!=null)
			{
				// Show the current score
				finalScoreText.Text = currentScore.ToString();
			}
			
			// The frame that reaches the duration has already shown the full total, so the tally
			// and its sound stop here.
			if(elapsedSecs >= scoreTallyTimeLength)
			{
				updateScoreTally = false;
				
				if(scoreTallyAudioSource != null)
				{
					scoreTallyAudioSource.Stop();
					GameObject.Destroy(scoreTallyAudioSource);	
				}
				scoreTallyAudioSource = null;
			}
		}
	}

	
	private void TwitterButtonPressed()
	{
		AudioManager.Play("Button_tap");
		
		// The post uses the score currently on screen, which is a partial count if the tally is
		// still running.
		string tweetMessage = string.Format( SocialNetworkManager.TWITTER_SCORE_POST_TEXT, finalScoreText.Text );
		
		// Without authorization the message is stored first so it is available after the
		// credentials flow.
		if(!StateMachine.MainInstance().IsTwitterAuthorized())
		{
			SocialTwitterUpdate.SetMsg(tweetMessage);
			StateMachine.MainInstance().LaunchTwitterCredentials();
		}
		else
		{
			BriskGame.Instance.SocialTwitterUpdatePanel(tweetMessage);
		}

		Analytics.LogPlayerEvent(AnalyticKeys.EventID.TWITTER_SHARE);
	}
	
	private void FacebookButtonPressed()
	{
		AudioManager.Play("Button_tap");
		
        string message = string.Format(SocialNetworkManager.FACEBOOK_SCORE_POST_TEXT, finalScoreText.Text);
		
		StateMachine.MainInstance().PostToFacebook(message);

		Analytics.LogPlayerEvent(AnalyticKeys.EventID.FACEBOOK_SHARE);
	}
	
    private void PlayAgainButtonPressed()
    {
		AudioManager.Play("Button_tap");
		
        GameSystem.Instance.BringInPanel("HudPanel");
        SetIsOpen(false);

        GameSystem.Instance.hudPanel.ResetGame();
		
		if(scoreTallyAudioSource != null)
		{
			scoreTallyAudioSource.Stop();
			GameObject.Destroy(scoreTallyAudioSource); 	
		}
		scoreTallyAudioSource=null;

        BriskGame.Instance.DestroySocialTwitterUpdate();
    }

	private void MainMenuButtonPressed()
	{
		BackOutOfPanel();
	}

    public void BackOutOfPanel()
    {
		// If this is the client, then don't allow the user to leave the match when your opponent is still playing
       if(UIPreferences.IsMenuForClient)
           return;

		if (scoreTallyAudioSource != null)
		{
			scoreTallyAudioSource.Stop();
			GameObject.Destroy(scoreTallyAudioSource);
		}
		scoreTallyAudioSource = null;

		AudioManager.Play("Button_tap");
       
        // Force it back to "main" state
        StateMachine.MainInstance().SwitchState("MENU");
  
        SetIsOpen(false);

        BriskGame.Instance.DestroySocialTwitterUpdate();
    }

    private void LeaderBoardButtonPressed()
    {
		AudioManager.Play("Button_tap");

		StateMachine.MainInstance().OFBringUpLeaderboards();
    }
	

    private void UnavailableInput(int buttonID, object data)
    {
        GenericSystem.Instance.GenericSystemPanelManagerDismiss();
    }
	
	#region Public Functions
	
	public bool IsOpen()
	{
		return isOpen;
	}
	
	public void SetIsOpen(bool b)
	{
		isOpen = b;
	}
	
	public void SetKills(int inKills)
	{
		if(killsText == null)
		{
			return;
		}
		
		killsText.Text = "KILL COUNT: " + inKills.ToString();
	}
	
	public void SetComboCount(int inComboCount)
	{
		if(comboCountText == null)
		{
			return;
		}
		
		comboCountText.Text = "COMBO COUNT: " + inComboCount.ToString();
	}
	
	public void SetFinalScore(int inFinalScore)
	{
		scoreTallyTotal = inFinalScore;
	}
	
	public void ShowNewBest(bool inShow)
	{
		if(newBestText == null)
		{
			return;
		}
		
		if( inShow )
		{
			newBestText.Text = "New Best";
		}
		else
		{
			newBestText.Text = string.Empty;
		}
	}
	
	/// <summary>
	/// Does nothing unless all three buttons are assigned.
	/// </summary>
	public void ShowButtons(bool inShow)
	{
		if (playAgainButton == null  ||
			mainMenuButton == null   ||
            leaderBoardButton == null)
        {
			return;
		}
		
		playAgainButton.gameObject.active = inShow;
		mainMenuButton.gameObject.active = inShow;

        leaderBoardButton.gameObject.active = inShow;
	}
	#endregion
	
	#region Public
	// Inspector Variables
	public UIButton twitterButton;
	public UIButton facebookButton;

	public UIButton playAgainButton;

	public UIButton mainMenuButton;
    public UIButton leaderBoardButton;
	
	public SpriteText newBestText;
	public SpriteText killsText;
	public SpriteText comboCountText;
	public SpriteText finalScoreText;
	
	public bool 			isOpen;
	#endregion
	
	#region Private
	private bool			updateScoreTally;
	private float			scoreTallyStartTime;
	private float			scoreTallyTimeLength;
	private int				scoreTallyTotal;
	
	private float			scoreTallyPointsPerSecond = 750.0f;
	
	private AudioSource		 scoreTallyAudioSource;
	#endregion
}
