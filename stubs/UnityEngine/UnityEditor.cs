// Stand-in for the UnityEditor namespace: one script imports it and uses nothing from it. A namespace
// exists in a built assembly only through a type in it, hence this empty internal one.
namespace UnityEditor
{
	internal sealed class EditorPlaceholder
	{
	}
}
