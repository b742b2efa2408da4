// Stand-in for UnityEngine.AsyncOperation: a coroutine that yields it waits until isDone.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal bool mDone;

		public bool isDone
		{
			get { return mDone; }
		}
	}
}
