// Stand-in for UnityEngine.Caching: there is no download cache, so cleaning it always succeeds.
namespace UnityEngine
{
	public sealed class Caching
	{
		public static bool CleanCache()
		{
			return true;
		}
	}
}
