// Stand-in for UnityEngine.Animation: clips by name with their length and speed; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		List<AnimationState> mStates = new List<AnimationState>();
		Bounds mLocalBounds;

		public AnimationState this[string name]
		{
			get
			{
				for (int i = 0; i < mStates.Count; i++)
				{
					if (mStates[i].name == name)
					{
						return mStates[i];
					}
				}
				return null;
			}
		}

		public Bounds localBounds
		{
			get { return mLocalBounds; }
			set { mLocalBounds = value; }
		}

		// For the host: a named clip of the given length in seconds.
		public void AddClip(string name, float length)
		{
			mStates.Add(new AnimationState(name, length));
		}

		public int GetClipCount()
		{
			return mStates.Count;
		}

		public void CrossFade(string animation, float fadeLength)
		{
			if (this[animation] == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
			}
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
