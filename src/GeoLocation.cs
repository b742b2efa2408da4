/*
 * Wraps the Android Java class com.ralvovia.geolocation.GeoLocation in static calls for starting a
 * location lookup and reading its results. _Init loads the class and passes the current activity
 * to InitServices. Until that succeeds, the stored class stays null and most methods return false,
 * 0 or an empty string without calling Java. The getters catch any exception from the Java call
 * and return the same default, so a failed call looks the same as having no data.
 */
using UnityEngine;
using System;

public static class GeoLocation
{	
	/// <summary>
	/// Set only by _Init; null means the library was not loaded.
	/// </summary>
	private static AndroidJavaClass cls_Geolocation = null;

	public static void _Init()
	{
		try 
		{
			Debug.Log("GeoLocation: Loading Library");
			// If this throws, the catch below logs the message and the field keeps its earlier
			// value.
			cls_Geolocation = new AndroidJavaClass("com.ralvovia.geolocation.GeoLocation");
			
			if( cls_Geolocation != null )
			{
				Debug.Log("GeoLocation: Library Loaded");
				using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
				{	
					using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) 
					{
						Debug.Log("GeoLocation: Initing to call classes");
						cls_Geolocation.CallStatic("InitServices", obj_Activity);
					}
				}
			}			
		}
		catch( Exception e) {
			Debug.Log("GeoLocation: " + e.Message);
		}
	}
	
	public static void _StartGeoLocation()
	{
		if( cls_Geolocation == null ) { return; }
		
		try
		{
			cls_Geolocation.CallStatic("StartGeoLocation");		
		}
		catch( Exception e )
		{
			Debug.Log("GeoLocation: " + e.Message );
		}
	}
	
	/// <summary>
	/// Unlike the others, this method makes no null check. Before _Init succeeds the call throws a
	/// NullReferenceException, which the catch logs.
	/// </summary>
	public static void _CheckPlayerWillEnable()
	{
		try
		{
			cls_Geolocation.CallStatic("CheckCanInitLocationServices");		
		}
		catch( Exception e )
		{
			Debug.Log("GeoLocation: " + e.Message );
		}
	}
	
	public static bool _WaitOnPlayerInput()
	{
		if( cls_Geolocation == null ) { return false; }
		
		// Stays false if the Java call throws, since the empty catch discards the exception.
		bool returnVal = false;
		
		try
		{
			returnVal = cls_Geolocation.CallStatic<bool>("GetWaitingInput");		
		}
		catch
		{
		}
		
		return returnVal;
	}
	
	public static bool _IsGeoLocationEnabled()
	{
		if( cls_Geolocation == null ) { return false; }
		
		bool returnVal = false;
		
		try
		{
			returnVal = cls_Geolocation.CallStatic<bool>("GetCanGetLocation");		
		}
		catch
		{
		}
		
		return returnVal;
	}
	
	public static bool _IsConnected()
	{
		if( cls_Geolocation == null ) { return false; }
		
		bool returnVal = false;
		
		try
		{
			returnVal = cls_Geolocation.CallStatic<bool>("CheckGeolocationComplete");		
		}
		catch
		{
		}
		
		return returnVal;
	}
	
	public static bool _IsConnecting()
	{
		if( cls_Geolocation == null ) { return false; }
		
		bool returnVal = false;
		
		try
		{
			returnVal = cls_Geolocation.CallStatic<bool>("GetConnecting");		
		}
		catch
		{
		}
		
		return returnVal;
	}
	
	public static float _GetLatitude()
	{
		// 0.0 is returned both when the library is absent and when the call fails.
		if( cls_Geolocation == null ) { return 0.0f; }
		
		float returnVal = 0.0f;
		
		try
		{
			returnVal = cls_Geolocation.CallStatic<float>("GetLatitude");		
		}
		catch
		{
		}
		
		return returnVal;
	}
	
	public static float _GetLongitude()
	{
		if( cls_Geolocation == null ) { return 0.0f; }
		
		float returnVal = 0.0f;
		
		try
		{
			returnVal = cls_Geolocation.CallStatic<float>("GetLongitude");		
		}
		catch
		{
		}
		
		return returnVal;
	}
	
	public static string _GetCountry()
	{
		if( cls_Geolocation == null ) { return string.Empty; }
		
		string returnVal = string.Empty;
		
		try
		{
			returnVal = cls_Geolocation.CallStatic<string>("GetCountry");		
		}
		catch
		{
		}
		
		return returnVal;	
	}
	
	public static string _GetAdminArea()
	{
		if( cls_Geolocation == null ) { return string.Empty; }
		
		string returnVal = string.Empty;
		
		try
		{
			returnVal = cls_Geolocation.CallStatic<string>("GetAdminArea");		
		}
		catch
		{
		}
		
		return returnVal;
	}
	
	public static string _GetCity()
	{
		if( cls_Geolocation == null ) { return string.Empty; }
		
		string returnVal = string.Empty;
		
		try
		{
			// The city comes from the Java method named GetLocality.
			returnVal = cls_Geolocation.CallStatic<string>("GetLocality");		
		}
		catch
		{
		}
		
		return returnVal;
	}
}
