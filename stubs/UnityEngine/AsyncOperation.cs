// Stand-in for UnityEngine.AsyncOperation: a coroutine that yields it waits until isDone.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool mDone;
		// A request made in one frame is done from the next one on (-1: only mDone counts).
		internal int mMadeInFrame = -1;

		public bool isDone
		{
			get { return mDone || (mMadeInFrame >= 0 && Time.sFrame > mMadeInFrame); }
		}
	}
}
