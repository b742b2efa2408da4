// Stand-in for UnityEngine.AudioSource: nothing is heard; a clip plays for its length in real time,
// as audio ignores Time.timeScale.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		AudioClip mClip;
		bool mLoop;
		bool mMute;
		bool mPlayOnAwake = true;
		float mPitch = 1f;
		float mVolume = 1f;
		bool mPlaying;
		// Clip position at mStartTime (realtimeSinceStartup); before mStartTime the source waits.
		float mPosition;
		float mStartTime;

		public AudioClip clip
		{
			get { return mClip; }
			set { mClip = value; }
		}

		public bool loop
		{
			get { return mLoop; }
			set { mLoop = value; }
		}

		public bool mute
		{
			get { return mMute; }
			set { mMute = value; }
		}

		public bool playOnAwake
		{
			get { return mPlayOnAwake; }
			set { mPlayOnAwake = value; }
		}

		public float pitch
		{
			get { return mPitch; }
			set { mPitch = value; }
		}

		public float volume
		{
			get { return mVolume; }
			set { mVolume = Mathf.Clamp01(value); }
		}

		public float time
		{
			get
			{
				UpdatePlayback();
				return mPosition + Elapsed();
			}
			set
			{
				mPosition = value;
				mStartTime = Time.realtimeSinceStartup;
			}
		}

		public bool isPlaying
		{
			get
			{
				UpdatePlayback();
				return mPlaying;
			}
		}

		public void Play()
		{
			Play(0);
		}

		// The delay is in samples at the clip's frequency.
		public void Play(ulong delay)
		{
			if (mClip == null)
			{
				return;
			}
			UpdatePlayback();
			if (mPlaying)
			{
				// Play on a playing source starts the clip over.
				mPosition = 0f;
			}
			mPlaying = true;
			mStartTime = Time.realtimeSinceStartup + (float)delay / mClip.frequency;
		}

		public void Pause()
		{
			UpdatePlayback();
			mPosition += Elapsed();
			mPlaying = false;
		}

		public void Stop()
		{
			mPlaying = false;
			mPosition = 0f;
		}

		float Elapsed()
		{
			if (!mPlaying)
			{
				return 0f;
			}
			return System.Math.Max(0f, Time.realtimeSinceStartup - mStartTime) * mPitch;
		}

		// A clip that is not looping stops, and rewinds, at its end.
		void UpdatePlayback()
		{
			if (mPlaying && mClip != null && mPosition + Elapsed() >= mClip.length)
			{
				if (mLoop)
				{
					float length = mClip.length;
					mPosition = length > 0f ? (mPosition + Elapsed()) % length : 0f;
					mStartTime = Time.realtimeSinceStartup;
				}
				else
				{
					mPlaying = false;
					mPosition = 0f;
				}
			}
		}
	}
}
