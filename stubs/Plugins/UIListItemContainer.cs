// Stand-in for the EZ GUI list item container: an item of a UIScrollList holding its own data and child sprites.
using UnityEngine;

public class UIListItemContainer : MonoBehaviour, IUIListObject
{
	public object data;

	protected virtual void Awake()
	{
	}

	public virtual void Start()
	{
	}

	public virtual void OnEnable()
	{
	}

	public virtual void OnDisable()
	{
	}

	// Hides or shows every sprite and text of the item.
	public void Hide(bool tf)
	{
		foreach (SpriteRoot sprite in GetComponentsInChildren<SpriteRoot>())
		{
			sprite.Hide(tf);
		}
		foreach (SpriteText spriteText in GetComponentsInChildren<SpriteText>())
		{
			spriteText.Hide(tf);
		}
	}

	public void MakeChild(GameObject go)
	{
		go.transform.parent = transform;
	}
}
