// Stand-in for the ODT_Tools diagnostics / crash-reporter SDK: logs what it is given; nothing is sent.
using UnityEngine;

public static class ODT_Tools
{
	public static void InitWithToken(string token)
	{
		Debug.Log("ODT_Tools: InitWithToken " + token);
	}

	public static void AddCustomEnvironmentInformation(string key, string value)
	{
		Debug.Log("ODT_Tools: AddCustomEnvironmentInformation " + key + " = " + value);
	}
}
