using System;
using System.IO;
using MTools;
using UnityEngine;
using Xunit;

// J17: the unlock states TargetUnlockManager computes from a props table and the server time, as the
// store list reads them (progress, current state, unlocked). Nothing here unlocks an item past its purchase
// gate: temporary unlocks come only from a code, which the server stand-in refuses.
public class UnlockTests : IDisposable
{
	string mTemp;
	string mData;
	string mPersistent;

	public UnlockTests()
	{
		mTemp = Path.Combine(Path.GetTempPath(), "u-unlock-" + Guid.NewGuid().ToString("N"));
		mData = Path.Combine(mTemp, "data");
		mPersistent = Path.Combine(mTemp, "persistent");
		Directory.CreateDirectory(mData + "/Resources/Properties");
		// Listed out of date order; none is forced, so only the rules unlock them.
		File.WriteAllText(mData + "/Resources/Properties/Brisk-Saber-Unlock-Properties.tsv",
			"Unlock rules test table\n" +
			"s_Name\ts_DisplayName\ti_CrowdCount\ti_LocalCount\tf_LocalTime\ts_UnlockDate\ti_ForceUnlock\ts_ItemType\ts_Allegiance\ts_Color\ti_AchievementID\ts_AchievementName\ts_AchievementActiveDate\ts_AchievementDescription\ts_UnlockText\n" +
			"Past_Item\tPast Item\t0\t0\t1\t2025-01-01\t0\tcharacter\t\t\t0\t\t2019-01-01\t\t\n" +
			"Later_Item\tLater Item\t0\t0\t1\t2045-01-01\t0\tcharacter\t\t\t0\t\t2020-01-01\t\t\n" +
			"Old_Item\tOld Item\t0\t0\t1\t2020-01-01\t0\tcharacter\t\t\t0\t\t2019-01-01\t\t\n" +
			"Next_Item\tNext Item\t0\t0\t2\t2040-01-01\t0\tcharacter\t\t\t0\t\t2020-01-01\t\t");
		EngineHost.Reset();
		TestSetup.ResetGame();
	}

	public void Dispose()
	{
		Directory.Delete(mTemp, true);
	}

	// A new run of the app whose status reply gave this server time, through INIT's unlock reload.
	TargetUnlockManager.TargetUnlockData[] Launch(string date, long seconds)
	{
		EngineHost.Reset();
		TestSetup.ResetGame();
		EngineHost.SetPaths(mData, mPersistent);
		MTime.SetCurrentTime((ulong)(MTime.ParseForServerTime(date) + seconds));
		TargetUnlockManager.Instance.ReloadUnlockProperties();
		return TargetUnlockManager.Instance.GetTargetUnlockArray();
	}

	[Fact]
	public void FirstItemPastDatesAndTheNextDateInProgress()
	{
		TargetUnlockManager.TargetUnlockData[] items = Launch("2030-01-01", 0);

		Assert.Equal(new string[] { "Old_Item", "Past_Item", "Next_Item", "Later_Item" },
			new string[] { items[0].prefabName, items[1].prefabName, items[2].prefabName, items[3].prefabName });
		// the first in date order reads full
		Assert.Equal(1.0f, items[0].unlockProgress);
		Assert.True(items[1].IsPermanentUnlock());
		// the next date fills from its active date: 2020 to 2040, at 2030
		float expected = (float)(MTime.ParseForServerTime("2030-01-01") - MTime.ParseForServerTime("2020-01-01"))
			/ (MTime.ParseForServerTime("2040-01-01") - MTime.ParseForServerTime("2020-01-01"));
		Assert.Equal(expected, items[2].unlockProgress, 3);
		Assert.False(items[2].IsUnlocked());
		Assert.Equal(2, TargetUnlockManager.Instance.CurrentUnlockedIndex);
		Assert.Equal(0.0f, items[3].unlockProgress);
		Assert.False(items[3].IsUnlocked());
	}
}
