/*
 * Implements OpenFeintDelegate on iOS by forwarding calls to native functions linked into the app.
 * Init stores the login data, sends a landscape orientation code and starts the native session.
 * Score and achievement submissions are skipped while the native side reports the user offline.
 * The name, ID and gamer score are cached in static fields after the first successful read.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

public class OpenFeintIOS : OpenFeintDelegate{

	 /// <summary>
	 /// "__Internal" binds to symbols linked statically into the iOS player, so each of these
	 /// functions must exist in the native code of that build.
	 /// </summary>
	 [DllImport("__Internal")]  private static
	extern void IOS_ToggleGameFeed();
	
	[DllImport("__Internal")]  private static
	extern bool IOS_InitOpenFeint(string key, string secret, string name, int dev_mode);
	
	[DllImport("__Internal")]  private static
	extern bool IOS_BringUpOpenFeintDashboard();
	
	[DllImport("__Internal")]  private static
	extern bool IOS_HasApprovedFeint();

	[DllImport("__Internal")]  private static
	extern bool IOS_IsOnline();

	[DllImport("__Internal")]  private static
	extern void IOS_BringUpOpenFeintAchievements();

	[DllImport("__Internal")]  private static
	extern void IOS_BringUpOpenFeintLeaderboards();

	[DllImport("__Internal")]  private static
	extern void IOS_BringUpOpenFeintSocialNotification(string text, string imagePath, string url);

	[DllImport("__Internal")]  private static
	extern string IOS_GetName();

	[DllImport("__Internal")]  private static
	extern string IOS_GetID();

	[DllImport("__Internal")]  private static
	extern int IOS_GetGameScore();
	
	[DllImport("__Internal")]  private static
	extern void IOS_LoadAchievements();

	[DllImport("__Internal")]  private static
	extern int IOS_GetSizeOfAchievements();
	
	[DllImport("__Internal")]  private static
	extern string IOS_GetAchievementName(int idx);

	[DllImport("__Internal")]  private static
	extern int IOS_GetAchievementIDByName(string name);

	[DllImport("__Internal")]  private static
	extern string IOS_GetAchievementDescription(int idx);

	[DllImport("__Internal")]  private static
	extern int IOS_GetAchievementScore(int idx);

	[DllImport("__Internal")]  private static
	extern bool IOS_IsAchievementUnlocked(int idx);

	[DllImport("__Internal")]  private static
	extern bool IOS_IsAchievementSecret(int idx);

    [DllImport("__Internal")]  private static
    extern void IOS_UnlockAchievement(int uniqueID, double percent, bool notify);

    [DllImport("__Internal")]  private static
    extern void IOS_SubmitScore(string leaderboard, int score);
	
    [DllImport("__Internal")]  private static
    extern void IOS_SubmitScoreByID(string leaderboardID, int score);
	
	[DllImport("__Internal")]  private static
	extern void IOS_BringUpGameCenterAchievements();
	
	[DllImport("__Internal")]  private static
	extern void IOS_BringUpGameCenterLeaderboards(string leaderboardID);
	
	[DllImport("__Internal")]  private static
	extern bool IOS_IsUsingGameCenter();
	
	[DllImport("__Internal")]  private static
	extern bool IOS_IsLoggedIntoGameCenter();

	[DllImport("__Internal")]  private static
	extern void IOS_SetOrientation(int orientation);



    private struct LocalAchievement
    {
        private string name;
        private string description;
        private string score;
    }

    private List<LocalAchievement> LocalAchievementList;
    /// <summary>
    /// These static caches are shared by every instance. A value of null or -1 means the value has
    /// not been read yet.
    /// </summary>
    private static string userName = null;
    private static string userID   = null;
	private static int userGamerScore = -1;
	
    public override void ToggleGameFeed ()
    {
        IOS_ToggleGameFeed();
    }
    
    public override void InitAndLoginOpenFeint(string name, string id, string key, string secret)
    {
		UnityEngine.Debug.Log("Init OpenFeintIOS");
        this.SetName(name);
        this.SetID(id);
        this.SetKey(key);
        this.SetSecret(secret);

		// Only the two landscape orientations send a code, 3 for left and 4 for right. Any other
		// device orientation sends nothing.
		if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft)
		{
			this.SetOrientation(3);
		}
		if (Input.deviceOrientation == DeviceOrientation.LandscapeRight)
		{
			this.SetOrientation(4);
		}

        // The native return value is ignored, and SetCalledInit(true) is recorded either way.
        IOS_InitOpenFeint(key, secret, name, 1);
       	this.SetCalledInit(true);
    }

    public override bool hasUserApprovedFeint(){
        return IOS_HasApprovedFeint();

    }

    public override bool isUserLoggedIn(){
        return IOS_IsOnline();
    }

    public override int GetSizeOfAchievements()
    {
        return  IOS_GetSizeOfAchievements();
    }

    public override string GetAchievementName(int index)
    {
            // The index is passed straight to the native side without any range check here.
            return IOS_GetAchievementName(index);
    }

    public override int GetAchievementIDByName(string name)
    {
            return IOS_GetAchievementIDByName(name);
    }

    public override string GetAchievementDescription(int index)
    {
            return IOS_GetAchievementDescription(index);
    }

    public override int GetAchievementScore(int index)
    {
            return IOS_GetAchievementScore(index);
    }

    public override bool IsAchievementUnlocked(int index)
    {
            return IOS_IsAchievementUnlocked(index);
    }

    public override bool IsAchievementSecret(int index)
    {
            return IOS_IsAchievementSecret(index);
    }
    
	public override void SubmitScoreByID(string leaderboardID, int score)
    {
        // isUserLoggedIn maps to IOS_IsOnline, so scores submitted while offline are dropped, not
        // queued.
        if (!this.isUserLoggedIn())
        {
            return;
        }
        IOS_SubmitScoreByID(leaderboardID, score);
    }

    public override void UnlockAchievement(int uniqueID, double percent, bool notify)
    {
        if (!this.isUserLoggedIn())
        {
            return;
        }
        IOS_UnlockAchievement(uniqueID, percent, notify);
    }

    public override string GetUserName()
    {
		// When offline this returns an empty string without filling the cache, so the name is read
		// on the first call made while online.
		if (!this.isUserLoggedIn())
		{
			return string.Empty;
		}
		if (userName == null)
		{
			userName = IOS_GetName();
		}
        return userName;
    }

    public override string GetUserID()
    {
		// There is no online check here, and a null result from the native side is read again on
		// the next call.
		if (userID == null)
		{
			userID = IOS_GetID();
		}
        return userID;
    }
    
	public override int GetUserGamerScore()
	{
        // If the native call itself returns -1, it is asked again on the next call.
        if (userGamerScore == -1) {
            userGamerScore = IOS_GetGameScore();
        }
        return userGamerScore;
	}
	

    public override void SetOrientation(int orientation)
    {
		IOS_SetOrientation(orientation);
    }

    public override void BringUpOpenFeintDashboard()
    {
        IOS_BringUpOpenFeintDashboard();
    }

    public override void BringUpOpenFeintAchievements()
    {
        IOS_BringUpOpenFeintAchievements();
    }

	public override void BringUpOpenFeintLeaderboards()
    {
        IOS_BringUpOpenFeintLeaderboards();
    }

	public override void BringUpOpenFeintSocialNotification(string text, string imagePath, string url)
    {
        IOS_BringUpOpenFeintSocialNotification(text, imagePath, url);
    }
	
	public override void BringUpGameCenterAchievements()
	{
        IOS_BringUpGameCenterAchievements();
	}
	
	public override void BringUpGameCenterLeaderboards(string leaderboardID)
	{
        IOS_BringUpGameCenterLeaderboards(leaderboardID);
	}
	
	public override bool IsUsingGameCenter() 
	{
        return IOS_IsUsingGameCenter();
	}
	
	public override bool IsLoggedIntoGameCenter() 
	{
        return IOS_IsLoggedIntoGameCenter();
	}
}
