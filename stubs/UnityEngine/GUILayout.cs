// Stand-in for UnityEngine.GUILayout: labels are recorded without a place.
namespace UnityEngine
{
	public sealed class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUI.Record("label", new Rect(0f, 0f, 0f, 0f), text);
		}
	}
}
