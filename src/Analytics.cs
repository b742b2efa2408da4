/*
 * Records gameplay analytics through a FlurryManager, turning an event ID into a fixed event name
 * and sending it with up to seven key/value pairs. StartAnalyticSystems must run first, because
 * every logging call uses both the manager and the ID-to-name table that it sets up.
 * StartAnalyticSystems creates the manager, sets up Flurry and fills that table. All logging
 * overloads share two static eight-slot arrays. They fill slots from zero upward and pass the
 * filled count as size, so the delegate reads exactly that many leading entries. The player
 * overloads always put the user ID from StateMachine in slot zero.
 */
using UnityEngine;

public class Analytics
{
    /// <summary>
    /// Length of both shared buffers; the longest overload here fills seven slots, leaving one
    /// spare.
    /// </summary>
    private const int MAX_KEY_VAL_SIZE = 8;
	
	/// <summary>
	/// Wraps only the event name string that is sent to the manager for a given event ID.
	/// </summary>
	private class AnalyticsEvent
	{
		public string eventName;
		public AnalyticsEvent( string str )
		{
			eventName = str;
		}
	}

	private static FlurryManager manager;
	/// <summary>
	/// Indexed by casting an AnalyticKeys.EventID to int. Sixteen entries are filled at start-up
	/// and slot zero stays null, so reading the name of an ID whose slot is null throws.
	/// </summary>
	private static AnalyticsEvent[] eventArray = new AnalyticsEvent[17];
	
	/// <summary>
	/// Shared key and value buffers reused by every call; each call overwrites them, so their
	/// content only holds until the next log call.
	/// </summary>
	private static string[] eventKeys = new string[MAX_KEY_VAL_SIZE];
	private static string[] eventValues = new string[MAX_KEY_VAL_SIZE];
	
	public static void StartAnalyticSystems()
	{
		// The manager is created once and reused on later calls, but SetupFlurry and the table
		// fill run again on each call.
		if (manager == null)
		{
			manager = new FlurryManager();
		}
		manager.SetupFlurry();
		
		eventArray[0] = null;
		eventArray[(int)AnalyticKeys.EventID.LEVEL] = new AnalyticsEvent("player_lvl");
		eventArray[(int)AnalyticKeys.EventID.ENTERED_CODE] = new AnalyticsEvent("entered_code");
		eventArray[(int)AnalyticKeys.EventID.ENTERED_CODE_CANCELLED] = new AnalyticsEvent("entered_code_canceled");
		// This ID shares its event name with ENTERED_CODE_CANCELLED, so both are reported under
		// one name.
		eventArray[(int)AnalyticKeys.EventID.ENTERED_CODE_CANCELLED_NO_UNLOCK] = new AnalyticsEvent("entered_code_canceled");
		eventArray[(int)AnalyticKeys.EventID.ENTERED_CODE_SUCCESS] = new AnalyticsEvent("entered_code_success");
		eventArray[(int)AnalyticKeys.EventID.PLAY_GAME] = new AnalyticsEvent("play_game");
		eventArray[(int)AnalyticKeys.EventID.REPLAY_GAME] = new AnalyticsEvent("replay_game");
		eventArray[(int)AnalyticKeys.EventID.FACEBOOK_SHARE] = new AnalyticsEvent("facebook_share");
		eventArray[(int)AnalyticKeys.EventID.TWITTER_SHARE] = new AnalyticsEvent("twitter_share");
		eventArray[(int)AnalyticKeys.EventID.SWITCHED_SIDES] = new AnalyticsEvent("switched_sides");
		eventArray[(int)AnalyticKeys.EventID.LOCATION] = new AnalyticsEvent("location");
		eventArray[(int)AnalyticKeys.EventID.FORCE_GAUGE_USAGE] = new AnalyticsEvent("force_gauge_usage");
		eventArray[(int)AnalyticKeys.EventID.SESSION_PLAY] = new AnalyticsEvent("play_session");
		eventArray[(int)AnalyticKeys.EventID.SESSION_PLAY_FIRST_TIME] = new AnalyticsEvent("play_session_first");
		eventArray[(int)AnalyticKeys.EventID.LOCATION_DARKSIDE] = new AnalyticsEvent("location_darkside");
		eventArray[(int)AnalyticKeys.EventID.LOCATION_LIGHTSIDE] = new AnalyticsEvent("location_lightside");
	}	
	
	/// <summary>
	/// Clears the keys and values.
	/// </summary>
	private static void ClearKeysAndValues()
	{
		// Nulls every slot so entries from an earlier, longer call are not left behind in the
		// buffers.
		for(int i = 0; i < MAX_KEY_VAL_SIZE; i++)
		{
			eventKeys[i] = null;
			eventValues[i] = null;
		}
	}
	
	/// <summary>
	/// Logs the player event.
	/// </summary>
	/// <param name="e">E.</param>
	public static void LogPlayerEvent(AnalyticKeys.EventID e)
	{
		// No clearing here: size 1 tells the delegate to read only slot zero, so leftover slots
		// are never sent.
		eventKeys[0] = "player_id";
		eventValues[0] = StateMachine.UniqueUserID();
			
		// Throws if the ID's table slot is null or StartAnalyticSystems has not run.
		string eventName = eventArray[(int)e].eventName;
		manager.LogEvent(eventName, eventKeys, eventValues, 1);
	}
	
	public static void LogPlayerEvent( AnalyticKeys.EventID e, string key, string val)
	{
		ClearKeysAndValues();
			
		eventKeys[0] = "player_id";				
		eventValues[0] = StateMachine.UniqueUserID();

		// The caller's pair goes after player_id, so the count passed to the manager is always one
		// more than the number of caller pairs, here 2.
		eventKeys[1] = key;
		eventValues[1] = val;
				
		string eventName = eventArray[(int)e].eventName;
		manager.LogEvent(eventName, eventKeys, eventValues, 2);
	}
	
	public static void LogPlayerEvent( AnalyticKeys.EventID e, string key, string val, string key2, string val2 )
	{
		ClearKeysAndValues();
			
		eventKeys[0] = "player_id";				
		eventValues[0] = StateMachine.UniqueUserID();

		eventKeys[1] = key;
		eventValues[1] = val;
		
		eventKeys[2] = key2;
		eventValues[2] = val2;
				
		string eventName = eventArray[(int)e].eventName;
		manager.LogEvent(eventName, eventKeys, eventValues, 3);
	}
	
	public static void LogPlayerEvent( AnalyticKeys.EventID e, string key, string val,  string key2, string val2,  string key3, string val3 )
	{
		ClearKeysAndValues();

		eventKeys[0] = "player_id";				
		eventValues[0] = StateMachine.UniqueUserID();

		eventKeys[1] = key;
		eventValues[1] = val;
		
		eventKeys[2] = key2;
		eventValues[2] = val2;
		
 		eventKeys[3] = key3;
		eventValues[3] = val3;
		
		string eventName = eventArray[(int)e].eventName;
		manager.LogEvent(eventName, eventKeys, eventValues, 4);
 	}
		
	public static void LogPlayerEvent( AnalyticKeys.EventID e, string key, string val,  string key2, string val2,  string key3, string val3, string key4, string val4)
	{
		ClearKeysAndValues();

		eventKeys[0] = "player_id";				
		eventValues[0] = StateMachine.UniqueUserID();

		eventKeys[1] = key;
		eventValues[1] = val;
		
		eventKeys[2] = key2;
		eventValues[2] = val2;
		
 		eventKeys[3] = key3;
		eventValues[3] = val3;
		
		eventKeys[4] = key4;
		eventValues[4] = val4;
		
		string eventName = eventArray[(int)e].eventName;
		manager.LogEvent(eventName, eventKeys, eventValues, 5);
 	}
	
	public static void LogPlayerEvent( AnalyticKeys.EventID e, string key, string val,  string key2, string val2,  string key3, string val3, string key4, string val4, string key5, string val5)
	{
		ClearKeysAndValues();

		eventKeys[0] = "player_id";				
		eventValues[0] = StateMachine.UniqueUserID();

		eventKeys[1] = key;
		eventValues[1] = val;
		
		eventKeys[2] = key2;
		eventValues[2] = val2;
		
 		eventKeys[3] = key3;
		eventValues[3] = val3;
		
		eventKeys[4] = key4;
		eventValues[4] = val4;
		
		eventKeys[5] = key5;
		eventValues[5] = val5;
		
		string eventName = eventArray[(int)e].eventName;
		manager.LogEvent(eventName, eventKeys, eventValues, 6);
 	}
	
	public static void LogPlayerEvent( AnalyticKeys.EventID e, string key, string val,  string key2, string val2,  string key3, string val3, string key4, string val4, string key5, string val5, string key6, string val6)
	{
		ClearKeysAndValues();

		eventKeys[0] = "player_id";				
		eventValues[0] = StateMachine.UniqueUserID();

		eventKeys[1] = key;
		eventValues[1] = val;
		
		eventKeys[2] = key2;
		eventValues[2] = val2;
		
 		eventKeys[3] = key3;
		eventValues[3] = val3;
		
		eventKeys[4] = key4;
		eventValues[4] = val4;
		
		eventKeys[5] = key5;
		eventValues[5] = val5;

		eventKeys[6] = key6;
		eventValues[6] = val6;
		
		string eventName = eventArray[(int)e].eventName;
		manager.LogEvent(eventName, eventKeys, eventValues, 7);
 	}

	/// <summary>
	/// Unlike LogPlayerEvent, the event name is the caller's string and the keys are the table
	/// names of the given IDs. For example, e1 = LEVEL gives the key "player_lvl" paired with v1.
	/// No player_id is added.
	/// </summary>
	public static void LogEvent( string eventName, AnalyticKeys.EventID e1, string v1, AnalyticKeys.EventID e2, string v2)
	{
		ClearKeysAndValues();
	
		eventKeys[0] = eventArray[(int)e1].eventName;
		eventKeys[1] = eventArray[(int)e2].eventName;

		eventValues[0] = v1;
		eventValues[1] = v2;
		
		manager.LogEvent( eventName, eventKeys, eventValues, 2 );
 	}

	public static void LogEvent( string eventName, AnalyticKeys.EventID e1, string v1, AnalyticKeys.EventID e2, string v2, AnalyticKeys.EventID e3, string v3)
	{
		ClearKeysAndValues();
	
		eventKeys[0] = eventArray[(int)e1].eventName;
		eventKeys[1] = eventArray[(int)e2].eventName;
		eventKeys[2] = eventArray[(int)e3].eventName;

		eventValues[0] = v1;
		eventValues[1] = v2;
		eventValues[2] = v3;
		
		manager.LogEvent( eventName, eventKeys, eventValues, 3 );
 	}


	/// <summary>
	/// Same shape as the ID overload above, but the keys are passed directly as strings.
	/// </summary>
	public static void LogEvent( string eventName, string e1, string v1, string e2, string v2, string e3, string v3)
	{
		ClearKeysAndValues();
	
		eventKeys[0] = e1;
		eventKeys[1] = e2;
		eventKeys[2] = e3;

		eventValues[0] = v1;
		eventValues[1] = v2;
		eventValues[2] = v3;
		
		manager.LogEvent( eventName, eventKeys, eventValues, 3 );
 	}
	
	public static void StopAnalyticSystems()
    {
    }
	
	/// <summary>
	/// Needs StartAnalyticSystems to have run, since manager is dereferenced; the manager itself
	/// skips the call when its delegate was never created.
	/// </summary>
	public static void RestartAnalyticsSession()
	{
		manager.RestartSession();
	}

	public static void EndAnalyticsSession()
	{
		manager.EndSession();
	}
}
