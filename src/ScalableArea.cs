using UnityEngine;

/// <summary>
/// A panel background that stretches upright to fit what it holds. Its height as laid out in the
/// prefab is the smallest it gets; begin marks its top edge (a child, so it moves as the area
/// grows).
/// </summary>
public class ScalableArea : MonoBehaviour
{
	public Transform begin;

	private float mMinSize;

	public float GetMinSize
	{
		get { return mMinSize; }
	}

	void Awake()
	{
		mMinSize = transform.localScale.y;
	}

	public void SetDesiredSize(float size)
	{
		if (size < mMinSize)
		{
			size = mMinSize;
		}
		transform.localScale = new Vector3(transform.localScale.x, size, transform.localScale.z);
	}
}
