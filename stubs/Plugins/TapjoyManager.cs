// Stand-in for the Tapjoy offer SDK wrapper: logs each action it is told of; no offers, no rewards.
using UnityEngine;

public class TapjoyManager
{
	public TapjoyManager()
	{
		Debug.Log("TapjoyManager: connect, nobody signed in");
	}

	public void FireAction(string actionID)
	{
		Debug.Log("TapjoyManager: FireAction " + actionID);
	}
}
