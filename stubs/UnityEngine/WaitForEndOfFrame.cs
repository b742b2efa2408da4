// Stand-in for UnityEngine.WaitForEndOfFrame: a coroutine resumes after this frame's OnGUI.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
