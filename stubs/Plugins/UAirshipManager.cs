// Stand-in for the Urban Airship push wrapper: logs the set-up; no device registers, no push arrives.
using UnityEngine;

public class UAirshipManager
{
	public void SetupUAirship(bool production)
	{
		Debug.Log("UAirshipManager: SetupUAirship production=" + production + ", no device registered");
	}
}
