// Stand-in for UnityEngine.AnimationState: a clip's length and speed (the type the game's code names; the
// Animation stand-in holds no clips, so none is made).
namespace UnityEngine
{
	public class AnimationState
	{
		float mLength;
		float mSpeed = 1f;

		AnimationState()
		{
		}

		public float length
		{
			get { return mLength; }
		}

		public float speed
		{
			get { return mSpeed; }
			set { mSpeed = value; }
		}
	}
}
