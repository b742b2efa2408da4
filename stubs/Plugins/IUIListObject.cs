// Stand-in for the EZ GUI list item interface: what a UIScrollList holds.
using UnityEngine;

public interface IUIListObject
{
	GameObject gameObject { get; }
}
