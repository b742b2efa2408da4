using UnityEngine;

/// <summary>
/// Android bridge into the OpenFeint plug-in's Java class through JNI. Game Center calls are left
/// to the base, since Android has none.
/// </summary>
public class OpenFeintAndroid : OpenFeintDelegate
{
	AndroidJavaClass cls_OpenFeint = new AndroidJavaClass("com.unity.openfeint.OpenFeintAndroid");

	public override void InitAndLoginOpenFeint(string name, string id, string key, string secret)
	{
		Debug.Log("Init OpenFeintAndroid");
		this.SetName(name);
		this.SetID(id);
		this.SetKey(key);
		this.SetSecret(secret);

		// Like Flurry, the Java side needs the current Unity activity as its context.
		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				cls_OpenFeint.CallStatic("InitOpenFeint", obj_Activity, name, id, key, secret);
			}
		}
		this.SetCalledInit(true);
	}

	public override void ToggleGameFeed()
	{
		cls_OpenFeint.CallStatic("ToggleGameFeed");
	}

	public override void Logout()
	{
		cls_OpenFeint.CallStatic("Logout");
	}

	public override bool hasUserApprovedFeint()
	{
		return cls_OpenFeint.CallStatic<bool>("HasApprovedFeint");
	}

	public override bool isUserLoggedIn()
	{
		return cls_OpenFeint.CallStatic<bool>("IsOnline");
	}

	public override string GetUserName()
	{
		if (!this.isUserLoggedIn())
		{
			return string.Empty;
		}
		return cls_OpenFeint.CallStatic<string>("GetName");
	}

	public override string GetUserID()
	{
		if (!this.isUserLoggedIn())
		{
			return string.Empty;
		}
		return cls_OpenFeint.CallStatic<string>("GetID");
	}

	public override bool IsAchievementUnlocked(int index)
	{
		return cls_OpenFeint.CallStatic<bool>("IsAchievementUnlocked", index);
	}

	// Scores and unlocks made while offline are dropped, as on iOS.
	public override void UnlockAchievement(int uniqueID, double percent, bool notify)
	{
		if (!this.isUserLoggedIn())
		{
			return;
		}
		cls_OpenFeint.CallStatic("UnlockAchievement", uniqueID, percent, notify);
	}

	public override void SubmitScoreByID(string leaderboardID, int score)
	{
		if (!this.isUserLoggedIn())
		{
			return;
		}
		cls_OpenFeint.CallStatic("SubmitScore", leaderboardID, score);
	}

	public override void BringUpOpenFeintDashboard()
	{
		cls_OpenFeint.CallStatic("BringUpDashboard");
	}

	public override void BringUpOpenFeintAchievements()
	{
		cls_OpenFeint.CallStatic("BringUpAchievements");
	}

	public override void BringUpOpenFeintLeaderboards()
	{
		cls_OpenFeint.CallStatic("BringUpLeaderboards");
	}

	public override void BringUpOpenFeintSocialNotification(string text, string imagePath, string url)
	{
		cls_OpenFeint.CallStatic("BringUpSocialNotification", text, imagePath, url);
	}
}
