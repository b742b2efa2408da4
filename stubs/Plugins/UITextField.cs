// Stand-in for the EZ GUI text field: holds its text; the touch that focuses it (customFocusEvent) calls the script's method.
public class UITextField : AutoSpriteControlBase
{
	public POINTER_INFO.INPUT_EVENT customFocusEvent;

	internal override void OnInput(POINTER_INFO.INPUT_EVENT evt)
	{
		if (evt == customFocusEvent)
		{
			InvokeMethod();
		}
	}
}
