// Stand-in for UnityEngine.AudioClip: a named length of silence.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		float mLength;
		int mFrequency = 44100;

		public float length
		{
			get { return mLength; }
		}

		public int frequency
		{
			get { return mFrequency; }
		}

		// For the host: a blank clip of the given length in seconds.
		public static AudioClip CreateBlank(string name, float length)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.mLength = length;
			return clip;
		}
	}
}
