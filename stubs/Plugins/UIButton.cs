// Stand-in for the EZ GUI button: a control that calls its script's method when touched.
public class UIButton : AutoSpriteControlBase
{
	public enum CONTROL_STATE
	{
		NORMAL
	}

	public POINTER_INFO.INPUT_EVENT whenToInvokeSecondary;

	CONTROL_STATE controlState;

	public void SetControlState(CONTROL_STATE s)
	{
		controlState = s;
	}
}
