using UnityEngine;

/// <summary>
/// Flurry manager.
/// Cross platform vendor independent Flurry interface. Proper usage documentation of the API should be
/// viewed on the particular platforms' Flurry interface.
/// Usage:
/// 
/// 	SetupFlurry() - call this to authenticate your flurry account
/// 	LogEvent() - call this to log custom events
/// 
/// </summary>
public class FlurryManager
{
	/// <summary>
	/// The Flurry API key passed to InitializeFlurry at setup.
	/// </summary>
	public static  string FLURRY_KEY = "YOUR_FLURRY_API_KEY";
	
	private FlurryDelegate deviceFlurryDelegate;
	
	public void SetupFlurry()
	{
		// The Android backend is always picked here, even on iOS builds.
		deviceFlurryDelegate = new FlurryAndroid();
		deviceFlurryDelegate.InitializeFlurry(FLURRY_KEY);
	}

	/// <summary>
	/// Both LogEvent overloads throw if SetupFlurry has not run. Only the session calls check for
	/// null.
	/// </summary>
	public void LogEvent( string eventName)
	{
		deviceFlurryDelegate.LogEvent(eventName);
	}
	
	public void LogEvent(string eventName, string[] keys, string[] val, int size )
	{
		deviceFlurryDelegate.LogEvent( eventName, keys, val, size );
	}

	public void RestartSession()
	{
		if (deviceFlurryDelegate != null)
		{
			deviceFlurryDelegate.RestartSession();
		}
	}
	
	public void EndSession()
	{
		if (deviceFlurryDelegate != null)
		{
			deviceFlurryDelegate.EndSession();
		}
	}
}
