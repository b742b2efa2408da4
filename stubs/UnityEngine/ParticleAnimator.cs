// Stand-in for UnityEngine.ParticleAnimator (legacy particles): keeps its autodestruct flag.
namespace UnityEngine
{
	public class ParticleAnimator : Component
	{
		bool mAutodestruct;

		public bool autodestruct
		{
			get { return mAutodestruct; }
			set { mAutodestruct = value; }
		}
	}
}
