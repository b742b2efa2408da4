// Stand-in for UnityEngine.Touch: one finger on the screen this frame (pixels from the bottom left).
namespace UnityEngine
{
	public struct Touch
	{
		internal Vector2 mPosition;
		internal TouchPhase mPhase;

		public Vector2 position
		{
			get { return mPosition; }
		}

		public TouchPhase phase
		{
			get { return mPhase; }
		}
	}
}
