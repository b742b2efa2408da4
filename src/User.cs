using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's local profile, kept in PlayerPrefs. MainUser builds it on first use, so field
/// initialisers and Awake methods may read it before anything else has started.
/// </summary>
public class User
{
	public delegate void CodeUnlockDelegate(bool success, string message, string unlockedObjectName);

	private const string cLastAllegiance = "user_LastAllegiance";
	private const string cLastGameMode = "user_LastGameMode";
	private const string cSFXEnabled = "user_SFXEnabled";
	private const string cMusicEnabled = "user_MusicEnabled";
	private const string cCommunityCodes = "user_CommunityCodesEntered";

	// Codes the community must have entered for each community unlock, in order (the same
	// milestones the About panel's guidelines list).
	private static readonly int[] cCommunityMilestones = { 50000, 100000, 200000, 300000, 400000, 500000, 600000, 700000, 800000, 900000, 1000000, 1100000, 1200000, 1400000, 4000000 };

	static User g_MainUser = null;

	public static User MainUser()
	{
		if (g_MainUser == null)
		{
			g_MainUser = new User();
		}
		return g_MainUser;
	}

	// true -> LightSide, false -> DarkSide
	public bool LastAllegiance()
	{
		return PlayerPrefs.GetInt(cLastAllegiance, 1) == 1;
	}

	public void SetLastAllegiance(bool lightSide)
	{
		PlayerPrefs.SetInt(cLastAllegiance, lightSide ? 1 : 0);
	}

	// true -> Time Trial, false -> Survival
	public bool LastGameMode()
	{
		return PlayerPrefs.GetInt(cLastGameMode, 0) == 1;
	}

	public void SetLastGameMode(bool timeTrial)
	{
		PlayerPrefs.SetInt(cLastGameMode, timeTrial ? 1 : 0);
	}

	public bool SFXEnabled()
	{
		return PlayerPrefs.GetInt(cSFXEnabled, 1) == 1;
	}

	public void SetSFXEnabled(bool enabled)
	{
		PlayerPrefs.SetInt(cSFXEnabled, enabled ? 1 : 0);
	}

	public bool MusicEnabled()
	{
		return PlayerPrefs.GetInt(cMusicEnabled, 1) == 1;
	}

	public void SetMusicEnabled(bool enabled)
	{
		PlayerPrefs.SetInt(cMusicEnabled, enabled ? 1 : 0);
	}

	// The player is known by the id the state machine keeps for analytics.
	public string UserName()
	{
		return StateMachine.UniqueUserID();
	}

	/// <summary>
	/// The server's count of codes entered by the community; "-1" when it could not be had.
	/// </summary>
	public void SetUserCommunityCodesEntered(string count)
	{
		PlayerPrefs.SetString(cCommunityCodes, count);
	}

	/// <summary>
	/// How far the community count has come from the last milestone reached towards the next one,
	/// 0 to 1 (1 once every milestone is passed), or -1 when no count is known.
	/// </summary>
	public double CommunityUnlockPrecentage()
	{
		double entered;
		if (!double.TryParse(PlayerPrefs.GetString(cCommunityCodes, "-1"), NumberStyles.Float, CultureInfo.InvariantCulture, out entered) || entered < 0.0)
		{
			return -1.0;
		}

		double last = 0.0;
		for (int i = 0; i < cCommunityMilestones.Length; ++i)
		{
			if (entered < cCommunityMilestones[i])
			{
				return (entered - last) / (cCommunityMilestones[i] - last);
			}
			last = cCommunityMilestones[i];
		}
		return 1.0;
	}

	/// <summary>
	/// Hands the code to the content manager and reports its answer to callback. A code the
	/// manager refuses before checking (wrong form, or another check still running) is reported
	/// as a failure at once.
	/// </summary>
	public void UnlockCode(string code, CodeUnlockDelegate callback)
	{
		bool answered = false;
		OnlineContentManager.OnlineContentDelegate reply = delegate(bool success, string message, System.Object data)
		{
			answered = true;
			// Only a local code names its item; a server reply carries its download handler, and
			// the panel then picks the next unlockable itself.
			callback(success, message, data as string);
		};

		if (!OnlineContentManager.Instance().ValidateCode(code, UserName(), reply) && !answered)
		{
			callback(false, "Invalid Code", null);
		}
	}
}
