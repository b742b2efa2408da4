// Stand-in for the Facebook + Twitter wrapper: logs each request; nobody is signed in to either, so nothing is posted.
using UnityEngine;

public class SocialNetworkManager
{
	// The two *_SCORE_ texts are string.Format patterns with one argument, the score; the other two are posted as they are.
	public static string FACEBOOK_POST_TEXT = "Your finger is a lightsaber! Slice everything the galaxy throws at you.";
	public static string FACEBOOK_SCORE_POST_TEXT = "I just scored {0} points with my lightsaber. Can you beat that?";
	public static string TWITTER_POST_TEXT = "Your finger is a lightsaber!";
	public static string TWITTER_SCORE_POST_TEXT = "I just scored {0} points with my lightsaber!";

	public void Initialize()
	{
		Debug.Log("SocialNetworkManager: Initialize");
	}

	// Asked every frame while a tweet waits (SocialTwitterUpdate), so not logged.
	public bool IsTwitterAuthorized()
	{
		return false;
	}

	public void LaunchPost(string description, string link, string icon, string appName)
	{
		Debug.Log("SocialNetworkManager: LaunchPost \"" + description + "\", nobody signed in, nothing posted");
	}

	public void LaunchTwitter()
	{
		Debug.Log("SocialNetworkManager: LaunchTwitter, the sign-in is never completed");
	}

	public void Tweet(string text)
	{
		Debug.Log("SocialNetworkManager: Tweet \"" + text + "\", nobody signed in, nothing posted");
	}
}
