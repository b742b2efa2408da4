// Stand-in for the SpriteManager 2 / EZ GUI sprite text: holds its text, colour and size, and measures it as a fixed-advance font.
using System.Collections.Generic;
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public enum Alignment_Type
	{
		Center
	}

	public enum Anchor_Pos
	{
		Middle_Center
	}

	public string text = string.Empty;
	public float characterSize = 1.0f;
	public float maxWidth;
	public Alignment_Type alignment;
	public Anchor_Pos anchor;
	public Color color = Color.white;

	// Every character advances this share of the character size.
	const float charAdvance = 0.5f;

	bool hidden;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public Anchor_Pos Anchor
	{
		get { return anchor; }
		set { anchor = value; }
	}

	public float BaseHeight
	{
		get { return characterSize; }
	}

	// The corners sit round the object's position, as the one anchor the game sets (Middle_Center) places them.
	public Vector3 TopLeft
	{
		get
		{
			List<float> lines = LineWidths();
			return transform.position + new Vector3(-Widest(lines) * 0.5f, Height(lines) * 0.5f, 0.0f);
		}
	}

	public Vector3 BottomRight
	{
		get
		{
			List<float> lines = LineWidths();
			return transform.position + new Vector3(Widest(lines) * 0.5f, -Height(lines) * 0.5f, 0.0f);
		}
	}

	public float GetWidth()
	{
		return Widest(LineWidths());
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	// Nothing to rebuild: the size is measured from the text whenever it is read.
	public void UpdateMesh()
	{
	}

	public void Hide(bool tf)
	{
		hidden = tf;
	}

	public bool IsHidden()
	{
		return hidden;
	}

	// Widths of the lines after breaking at newlines and, when maxWidth is set, between words.
	List<float> LineWidths()
	{
		List<float> widths = new List<float>();
		if (text.Length == 0)
		{
			return widths;
		}
		float charWidth = characterSize * charAdvance;
		foreach (string line in text.Split('\n'))
		{
			int count = 0;
			bool lineStart = true;
			foreach (string word in line.Split(' '))
			{
				int add = lineStart ? word.Length : word.Length + 1;
				if (maxWidth > 0.0f && !lineStart && (count + add) * charWidth > maxWidth)
				{
					widths.Add(count * charWidth);
					count = word.Length;
				}
				else
				{
					count += add;
				}
				lineStart = false;
			}
			widths.Add(count * charWidth);
		}
		return widths;
	}

	float Widest(List<float> lines)
	{
		float widest = 0.0f;
		for (int i = 0; i < lines.Count; i++)
		{
			if (lines[i] > widest)
			{
				widest = lines[i];
			}
		}
		return widest;
	}

	float Height(List<float> lines)
	{
		return lines.Count * characterSize;
	}
}
