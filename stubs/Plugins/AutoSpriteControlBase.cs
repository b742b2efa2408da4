// Stand-in for the EZ GUI control base: the caption and the invoke wiring that buttons, toggles, text fields and bars share.
using UnityEngine;

public class AutoSpriteControlBase : SpriteRoot
{
	public MonoBehaviour scriptWithMethodToInvoke;
	public string methodToInvoke = string.Empty;
	public POINTER_INFO.INPUT_EVENT whenToInvoke = POINTER_INFO.INPUT_EVENT.TAP;
	public string text = string.Empty;

	public virtual string Text
	{
		get { return text; }
		set { text = value; }
	}

	// A touch on the control arrives here one event at a time (see UIHostInput).
	internal virtual void OnInput(POINTER_INFO.INPUT_EVENT evt)
	{
		if (evt == whenToInvoke)
		{
			InvokeMethod();
		}
	}

	// The script's method is called by name, private ones too, the way the kit calls it.
	protected void InvokeMethod()
	{
		if (scriptWithMethodToInvoke != null && !string.IsNullOrEmpty(methodToInvoke))
		{
			scriptWithMethodToInvoke.Invoke(methodToInvoke, 0.0f);
		}
	}
}
