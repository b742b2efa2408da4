using UnityEngine;

/// <summary>
/// Base type for the per-platform OpenFeint backends. Every call does nothing and every query
/// answers as for a player who is not signed in, so an unhandled platform drops all calls.
/// </summary>
public class OpenFeintDelegate
{
	private string mName = null;
	private string mID = null;
	private string mKey = null;
	private string mSecret = null;
	private bool mCalledInit = false;

	protected void SetName(string name)
	{
		mName = name;
	}

	protected void SetID(string id)
	{
		mID = id;
	}

	protected void SetKey(string key)
	{
		mKey = key;
	}

	protected void SetSecret(string secret)
	{
		mSecret = secret;
	}

	protected void SetCalledInit(bool called)
	{
		mCalledInit = called;
	}

	public virtual bool isInitialized()
	{
		return mCalledInit;
	}

	public virtual void InitAndLoginOpenFeint(string name, string id, string key, string secret) {}
	public virtual void Logout() {}
	public virtual void ToggleGameFeed() {}
	public virtual void SetOrientation(int orientation) {}

	public virtual bool hasUserApprovedFeint() { return false; }
	public virtual bool isUserLoggedIn() { return false; }
	public virtual string GetUserName() { return string.Empty; }
	public virtual string GetUserID() { return string.Empty; }
	public virtual int GetUserGamerScore() { return 0; }

	public virtual int GetSizeOfAchievements() { return 0; }
	public virtual string GetAchievementName(int index) { return string.Empty; }
	public virtual int GetAchievementIDByName(string name) { return -1; }
	public virtual string GetAchievementDescription(int index) { return string.Empty; }
	public virtual int GetAchievementScore(int index) { return 0; }
	public virtual bool IsAchievementUnlocked(int index) { return false; }
	public virtual bool IsAchievementSecret(int index) { return false; }
	public virtual void UnlockAchievement(int uniqueID, double percent, bool notify) {}
	public virtual void SubmitScoreByID(string leaderboardID, int score) {}

	public virtual void BringUpOpenFeintDashboard() {}
	public virtual void BringUpOpenFeintAchievements() {}
	public virtual void BringUpOpenFeintLeaderboards() {}
	public virtual void BringUpOpenFeintSocialNotification(string text, string imagePath, string url) {}

	public virtual void BringUpGameCenterAchievements() {}
	public virtual void BringUpGameCenterLeaderboards(string leaderboardID) {}
	public virtual bool IsUsingGameCenter() { return false; }
	public virtual bool IsLoggedIntoGameCenter() { return false; }
}
