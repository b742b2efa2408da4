// Blank placeholder art for the scenes built here: named objects with a size, nothing to draw.
using UnityEngine;

public static class Placeholder
{
	public static Texture2D Texture(string name, int width, int height)
	{
		Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
		texture.name = name;
		return texture;
	}
}
