// Stand-in for the EZ GUI panel base: a panel that its UIPanelManager brings in (shows) and dismisses (hides).
using System.Collections.Generic;
using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
	// The panel's objects that were active when it was dismissed; they come back on when it is brought in.
	List<GameObject> dismissed;

	internal bool IsDismissed
	{
		get { return dismissed != null; }
	}

	internal void Dismiss()
	{
		dismissed = new List<GameObject>();
		CollectActive(transform, dismissed);
		for (int i = 0; i < dismissed.Count; i++)
		{
			dismissed[i].active = false;
		}
	}

	internal void BringIn()
	{
		if (dismissed == null)
		{
			return;
		}
		for (int i = 0; i < dismissed.Count; i++)
		{
			if (dismissed[i])
			{
				dismissed[i].active = true;
			}
		}
		dismissed = null;
	}

	static void CollectActive(Transform t, List<GameObject> found)
	{
		if (t.gameObject.active)
		{
			found.Add(t.gameObject);
		}
		foreach (Transform child in t)
		{
			CollectActive(child, found);
		}
	}
}
