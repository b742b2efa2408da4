/*
 * Owns one OpenFeintDelegate and forwards dashboard, score, achievement and login calls to it.
 * InitAndLoginOpenFeint must run first. It picks a credential set and four leaderboard IDs from
 * AppSettings' Canada check, creates the delegate and logs in. Every other method dereferences the
 * delegate and throws a NullReferenceException before that.
 */
using UnityEngine;

public class OpenFeintManager
{

    /// <summary>
    /// These IDs stay null until InitAndLoginOpenFeint assigns them. They are static, so they are
    /// shared by all managers and rewritten on each init.
    /// </summary>
    public static string DARK_SURVIVAL_ID = null;
    public static string LIGHT_SURVIVAL_ID = null;
    public static string LIGHT_TIME_ID = null;
    public static string DARK_TIME_ID = null;

    OpenFeintDelegate deviceOFDelegate = null;
    private string projName = "Brisksaber";
    private string key = null;
    private string secret = null;
    private string id = "YOUR_OPENFEINT_APP_ID";

    public OpenFeintManager()
    {
    }
    public void InitAndLoginOpenFeint()
    {
        if ( AppSettings.Instance().IsCanada())
        {
            key = "YOUR_CANADA_OPENFEINT_KEY";
            secret = "YOUR_CANADA_OPENFEINT_SECRET";
            id = "YOUR_CANADA_OPENFEINT_APP_ID";

            LIGHT_SURVIVAL_ID = "1040057";

            DARK_SURVIVAL_ID = "1040067";

            LIGHT_TIME_ID = "1040077";

            DARK_TIME_ID = "1040087";
        }
        else
        {
                key = "YOUR_OPENFEINT_KEY";
                secret = "YOUR_OPENFEINT_SECRET";
                id = "YOUR_OPENFEINT_APP_ID";
          
                LIGHT_SURVIVAL_ID = "952046";

                DARK_SURVIVAL_ID = "952056";

                LIGHT_TIME_ID = "997336";

                DARK_TIME_ID = "997346";
        }

            // The delegate is an OpenFeintAndroid whichever region branch ran.
            deviceOFDelegate = new OpenFeintAndroid();

        // Each call creates a new delegate, so a second init replaces the earlier one and logs in
        // again.
        deviceOFDelegate.InitAndLoginOpenFeint(projName, id, key, secret);
    }

    public void Logout()
    {
        deviceOFDelegate.Logout();
    }

    public void BringUpOpenFeintDashboard()
    {
        deviceOFDelegate.BringUpOpenFeintDashboard();
    }

    public void BringUpOpenFeintAchievements()
    {
        deviceOFDelegate.BringUpOpenFeintAchievements();
    }

    public void BringUpOpenFeintLeaderboards()
    {
        deviceOFDelegate.BringUpOpenFeintLeaderboards();
    }

    public void BringUpOpenFeintSocialNotification(string text, string imagePath, string url)
    {
        deviceOFDelegate.BringUpOpenFeintSocialNotification(text, imagePath, url);
    }
    
	public void BringUpGameCenterAchievements()
	{
		deviceOFDelegate.BringUpGameCenterAchievements();
	}
	
	public void BringUpGameCenterLeaderboards(string leaderboardID)
	{
		deviceOFDelegate.BringUpGameCenterLeaderboards(leaderboardID);
	}
	
	public bool IsUsingGameCenter() 
	{
		return deviceOFDelegate.IsUsingGameCenter();
	}
	
	public bool IsLoggedIntoGameCenter() 
	{
		return deviceOFDelegate.IsLoggedIntoGameCenter();
	}

    public void SubmitScoreByID(string leaderboardID, int score)
    {
        deviceOFDelegate.SubmitScoreByID(leaderboardID, score);
    }

    public void UnlockAchievement(int uniqueID, double percent, bool notify)
    {
        deviceOFDelegate.UnlockAchievement(uniqueID, percent, notify);
    }

    public bool IsLoggedIn()
    {
        return deviceOFDelegate.isUserLoggedIn();

    }

    public bool HasApprovedFeint()
    {
        return deviceOFDelegate.hasUserApprovedFeint();
    }

    public string GetUserName()
    {
        return deviceOFDelegate.GetUserName();
    }

    public string GetUserID()
    {
        return deviceOFDelegate.GetUserID();
    }

    public void SetOrientation(int orientation)
    {
        deviceOFDelegate.SetOrientation(orientation);
    }

    /// <summary>
    /// Returns null before InitAndLoginOpenFeint. Callers use it to reach delegate members the
    /// manager does not wrap, such as ToggleGameFeed.
    /// </summary>
    public OpenFeintDelegate GetOpenFeintDelegate()
    {
        return this.deviceOFDelegate;
    }
}
