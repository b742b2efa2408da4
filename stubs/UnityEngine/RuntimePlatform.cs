// Stand-in for UnityEngine.RuntimePlatform (LinuxPlayer is what this host reports).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}
}
