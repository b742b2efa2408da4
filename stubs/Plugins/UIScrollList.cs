// Stand-in for the EZ GUI scroll list: makes items from a prefab, holds them in order, keeps the scroll position (0 top, 1 end) and clips the items to its view.
using System.Collections.Generic;
using UnityEngine;

public class UIScrollList : MonoBehaviour
{
	public bool clipWhenMoving;

	List<IUIListObject> items = new List<IUIListObject>();
	float scrollPosition;
	bool moved;

	public float ScrollPosition
	{
		get { return scrollPosition; }
		set
		{
			scrollPosition = value;
			moved = true;
		}
	}

	public int Count
	{
		get { return items.Count; }
	}

	public IUIListObject CreateItem(GameObject prefab)
	{
		GameObject go = (GameObject)Instantiate(prefab);
		go.transform.parent = transform;
		IUIListObject item = go.GetComponent<UIListItemContainer>();
		items.Add(item);
		return item;
	}

	// null past either end of the list.
	public IUIListObject GetItem(int index)
	{
		if (index < 0 || index >= items.Count)
		{
			return null;
		}
		return items[index];
	}

	public void RemoveItem(IUIListObject item, bool destroy)
	{
		items.Remove(item);
		if (destroy)
		{
			Destroy(item.gameObject);
		}
	}

	public void ClearList(bool destroy)
	{
		if (destroy)
		{
			for (int i = 0; i < items.Count; i++)
			{
				Destroy(items[i].gameObject);
			}
		}
		items.Clear();
	}

	// The scroll point lands on the middle of the item, so ScrollPosition * Count falls inside item index.
	public void ScrollToItem(int index, float scrollTime)
	{
		scrollPosition = (index + 0.5f) / items.Count;
		moved = true;
	}

	// The view holds three slots: after a move the item at the scroll point and its neighbours are shown, the
	// others hidden. Late in the frame, so it has the last word over what the game hid in that frame.
	void LateUpdate()
	{
		if (!moved)
		{
			return;
		}
		moved = false;
		int at = (int)(scrollPosition * items.Count);
		for (int i = 0; i < items.Count; i++)
		{
			((UIListItemContainer)items[i]).Hide(i < at - 1 || i > at + 1);
		}
	}
}
