// Stand-in for UnityEngine.Application: a desktop player (not the editor) whose folders the host sets;
// levels are the scene builders the host registered.
namespace UnityEngine
{
	public sealed class Application
	{
		internal static string sDataPath = string.Empty;
		internal static string sPersistentDataPath = string.Empty;
		internal static string sLoadedLevelName = string.Empty;
		internal static bool sQuitRequested;

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static string dataPath
		{
			get { return sDataPath; }
		}

		public static string persistentDataPath
		{
			get { return sPersistentDataPath; }
		}

		public static string loadedLevelName
		{
			get { return sLoadedLevelName; }
		}

		// Loads happen at the end of the frame.
		public static void LoadLevelAdditive(string name)
		{
			EngineHost.QueueLoad(name, true, null);
		}

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			EngineHost.QueueLoad(levelName, false, op);
			return op;
		}

		// Nothing opens here; the request is logged.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		// Quits at the end of the frame.
		public static void Quit()
		{
			sQuitRequested = true;
		}
	}
}
