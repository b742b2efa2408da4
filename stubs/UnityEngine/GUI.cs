// Stand-in for UnityEngine.GUI (immediate-mode GUI): draws are recorded for the host's screen print; a
// button is pressed in the frame a click is released inside it. Rects have their origin at the top left.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUI
	{
		static Color sColor = Color.white;
		static Matrix4x4 sMatrix = Matrix4x4.identity;
		static bool sEnabled = true;
		// Screen rects of the open groups; the last one is the innermost.
		static List<Rect> sGroups = new List<Rect>();
		internal static List<EngineHost.Draw> sDraws = new List<EngineHost.Draw>();
		internal static bool sClickUsed;

		public static Color color
		{
			get { return sColor; }
			set { sColor = value; }
		}

		public static Matrix4x4 matrix
		{
			get { return sMatrix; }
			set { sMatrix = value; }
		}

		public static bool enabled
		{
			get { return sEnabled; }
			set { sEnabled = value; }
		}

		// Each script's OnGUI starts from the default state.
		internal static void BeginOnGUI()
		{
			sColor = Color.white;
			sMatrix = Matrix4x4.identity;
			sEnabled = true;
			sGroups.Clear();
		}

		public static void BeginGroup(Rect position)
		{
			sGroups.Add(ToScreen(position));
		}

		public static void EndGroup()
		{
			sGroups.RemoveAt(sGroups.Count - 1);
		}

		public static bool Button(Rect position, string text)
		{
			Rect r = ToScreen(position);
			Record("button", r, text);
			Vector2 click;
			if (!sEnabled || sClickUsed || !Input.ReleasedAt(out click))
			{
				return false;
			}
			if (click.x < r.x || click.y < r.y || click.x >= r.x + r.width || click.y >= r.y + r.height)
			{
				return false;
			}
			sClickUsed = true;
			return true;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			if (image != null)
			{
				Record("texture", ToScreen(position), image.name);
			}
		}

		// ScaleToFit keeps the texture's aspect inside the rect, centred.
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend)
		{
			if (image != null && scaleMode == ScaleMode.ScaleToFit && image.width > 0 && image.height > 0)
			{
				float scale = System.Math.Min(position.width / image.width, position.height / image.height);
				float w = image.width * scale;
				float h = image.height * scale;
				position = new Rect(position.x + (position.width - w) * 0.5f, position.y + (position.height - h) * 0.5f, w, h);
			}
			DrawTexture(position, image);
		}

		public static void Label(Rect position, string text)
		{
			Record("label", ToScreen(position), text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Label(position, text);
		}

		internal static void Record(string kind, Rect screenRect, string content)
		{
			EngineHost.Draw d = new EngineHost.Draw();
			d.kind = kind;
			d.rect = screenRect;
			d.content = content;
			d.color = sColor;
			sDraws.Add(d);
		}

		// Into screen pixels: offset by the open group, transformed by GUI.matrix, clipped to the group.
		static Rect ToScreen(Rect r)
		{
			float x = r.x;
			float y = r.y;
			if (sGroups.Count > 0)
			{
				x += sGroups[sGroups.Count - 1].x;
				y += sGroups[sGroups.Count - 1].y;
			}
			Vector3 a = sMatrix.MultiplyPoint3x4(new Vector3(x, y, 0f));
			Vector3 b = sMatrix.MultiplyPoint3x4(new Vector3(x + r.width, y + r.height, 0f));
			Rect s = new Rect(a.x, a.y, b.x - a.x, b.y - a.y);
			if (sGroups.Count > 0)
			{
				Rect g = sGroups[sGroups.Count - 1];
				float x0 = Mathf.Clamp(s.x, g.x, g.x + g.width);
				float y0 = Mathf.Clamp(s.y, g.y, g.y + g.height);
				float x1 = Mathf.Clamp(s.x + s.width, g.x, g.x + g.width);
				float y1 = Mathf.Clamp(s.y + s.height, g.y, g.y + g.height);
				s = new Rect(x0, y0, x1 - x0, y1 - y0);
			}
			return s;
		}
	}
}
