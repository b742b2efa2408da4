/*
 * Maps saber colour names to fixed Colors whose channels are written as 0–255 values divided by
 * 255. "brisk", "darth", any unknown name and null all give white. The colour fields are public
 * and mutable, so changing one affects every later lookup.
 */
using UnityEngine;

public static class SaberColor
{
    public static Color red = new Color(255 / 255.0f, 0, 0, 1);
    public static Color green = new Color(0, 255 / 255.0f, 0, 1);
    public static Color blue = new Color(0, 144 / 255.0f, 255 / 255.0f, 1);
    public static Color purple = new Color(184 / 255.0f, 0, 255 / 255.0f, 1);
	
   	public static Color menuBlue = new Color (58 / 255.0f, 191 / 255.0f, 1.0f, 1);
	public static Color menuRed = new Color (184 / 255.0f, 3 / 255.0f, 3 / 255.0f, 1);

    public static Color GetSaberColor(string inColorName)
    {
        switch (inColorName)
        {
            case "red":
                return red;
			case "green":
				return green;
			case "blue":
				return blue;
			case "purple":
				return purple;
			case "brisk":
				return Color.white;
			case "darth":
				return Color.white;
        }
        return Color.white;
    }
}
