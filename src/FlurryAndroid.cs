/*
 * Sends Flurry session and event calls to the Android Java class com.unity.flurry.FlurryAndroid
 * through JNI static calls. InitializeFlurry passes the current Unity activity and the API key to
 * StartFlurry. Each event overload picks a Java method by argument count.
 */
using UnityEngine;

public class FlurryAndroid : FlurryDelegate
{
	AndroidJavaClass cls_Flurry = new AndroidJavaClass("com.unity.flurry.FlurryAndroid");
	 
	public override void InitializeFlurry( string key )
	{
		Debug.Log("========InitializeFlurry");
		
		if (cls_Flurry == null)
		{
			Debug.Log("========InitializeFlurry is null");			
		}
		else
		{
			Debug.Log("========InitializeFlurry NOT null");
		}
		
		// The activity is read from UnityPlayer.currentActivity; both JNI wrappers are disposed
		// when the using blocks end, after the call returns.
		using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
		{	
			using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity")) 
			{
				cls_Flurry.CallStatic( "StartFlurry", obj_Activity, key);	
			}
		}
		
		Debug.Log("========InitializeFlurry end");
	}
	
	public override void LogEvent( string eventName )
	{
		cls_Flurry.CallStatic("LogEvent",eventName );
 	}
	
	/// <summary>
	/// size picks the Java method, LogEvent1 to LogEvent8, and how many leading slots are read.
	/// When Analytics passes size 3, keys[0..2] and val[0..2] go through LogEvent3. Arrays shorter
	/// than size throw IndexOutOfRangeException.
	/// </summary>
	public override void LogEvent(string eventName, string[] keys, string[] val, int size)
	{
		switch(size)
		{
			case 1:
				cls_Flurry.CallStatic("LogEvent1",eventName,keys[0],val[0]);
				break;
			case 2:
				cls_Flurry.CallStatic("LogEvent2",eventName, keys[0],val[0],keys[1],val[1] );
				break;
			case 3:
				cls_Flurry.CallStatic("LogEvent3",eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2] );
				break;
			case 4:
				cls_Flurry.CallStatic("LogEvent4",eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2],keys[3],val[3] );
				break;
			case 5:
				cls_Flurry.CallStatic("LogEvent5",eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2],keys[3],val[3],keys[4],val[4] );
				break;
			case 6:
				cls_Flurry.CallStatic("LogEvent6",eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2],keys[3],val[3],keys[4],val[4], keys[5],val[5] );
				break;
			case 7:
				cls_Flurry.CallStatic("LogEvent7",eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2],keys[3],val[3],keys[4],val[4], keys[5],val[5],  keys[6],val[6]);
				break;
			case 8:
				cls_Flurry.CallStatic("LogEvent8",eventName, keys[0],val[0],keys[1],val[1],keys[2],val[2],keys[3],val[3],keys[4],val[4], keys[5],val[5],  keys[6],val[6], keys[7],val[7] );
				break;
			// Sizes outside 1..8, including zero, send nothing and only write a debug log line.
			default:
				Debug.Log("LogEvent failed: size parameter undefined.  size value is: " + size );
				break;
		}  
	}

	public override void EndSession()
	{
		if( cls_Flurry != null )
		{
			cls_Flurry.CallStatic("EndFlurry");	
		}
	}
	
	public override void RestartSession()
	{
		if( cls_Flurry != null )
		{
 			cls_Flurry.CallStatic("StartSession");	
		}
	}
}
