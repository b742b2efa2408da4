// Stand-in for the OpenFeint Unity plug-in facade: logs each request; the SDK starts, but nobody ever signs in.
using UnityEngine;

public class OpenFeintFacade
{
	bool initialized;

	public void Init(string appName, string gameKey, string gameSecret, string gameID)
	{
		Debug.Log("OpenFeintFacade: Init " + appName + " (" + gameID + ")");
		initialized = true;
	}

	public bool isInitialized()
	{
		return initialized;
	}

	public bool isUserLoggedIn()
	{
		return false;
	}

	public void OpenDashboard()
	{
		Debug.Log("OpenFeintFacade: OpenDashboard, nobody signed in");
	}

	public void SubmitScore(string leaderboard, int score)
	{
		Debug.Log("OpenFeintFacade: SubmitScore " + score + " to " + leaderboard + ", nobody signed in");
	}

	public void SubmitAchievement(int achievementID)
	{
		Debug.Log("OpenFeintFacade: SubmitAchievement " + achievementID + ", nobody signed in");
	}
}
