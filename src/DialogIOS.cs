/*
 * Sends each dialog request to native functions linked into the iOS build, so showing the dialog,
 * asking whether it is open and closing it are all handled by native code.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class DialogIOS : DialogDelegate
{
	/// <summary>
	/// "__Internal" binds these externs to code linked statically into the app.
	/// </summary>
	[DllImport ("__Internal")]
	private static extern void IOS_Dialog(string title, string message, string buttonTxt);
	
	[DllImport ("__Internal")]
	private static extern bool IOS_DialogIsOpen();
	
	[DllImport ("__Internal")]
	private static extern void IOS_CloseDialog();
	
	public DialogIOS()
	{
	}
	
	public override void BringUpDeviceDialog(string title, string message, string buttonTxt)
	{
		IOS_Dialog(title, message, buttonTxt);
	}
	
	public override bool IsDeviceDialogOpen()
	{
		return IOS_DialogIsOpen();
	}
	
	public override void CloseDeviceDialog()
	{
		IOS_CloseDialog();	
	}
}
