/// <summary>
/// Ids of the analytics events. Analytics.cs maps each value to its event name in a table whose
/// slot 0 is unused, so the values run from 1.
/// </summary>
public class AnalyticKeys
{
	public enum EventID
	{
		LEVEL = 1,
		ENTERED_CODE,
		ENTERED_CODE_CANCELLED,
		ENTERED_CODE_CANCELLED_NO_UNLOCK,
		ENTERED_CODE_SUCCESS,
		PLAY_GAME,
		REPLAY_GAME,
		FACEBOOK_SHARE,
		TWITTER_SHARE,
		SWITCHED_SIDES,
		LOCATION,
		FORCE_GAUGE_USAGE,
		SESSION_PLAY,
		SESSION_PLAY_FIRST_TIME,
		LOCATION_DARKSIDE,
		LOCATION_LIGHTSIDE,
	}
}
