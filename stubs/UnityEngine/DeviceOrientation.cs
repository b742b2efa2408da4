// Stand-in for UnityEngine.DeviceOrientation.
namespace UnityEngine
{
	public enum DeviceOrientation
	{
		LandscapeLeft = 3,
		LandscapeRight = 4
	}
}
