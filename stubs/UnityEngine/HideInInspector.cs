// Stand-in for UnityEngine.HideInInspector: marks a field the editor does not show; no effect here.
namespace UnityEngine
{
	public sealed class HideInInspector : System.Attribute
	{
	}
}
