/*
 * Keeps one shared DialogManager whose delegate is chosen once from the running platform: iOS and
 * Android get native dialogs, while any other platform gets the base delegate, which only logs.
 * MainInstance creates the delegate before returning, and every dialog call is forwarded to it.
 */
using UnityEngine;

public class DialogManager
{
	DialogDelegate deviceDialogDelegate;


	static private DialogManager g_MainInstance = null;
	
	private void InitDelegate()
	{
		// Returns early so the platform check runs only once per manager.
		if(deviceDialogDelegate != null)
			return;
			
		// Off the devices the base delegate only logs the dialog.
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			deviceDialogDelegate = new DialogIOS();
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			deviceDialogDelegate = new DialogAndroid();
		}
		else
		{
			deviceDialogDelegate = new DialogDelegate();
		}
	}
	
	public void BringUpDeviceDialog(string title, string message, string buttonTxt)
	{
		InitDelegate();
		deviceDialogDelegate.BringUpDeviceDialog(title, message, buttonTxt);
	}
	
	public bool IsDeviceDialogOpen()
	{
		return deviceDialogDelegate.IsDeviceDialogOpen();
	}
	
	public void CloseDeviceDialog()
	{
			deviceDialogDelegate.CloseDeviceDialog();
	}

	public static DialogManager MainInstance() 
	{
		if (g_MainInstance == null) {
			g_MainInstance = new DialogManager();
			
			g_MainInstance.InitDelegate();
		}

		return g_MainInstance;
	}
}
