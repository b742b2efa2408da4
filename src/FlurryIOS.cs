using UnityEngine;
using System.Runtime.InteropServices;

/// <summary>
/// Flurry IOS.
/// Managed C# interface for Flurry IOS.
/// Usage:
///	InitializeFlurry() - Initializes flurry.  This will create a new user session.
/// LogEvent() - Logs an event in the current session.  This can be done any number of times.
///
/// </summary>
public class FlurryIOS : FlurryDelegate
{
#region IOS API External Calls
	
	/// <summary>
	/// "__Internal" binds to functions linked statically into the iOS app binary. These calls
	/// resolve only in an iOS player build.
	/// </summary>
	[DllImport("__Internal")]
	private static extern void InitFlurry(string apiKey);
	
	[DllImport("__Internal")]
	private static extern void Flurry_LogEvent(string eName);
	
	[DllImport("__Internal")]
	private static extern void Flurry_LogEvents1(string eName, string key, string val);
	
	[DllImport("__Internal")]
	private static extern void Flurry_LogEvents2(string eName, string key1, string val1, string key2, string val2);
	
	[DllImport("__Internal")]
	private static extern void Flurry_LogEvents3(string eName, string key1, string val1, string key2, string val2, string key3, string val3);
	
	[DllImport("__Internal")]
	private static extern void Flurry_LogEvents4(string eName, string key1, string val1, string key2, string val2, string key3, string val3, string key4, string val4);
	
	[DllImport("__Internal")]
	private static extern void Flurry_LogEvents5(string eName, string key1, string val1, string key2, string val2, string key3, string val3, string key4, string val4, string key5, string val5);
	
	[DllImport("__Internal")]
	private static extern void Flurry_LogEvents6(string eName, string key1, string val1, string key2, string val2, string key3, string val3, string key4, string val4, string key5, string val5, string key6, string val6);
	
	[DllImport("__Internal")]
	private static extern void Flurry_LogEvents7(string eName, string key1, string val1, string key2, string val2, string key3, string val3, string key4, string val4, string key5, string val5, string key6, string val6, string key7, string val7);
	
	[DllImport("__Internal")]
	private static extern void Flurry_LogEvents8(string eName, string key1, string val1, string key2, string val2, string key3, string val3, string key4, string val4, string key5, string val5, string key6, string val6, string key7, string val7, string key8, string val8);
#endregion
	
	/// <summary>
	/// Initializes the flurry.
	/// </summary>
	public override void InitializeFlurry( string key )
	{
		InitFlurry( key );
	}
  
	// Flurry_LogEvent( eventname)
	// Description - This logs one event to Flurry (with no key/value pairs).  Events with no key/value pairs/data are simple, and most limited
    //				 events.  Recall that additional key/value pairs can be attached to a given event.  The count for these events are shown
	//				 on the Event Logging metrics tab in the Flurry dashboard.  One parameters to this function.
	public override void LogEvent( string eventName )
	{
		Flurry_LogEvent(eventName);
	}
	
	/// <summary>
	/// Dispatches to the native function that takes exactly size pairs. keys and val must each hold
	/// at least size entries, otherwise indexing throws.
	/// </summary>
	public override void LogEvent(string eventName, string[] keys, string[] val, int size)
	{
		switch(size)
		{
			case 1:
				Flurry_LogEvents1(eventName, keys[0],val[0] );
				break;
			case 2:
				Flurry_LogEvents2(eventName, keys[0],val[0],keys[1],val[1] );
				break;
			case 3:
				Flurry_LogEvents3(eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2] );
				break;
			case 4:
				Flurry_LogEvents4(eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2],keys[3],val[3] );
				break;
			case 5:
				Flurry_LogEvents5(eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2],keys[3],val[3],keys[4],val[4] );
				break;
			case 6:
				Flurry_LogEvents6(eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2],keys[3],val[3],keys[4],val[4], keys[5],val[5] );
				break;
			case 7:
				Flurry_LogEvents7(eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2],keys[3],val[3],keys[4],val[4], keys[5],val[5],  keys[6],val[6]);
				break;
			case 8:
				Flurry_LogEvents8(eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2],keys[3],val[3],keys[4],val[4], keys[5],val[5],  keys[6],val[6], keys[7],val[7] );
				break;
			default:
				Debug.Log("LogEvent failed: size parameter undefined.  size value is: " + size );
				break;
		}
	}
}
