// Stand-in for UnityEngine.Font: only a named placeholder.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
