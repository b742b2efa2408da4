/*
 * Debug screen that drives an OpenFeintFacade with fixed test values through four buttons:
 * initialize, open the dashboard, submit a score and submit an achievement. GUI.enabled is set
 * from the facade's state just before each button is drawn.
 */
using UnityEngine;

public class OpenFeintTest : MonoBehaviour
{
	OpenFeintFacade openFeint;
	
	void Start()
	{
		openFeint = new OpenFeintFacade();
	}
	
	void OnGUI()
	{
		string appName
			= "MyTestProj";
		string gameKey
			= "YOUR_IOS_OPENFEINT_KEY";
		string gameSecret
			= "YOUR_IOS_OPENFEINT_SECRET";
		string gameID
			= "YOUR_IOS_OPENFEINT_APP_ID";
		
		string leaderboard
			= null;
		int score
			= 42;
		int achievementID
			= 1337;
		
		// Initializing...
		GUI.enabled = appName!=null && gameKey!=null && gameSecret!=null && gameID!=null && !openFeint.isInitialized();
		// Once the button is disabled, its label reports state in this order: logged in,
		// initializing, then the missing-data error.
		if (GUI.Button(new Rect(10, 10, 300, 80), GUI.enabled ? "Initialize OpenFeint"
    	                         : openFeint.isUserLoggedIn() ? "OpenFeint Initialized"
     	                        : openFeint.isInitialized() ? "Initializing..." : "Error: Provide OpenFeint login data"))
		{
			openFeint.Init(appName, gameKey, gameSecret, gameID);
		}
		
		// Show OpenFeint Dashboard
		GUI.enabled = openFeint.isUserLoggedIn();
		if (GUI.Button(new Rect(10, 110, 300, 80), "Open OpenFeint Dashboard"))
		{
			openFeint.OpenDashboard();
		}

		// Submit score
		GUI.enabled &= leaderboard!=null;
		if (GUI.Button(new Rect(10, 210, 300, 80), "Submit score ("+score+") to "+leaderboard))
		{
			openFeint.SubmitScore(leaderboard, score);
		}
		
		// Submit achievement
		GUI.enabled = openFeint.isUserLoggedIn();
		if (GUI.Button(new Rect(10, 310, 300, 80), "Submit achievement ("+achievementID+") to OpenFeint"))
		{
			openFeint.SubmitAchievement(achievementID);
		}
		
		// Done
		GUI.enabled = true;
	}
}
