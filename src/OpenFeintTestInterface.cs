/*
 * Debug screen that builds an OpenFeintManager in Start, which logs in immediately. It then keeps
 * the manager's delegate and calls it directly from buttons for the dashboard, achievements, a
 * social notification, logout, the game feed and an achievement unlock. The buttons are laid out
 * in two columns at x 10 and x 400.
 */
using UnityEngine;

public class OpenFeintTestInterface : MonoBehaviour
{
	OpenFeintManager openFeintManager;
	OpenFeintDelegate openFeint;

	string leaderboard
		= "MyLeaderboard";
	int score
		= 42;

	int achievementID = 1257972;
	
	string debugString = "TEST TEST";
	
	/// <summary>
	/// Start runs before the first OnGUI, so openFeint is set before any button can use it.
	/// </summary>
	void Start()
	{

	    openFeintManager = new OpenFeintManager();
	    if (openFeintManager == null) {
            Debug.Log("InitObj::Start = Failed to allocate memory for OpenFeintManager.");
        }

        openFeintManager.InitAndLoginOpenFeint();
        openFeint = openFeintManager.GetOpenFeintDelegate();
	}
	
	void OnGUI()
	{
		// Initializing...
		GUI.enabled = true;
		if (GUI.Button(new Rect(10, 10, 300, 80), GUI.enabled ? "Initialize OpenFeint"
    	                         : openFeint.isUserLoggedIn() ? "OpenFeint Initialized"
     	                        : openFeint.isInitialized() ? "Initializing..." : "Error: Provide OpenFeint login data"))
		{
		}

		// GUI.enabled was just set to true, so the debug label is drawn on every pass.
		if (GUI.enabled)
		{
			GUI.Label(new Rect(400, 310, 300, 80), debugString);
		}
		
		// Show OpenFeint Dashboard
		if (GUI.Button(new Rect(10, 110, 300, 80), "Open OpenFeint Dashboard"))
		{
			openFeint.BringUpOpenFeintDashboard();
		}

		// Show OpenFeint Achievements
		if (GUI.Button(new Rect(400, 110, 300, 80), "Open OpenFeint Achievements"))
		{
			openFeint.BringUpOpenFeintAchievements();
		}
		
		// Debugging OpenFeintBringUpSocialNotification
		if (GUI.Button(new Rect(400, 210, 300, 80), "Debug String Button"))
		{
			openFeint.BringUpOpenFeintSocialNotification("asdf asdf", "", "");
		}
		
		if (GUI.Button(new Rect(400, 10, 300, 80), "Logout"))
		{
			openFeint.Logout();
		}
		
		if (GUI.Button(new Rect(400, 310, 300, 80), "Init GameFeed"))
		{
			openFeint.ToggleGameFeed();
		}

		// Submit score
		GUI.enabled &= leaderboard!=null;
		if (GUI.Button(new Rect(10, 210, 300, 80), "Submit score ("+score+") to "+leaderboard))
		{
		}
		
		// Submit achievement
		if (GUI.Button(new Rect(10, 310, 300, 80), "Submit achievement ("+achievementID+") to OpenFeint"))
		{
			// 100 is passed as the percent, asking for a complete unlock with a notification.
			openFeint.UnlockAchievement(achievementID, 100, true);
		}
		
		// Done
		GUI.enabled = true;
	}
	
	void Update()
	{
	}

}
