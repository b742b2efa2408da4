// Stand-in for UnityEngine.AndroidJavaObject: there is no JNI here; calls are logged and answer what the host set (EngineHost.AnswerJava), else default values.
namespace UnityEngine
{
	public class AndroidJavaObject : System.IDisposable
	{
		string mClassName;

		internal AndroidJavaObject(string className)
		{
			mClassName = className;
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Log("CallStatic", methodName, args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			Log("CallStatic", methodName, args);
			object answer;
			if (EngineHost.sJavaAnswers.TryGetValue(mClassName + "." + methodName, out answer))
			{
				return (ReturnType)answer;
			}
			return default(ReturnType);
		}

		public FieldType GetStatic<FieldType>(string fieldName)
		{
			Log("GetStatic", fieldName, new object[0]);
			return default(FieldType);
		}

		public void Dispose()
		{
		}

		void Log(string kind, string member, object[] args)
		{
			string[] parts = new string[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				parts[i] = (args[i] == null) ? "null" : args[i].ToString();
			}
			Debug.Log(string.Format("{0} {1}.{2}({3})", kind, mClassName, member, string.Join(", ", parts)));
		}
	}
}
