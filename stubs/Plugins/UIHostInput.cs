// Host side of the UI kit stand-in: a touch on a control found by its object name, delivered as the kit's input pass would.
using UnityEngine;

public static class UIHostInput
{
	// The touch lands on the control and lifts off it: a release, then a tap. False when no active,
	// shown control has that name.
	public static bool Press(string objectName)
	{
		AutoSpriteControlBase control = Find(objectName, typeof(AutoSpriteControlBase));
		if (control == null)
		{
			return false;
		}
		Touch(control);
		return true;
	}

	// The tap focuses the field, then the keyboard hands back the whole text. False when no active,
	// shown text field has that name.
	public static bool Type(string objectName, string text)
	{
		UITextField field = (UITextField)Find(objectName, typeof(UITextField));
		if (field == null)
		{
			return false;
		}
		Touch(field);
		field.Text = text;
		return true;
	}

	static void Touch(AutoSpriteControlBase control)
	{
		control.OnInput(POINTER_INFO.INPUT_EVENT.RELEASE);
		control.OnInput(POINTER_INFO.INPUT_EVENT.TAP);
	}

	// FindObjectsOfType leaves out inactive objects, which a touch can't reach either. A control on a
	// panel that is up wins over one of the same name outside the panels (the About panel is shown by
	// moving it into view, not through a UIPanelManager).
	static AutoSpriteControlBase Find(string objectName, System.Type type)
	{
		AutoSpriteControlBase outside = null;
		Object[] found = Object.FindObjectsOfType(type);
		for (int i = 0; i < found.Length; i++)
		{
			AutoSpriteControlBase control = (AutoSpriteControlBase)found[i];
			if (control.name != objectName || control.IsHidden())
			{
				continue;
			}
			for (Transform t = control.transform; t != null; t = t.parent)
			{
				if (t.GetComponent<UIPanelBase>() != null)
				{
					return control;
				}
			}
			if (outside == null)
			{
				outside = control;
			}
		}
		return outside;
	}
}
