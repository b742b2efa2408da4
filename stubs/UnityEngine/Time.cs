// Stand-in for UnityEngine.Time: every frame is a fixed 1/30 s step, scaled by timeScale, so runs repeat exactly.
namespace UnityEngine
{
	public sealed class Time
	{
		internal const float kFrameStep = 1f / 30f;

		internal static int sFrame;
		static float sTime;
		static float sDeltaTime;
		static float sRealtime;
		static float sLevelLoadTime;
		static float sTimeScale = 1f;
		static float sFixedDeltaTime = 0.02f;

		public static float deltaTime
		{
			get { return sDeltaTime; }
		}

		public static float fixedDeltaTime
		{
			get { return sFixedDeltaTime; }
			set { sFixedDeltaTime = value; }
		}

		public static float realtimeSinceStartup
		{
			get { return sRealtime; }
		}

		public static float timeScale
		{
			get { return sTimeScale; }
			set { sTimeScale = value; }
		}

		public static float timeSinceLevelLoad
		{
			get { return sTime - sLevelLoadTime; }
		}

		internal static float time
		{
			get { return sTime; }
		}

		internal static void NextFrame()
		{
			sFrame++;
			sDeltaTime = kFrameStep * sTimeScale;
			sTime += sDeltaTime;
			// Unlike Unity, where this reads the wall clock, it grows by the unscaled 1/30 s step
			// on each NextFrame, even while timeScale is 0.
			sRealtime += kFrameStep;
		}

		internal static void LevelLoaded()
		{
			sLevelLoadTime = sTime;
		}

		internal static void Reset()
		{
			sFrame = 0;
			sTime = 0f;
			sDeltaTime = 0f;
			sRealtime = 0f;
			sLevelLoadTime = 0f;
			sTimeScale = 1f;
			sFixedDeltaTime = 0.02f;
		}
	}
}
