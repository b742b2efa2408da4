// Stand-in for UnityEngine.KeyCode (the Android back key arrives as Escape).
namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}
}
