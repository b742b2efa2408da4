// Stand-in for UnityEngine.AnimationState: a named clip with its length and speed.
namespace UnityEngine
{
	// Serializable so that Instantiate gives each copy of an Animation its own states.
	[System.Serializable]
	public class AnimationState
	{
		string mName;
		float mLength;
		float mSpeed = 1f;

		AnimationState()
		{
		}

		internal AnimationState(string name, float length)
		{
			mName = name;
			mLength = length;
		}

		internal string name
		{
			get { return mName; }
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
