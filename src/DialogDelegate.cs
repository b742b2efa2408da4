using UnityEngine;

// Base dialog delegate; only logs the dialog text.
public class DialogDelegate
{
	public DialogDelegate() {}
	
	public virtual void BringUpDeviceDialog(string title, string message, string buttonTxt)
	{
		Debug.Log(title + " : " + message);
	}
	
	/// <summary>
	/// The base type always reports open, since it has no real dialog to track.
	/// </summary>
	public virtual bool IsDeviceDialogOpen()
	{
		return true;
	}
	
	public virtual void CloseDeviceDialog()
	{
	}
}
