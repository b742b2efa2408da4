/*
 * Base class for platform Flurry bridges; every member is an empty virtual that FlurryAndroid and
 * FlurryIOS override.
 */
using UnityEngine;

public class FlurryDelegate
{
	public virtual void InitializeFlurry( string key ){}
	public virtual void LogEvent( string eventName ){}
	public virtual void LogEvent(string eventName, string[] keys, string[] val, int size) {}
	public virtual void EndSession() {}
	public virtual void RestartSession() {}
	
}
