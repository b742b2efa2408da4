using System;
using System.Globalization;
using UnityEngine;

namespace MTools
{
	/// <summary>
	/// Time stamps in seconds since 1970-01-01 UTC. ConstantTimeStamp is the game's clock: it is set
	/// from the device clock (LoadCurrentTime) or from the server (SetCurrentTime) and then runs with
	/// Time.realtimeSinceStartup, so changing the device clock during a run does not move it.
	/// Dates in the data (the props table's UnlockDate and AchievementActiveDate, notification
	/// dates) are written "yyyy-MM-dd" and mean midnight UTC; anything else reads as 0.
	/// </summary>
	public static class MTime
	{
		const string kDateFormat = "yyyy-MM-dd";
		static readonly DateTime kEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		static long sBaseTime = -1;
		static float sBaseRealtime = 0.0f;

		public static void LoadCurrentTime()
		{
			SetBase(CurrentTimeSinceEpoch());
		}

		public static void SetCurrentTime(ulong time)
		{
			SetBase((long)time);
		}

		public static long ConstantTimeStamp()
		{
			if (sBaseTime < 0)
			{
				LoadCurrentTime();
			}
			return sBaseTime + (long)(Time.realtimeSinceStartup - sBaseRealtime);
		}

		/// <summary>
		/// The device clock.
		/// </summary>
		public static long CurrentTimeSinceEpoch()
		{
			return (long)(DateTime.UtcNow - kEpoch).TotalSeconds;
		}

		public static long TimeSinceEpoch(string date)
		{
			return ParseDate(date);
		}

		public static long ParseForServerTime(string time)
		{
			return ParseDate(time);
		}

		static void SetBase(long time)
		{
			sBaseTime = time;
			sBaseRealtime = Time.realtimeSinceStartup;
		}

		static long ParseDate(string date)
		{
			DateTime value;
			if (!DateTime.TryParseExact(date, kDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out value))
			{
				return 0;
			}
			return (long)(value - kEpoch).TotalSeconds;
		}
	}
}
