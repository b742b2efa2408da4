// Stand-in for UnityEngine.Debug: the log goes to standard output (and to EngineHost.log).
namespace UnityEngine
{
	public sealed class Debug
	{
		public static void Log(object message)
		{
			EngineHost.WriteLog(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			EngineHost.WriteLog("Warning: " + message);
		}

		public static void LogError(object message)
		{
			EngineHost.WriteLog("Error: " + message);
		}
	}
}
