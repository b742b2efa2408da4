using UnityEngine;

/// <summary>
/// Holds a tweet while the player signs in to Twitter, and posts it once Twitter is authorised.
/// BriskGame adds it when the social panel opens or a game ends, and removes it again.
/// </summary>
public class SocialTwitterUpdate : MonoBehaviour
{
	private static string mMsg = null;

	public static void SetMsg(string msg)
	{
		mMsg = msg;
	}

	void Update()
	{
		if (mMsg != null && StateMachine.MainInstance().IsTwitterAuthorized())
		{
			string msg = mMsg;
			mMsg = null;
			BriskGame.Instance.SocialTwitterUpdatePanel(msg);
		}
	}
}
