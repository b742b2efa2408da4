/*
 * Shows a native Android dialog by passing the current Unity activity and the dialog text to a
 * static Java method; checking and closing the dialog are inherited from the base delegate.
 */
using UnityEngine;

public class DialogAndroid : DialogDelegate
{
	AndroidJavaClass cls_Dialog = new AndroidJavaClass("com.unity.dialog.AndroidDialog");
	
	public DialogAndroid()
	{
	}
	
	public override void BringUpDeviceDialog(string title, string message, string buttonTxt)
	{
		Debug.Log ("=== Bringing up Android Dialog");
		
 		// Both using blocks release their Java references once the static call returns.
 		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity")) 
            {   
            cls_Dialog.CallStatic("Dialog", jo, title, message, buttonTxt);
            }
        }
	}
}
