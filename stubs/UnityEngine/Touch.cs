// Stand-in for UnityEngine.Touch: one finger on the screen this frame (pixels from the bottom left).
namespace UnityEngine
{
	public struct Touch
	{
		internal Vector2 mPosition;
		internal Vector2 mDeltaPosition;
		internal TouchPhase mPhase;

		public int fingerId
		{
			get { return 0; }
		}

		public Vector2 position
		{
			get { return mPosition; }
		}

		public Vector2 deltaPosition
		{
			get { return mDeltaPosition; }
		}

		public TouchPhase phase
		{
			get { return mPhase; }
		}
	}
}
