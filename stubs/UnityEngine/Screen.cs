// Stand-in for UnityEngine.Screen: a 960x640 landscape screen.
namespace UnityEngine
{
	public sealed class Screen
	{
		static float sSleepTimeout;

		public static int width
		{
			get { return 960; }
		}

		public static int height
		{
			get { return 640; }
		}

		public static float sleepTimeout
		{
			get { return sSleepTimeout; }
			set { sSleepTimeout = value; }
		}
	}
}
