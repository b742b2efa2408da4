/*
 * Runs the social menu, with buttons for Facebook and Twitter sharing and for the dashboard,
 * achievements and leaderboards, each routed through the main StateMachine instance after a tap
 * sound. Backing out destroys the Twitter update that MainPanel created when it opened this panel,
 * returns to the main panel and clears the static IsOpen flag.
 */
using System;

public class SocialPanel : BaseLvlPanel
{
	public UIButton facebookButton;
	public UIButton twitterButton;
	public UIButton dashboardButton;
	public UIButton achievementsButton;
	public UIButton leaderboardButton;
	public UIButton backButton;
	public UIStateToggleBtn OFGCSwitchButton0;
	public UIStateToggleBtn OFGCSwitchButton1;
	
	public static bool IsOpen = false;
	
	// Use this for initialization
	public new void Start () 
	{
		base.Start();
		
		if(facebookButton != null)
		{
			SetupButtonPressed(this, facebookButton, "FacebookButton");	
		}
		
		if(twitterButton != null)
		{
			SetupButtonPressed(this, twitterButton, "TwitterButton");	
		}
		
		if(dashboardButton != null)
		{
			SetupButtonPressed(this, dashboardButton, "DashboardButton");	
		}
		
		if(achievementsButton != null)
		{
			SetupButtonPressed(this, achievementsButton, "AchievementsButton");	
		}
		
		if(leaderboardButton != null)
		{
			SetupButtonPressed(this, leaderboardButton, "LeaderboardButton");	
		}
		
		if(backButton != null)
		{
			SetupButtonPressed(this, backButton, "BackButton");	
		}
		
		// Both switch toggles are forced to state 1, but only when both are assigned.
		if(OFGCSwitchButton0 != null && OFGCSwitchButton1 != null)
		{
			OFGCSwitchButton0.SetState(1);
			OFGCSwitchButton1.SetState(1);
		}
	}
	
	private void BackButtonPressed() 
	{ 
		BackOutOfPanel();
	} 
	
	public void BackOutOfPanel() 
	{ 
		// Pairs with the CreateSocialTwitterUpdate call in MainPanel.SocialButtonPressed.
		BriskGame.Instance.DestroySocialTwitterUpdate();
		AudioManager.Play("Button_tap");
		InterfaceManager.Instance.menuSystem.BringInPanel("MainPanel");
		IsOpen = false;
	}
	
	private void FacebookButtonPressed() 
	{ 
		AudioManager.Play("Button_tap");
		
		// The default post text is replaced with a fixed message when OFHasApproved returns false.
		string returnText = SocialNetworkManager.FACEBOOK_POST_TEXT;
		
		bool OFApproved = ((StateMachine.MainInstance()).OFHasApproved());
		if(!OFApproved)
		{
			returnText = "Download Zestrasaber, the new mobile game from Zestra and Star Wars: Episode 1 The Phantom Menace (TM) in 3D. Your finger is a lightsaber! ";
		}
		
		StateMachine.MainInstance().PostToFacebook(returnText);
		
		Analytics.LogPlayerEvent(AnalyticKeys.EventID.FACEBOOK_SHARE);
	} 
	
	private void TwitterButtonPressed() 
	{ 
		AudioManager.Play("Button_tap");
		
		string returnText = SocialNetworkManager.TWITTER_POST_TEXT;
		
		// When not authorized, the message is handed to SocialTwitterUpdate before the credential
		// flow is launched; when authorized, the update panel opens with the text directly.
		bool isAuthenticated = StateMachine.MainInstance().IsTwitterAuthorized();
		if(!isAuthenticated)
		{
			// will need to call login function
			SocialTwitterUpdate.SetMsg(returnText);
				
			StateMachine.MainInstance().LaunchTwitterCredentials();
		}
		else
		{
			BriskGame.Instance.SocialTwitterUpdatePanel(returnText);
		}
		
		// The share event is logged as soon as the button is pressed, whether or not a post
		// follows.
		Analytics.LogPlayerEvent(AnalyticKeys.EventID.TWITTER_SHARE);
	} 
	
	private void DashboardButtonPressed() 
	{ 
		AudioManager.Play("Button_tap");
		StateMachine.MainInstance().OFBringUpDashboard();
	} 
	private void AchievementsButtonPressed() 
	{ 
		AudioManager.Play("Button_tap");
		StateMachine.MainInstance().OFBringUpAchievements();
	} 
	private void LeaderboardButtonPressed() 
	{ 
		AudioManager.Play("Button_tap");
		StateMachine.MainInstance().OFBringUpLeaderboards();
	} 
	
	private void GameCenterInput(int buttonID,System.Object data)
	{
		// no matter what window button is pressed
		GenericSystem.Instance.GenericSystemPanelManagerDismiss();
	}
}
