/*
 * Runs the location flow in a coroutine on a temporary GameObject and keeps the city, admin area
 * and country in statics for later analytics events. The coroutine waits for the player's answer,
 * polls for a result and then destroys its host. SendFlurryGeoEvent logs only once a location has
 * been stored.
 */
using UnityEngine;
using System.Collections;

public class GeoLocationRun : MonoBehaviour 
{	
	private static bool didUpdateLocation = false;
	private static string userAdminArea = string.Empty;
	private static string userCity = string.Empty;
	private static string userCountry = string.Empty;
	
	public static GeoLocationRun StartGeoLocation()
	{
		GameObject geolocation_go = new GameObject("GameLocationRun");
		GeoLocationRun geolocation = geolocation_go.AddComponent<GeoLocationRun>();
		geolocation.RunGeoLocation();
		return geolocation;
		
	}
	
	public void RunGeoLocation()
	{
		GeoLocation._CheckPlayerWillEnable();
		StartCoroutine(StartGeoLocationConnect());
	}
	
	IEnumerator StartGeoLocationConnect()
	{
		if( !GeoLocation._IsConnecting() )
		{
			// Each check waits 2 s while the elapsed count is below 45, so there are at most 23
			// checks, ending about 46 s after the start.
			float fTimePass = 2.0f;
			float fTotalTime = 0.0f;
			float fMaxTime = 45.0f;
			
			GeoLocation._Init();
			GeoLocation._CheckPlayerWillEnable();
			
			WaitForSeconds waitHalfSecond = new WaitForSeconds(0.5f);
			
			// Polls every half second while the Java side reports that it is waiting on the
			// player.
			while(GeoLocation._WaitOnPlayerInput())	
			{
				yield return waitHalfSecond;
			}
			
			GeoLocation._StartGeoLocation();
			
			if( GeoLocation._IsGeoLocationEnabled() )
			{
				while( fTotalTime < fMaxTime )
				{
					yield return new WaitForSeconds(fTimePass);
					
					if( GeoLocation._IsConnected() )
					{
						didUpdateLocation = true;
						userCity = GeoLocation._GetCity();
						userAdminArea = GeoLocation._GetAdminArea();
						userCountry = GeoLocation._GetCountry();
						break;
					}
					
					fTotalTime += fTimePass;
				}
			}			
		}
		// Reached on every path, including when a connection was already in progress.
		Destroy(gameObject);
	}
	
	public static void SendFlurryGeoEvent( AnalyticKeys.EventID id, string eventDataName, string eventData )
	{
		
		if( !didUpdateLocation ) { return; }
		if( userCountry == null || userAdminArea == null || userCity == null ) { return; }
		
		// Without extra data, three location pairs plus player_id are sent; otherwise a fourth
		// caller pair follows.
		if( string.IsNullOrEmpty(eventDataName) || string.IsNullOrEmpty(eventData) ) 
		{
			Analytics.LogPlayerEvent(id, 
									 "country", userCountry, 
									 "admin_area", userAdminArea, 
									 "city", userCity); 
		}
		else 
		{
			Analytics.LogPlayerEvent(id, 
									 "country", userCountry, 
									 "admin_area", userAdminArea, 
									 "city", userCity, 
									 eventDataName, eventData); 
		}
	}
}
