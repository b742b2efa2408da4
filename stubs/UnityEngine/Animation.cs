// Stand-in for UnityEngine.Animation: the host adds no clips, so none is found and nothing moves.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		Bounds mLocalBounds;

		public AnimationState this[string name]
		{
			get { return null; }
		}

		public Bounds localBounds
		{
			get { return mLocalBounds; }
			set { mLocalBounds = value; }
		}

		public int GetClipCount()
		{
			return 0;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
		}

		// Nothing plays, so there is nothing to rewind or stop.
		public void Rewind()
		{
		}

		public void Stop()
		{
		}
	}
}
