// Stand-in for the SpriteManager 2 sprite base: keeps the size, colour, anchor, truncation and visibility callers set.
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
	public enum ANCHOR_METHOD
	{
		MIDDLE_RIGHT
	}

	public ANCHOR_METHOD anchor;
	public float width;
	public float height;
	public Color color = Color.white;

	float topTruncation = 1.0f;
	bool hidden;

	public virtual void Hide(bool tf)
	{
		hidden = tf;
	}

	public bool IsHidden()
	{
		return hidden;
	}

	public virtual void SetColor(Color c)
	{
		color = c;
	}

	public void SetSize(float width, float height)
	{
		this.width = width;
		this.height = height;
	}

	// pct is the share of the sprite left showing; the rest is cut off its top.
	public void TruncateTop(float pct)
	{
		topTruncation = pct;
	}
}
