// Host side of the UI kit stand-in: a touch on a control found by its object name, delivered as the kit's input pass would.
using System.Collections.Generic;
using UnityEngine;

public static class UIHostInput
{
	// The touch lands on the control and lifts off it: a release, then a tap. False when no active,
	// shown control has that name.
	public static bool Press(string objectName)
	{
		return Press(objectName, 0);
	}

	// The index-th (from 0, in scene order) of the shown controls of that name, as the store's items side by side.
	public static bool Press(string objectName, int index)
	{
		AutoSpriteControlBase control = Find(objectName, typeof(AutoSpriteControlBase), index);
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
		UITextField field = (UITextField)Find(objectName, typeof(UITextField), 0);
		if (field == null)
		{
			return false;
		}
		Touch(field);
		field.Text = text;
		return true;
	}

	// A drag that stops with item index at the list's scroll point. False when no active list has that name.
	public static bool Scroll(string listName, int index)
	{
		foreach (UIScrollList list in Object.FindObjectsOfType(typeof(UIScrollList)))
		{
			if (list.name == listName)
			{
				list.ScrollToItem(index, 0.0f);
				return true;
			}
		}
		return false;
	}

	static void Touch(AutoSpriteControlBase control)
	{
		control.OnInput(POINTER_INFO.INPUT_EVENT.RELEASE);
		control.OnInput(POINTER_INFO.INPUT_EVENT.TAP);
	}

	// FindObjectsOfType leaves out inactive objects, which a touch can't reach either. A control on a
	// panel that is up wins over one of the same name outside the panels (the About panel is shown by
	// moving it into view, not through a UIPanelManager).
	static AutoSpriteControlBase Find(string objectName, System.Type type, int index)
	{
		List<AutoSpriteControlBase> onPanels = new List<AutoSpriteControlBase>();
		List<AutoSpriteControlBase> outside = new List<AutoSpriteControlBase>();
		Object[] found = Object.FindObjectsOfType(type);
		for (int i = 0; i < found.Length; i++)
		{
			AutoSpriteControlBase control = (AutoSpriteControlBase)found[i];
			if (control.name != objectName || control.IsHidden())
			{
				continue;
			}
			Transform t = control.transform;
			while (t != null && t.GetComponent<UIPanelBase>() == null)
			{
				t = t.parent;
			}
			if (t != null)
			{
				onPanels.Add(control);
			}
			else
			{
				outside.Add(control);
			}
		}
		List<AutoSpriteControlBase> shown = onPanels.Count > 0 ? onPanels : outside;
		return index < shown.Count ? shown[index] : null;
	}
}
