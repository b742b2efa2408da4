// Stand-in for the EZ GUI panel manager: one of its panels is up at a time, found by its object name.
using System.Collections.Generic;
using UnityEngine;

public class UIPanelManager : MonoBehaviour
{
	List<UIPanelBase> panels = new List<UIPanelBase>();
	UIPanelBase current;

	public UIPanelBase CurrentPanel
	{
		get { return current; }
	}

	// The object's UIPanelBase joins the panels; an object without one is not a panel and is left alone.
	public void AddChild(GameObject go)
	{
		UIPanelBase panel = go.GetComponent<UIPanelBase>();
		if (panel != null)
		{
			panels.Add(panel);
		}
	}

	public void BringIn(string panelName)
	{
		for (int i = 0; i < panels.Count; i++)
		{
			UIPanelBase panel = panels[i];
			if (panel && panel.name == panelName)
			{
				if (current != null && current != panel)
				{
					current.Dismiss();
				}
				panel.BringIn();
				current = panel;
				return;
			}
		}
	}

	public void DismissImmediate()
	{
		if (current != null)
		{
			current.Dismiss();
			current = null;
		}
	}

	// Panels start down: one not brought in by the end of the frame it was added in goes down then,
	// once its own Start has run.
	void LateUpdate()
	{
		for (int i = 0; i < panels.Count; i++)
		{
			UIPanelBase panel = panels[i];
			if (panel && panel != current && !panel.IsDismissed)
			{
				panel.Dismiss();
			}
		}
	}
}
