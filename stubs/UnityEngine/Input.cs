// Stand-in for UnityEngine.Input: the host sets one finger (also seen as mouse button 0) and key presses
// for each frame. Positions are pixels from the bottom left, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		static List<KeyCode> sKeysDown = new List<KeyCode>();
		static bool sTouching;
		static Touch sTouch;
		static Vector2 sLastPosition;

		public static DeviceOrientation deviceOrientation
		{
			get { return DeviceOrientation.LandscapeLeft; }
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return sKeysDown.Contains(key);
		}

		public static Vector3 mousePosition
		{
			get { return sLastPosition; }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && sTouching;
		}

		public static int touchCount
		{
			get { return sTouching ? 1 : 0; }
		}

		public static Touch GetTouch(int index)
		{
			return sTouch;
		}

		// The host's input for the coming frame; x, y from the top left.
		internal static void SetFrame(bool touching, float x, float y, TouchPhase phase, List<KeyCode> keys)
		{
			sKeysDown.Clear();
			sKeysDown.AddRange(keys);
			sTouching = touching;
			if (!touching)
			{
				return;
			}
			Vector2 p = new Vector2(x, Screen.height - y);
			sTouch.mPosition = p;
			sTouch.mPhase = phase;
			sLastPosition = p;
		}

		// Where the finger left the screen this frame, from the top left (for GUI.Button).
		internal static bool ReleasedAt(out Vector2 position)
		{
			position = new Vector2(sTouch.mPosition.x, Screen.height - sTouch.mPosition.y);
			return sTouching && sTouch.mPhase == TouchPhase.Ended;
		}
	}
}
