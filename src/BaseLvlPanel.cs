using UnityEngine;

public class BaseLvlPanel : MonoBehaviour
{
	protected InterfaceManager 	interfaceManager;

	public void Start()
	{
		CheckInterfaceManager();
	}
	
	protected void CheckInterfaceManager()
	{
		if(interfaceManager == null)
		{
			// If the interface manager already exists, use the current version.
			interfaceManager = InterfaceManager.Instance;
		}
	}
	
	/// <summary>
	/// Binds a button to the method named inButtonName + "Pressed" on inScript, fired on release;
	/// renaming that method breaks the binding silently.
	/// </summary>
	protected void SetupButtonPressed(MonoBehaviour inScript, UIButton inUIButton, string inButtonName)
	{
		if(inUIButton == null)
		{
			return;
		}
		
		inUIButton.scriptWithMethodToInvoke = inScript;
		inUIButton.name = inButtonName;
		inUIButton.methodToInvoke = inButtonName + "Pressed";
		inUIButton.whenToInvoke = POINTER_INFO.INPUT_EVENT.RELEASE;
	}
	
	// Used specifically for UIStateToggleBtns, (logic for sprite switching has weird consequences if we use SetupButtonPressed)
	protected void SetupToggleBtnPressed(MonoBehaviour inScript, UIStateToggleBtn inToggleBtn, string inButtonName)
	{
		if(inToggleBtn == null)
		{
			return;
		}
		
		// Toggle buttons are reset to state 0 and activated, since a disabled toggle would never
		// receive the release.
		inToggleBtn.defaultState = 0;
		inToggleBtn.scriptWithMethodToInvoke = inScript;
		inToggleBtn.name = inButtonName;
		inToggleBtn.methodToInvoke = inButtonName + "Pressed";
		inToggleBtn.whenToInvoke = POINTER_INFO.INPUT_EVENT.RELEASE;
		inToggleBtn.gameObject.active = true;
	}
}
