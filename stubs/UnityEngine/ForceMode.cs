// Stand-in for UnityEngine.ForceMode.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force,
		Acceleration,
		Impulse
	}
}
