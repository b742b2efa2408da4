// Stand-in for UnityEngine.MonoBehaviour: base of the scripts; Invoke and coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		class PendingInvoke
		{
			public MonoBehaviour target;
			public string method;
			public float time;
		}

		static List<PendingInvoke> sInvokes = new List<PendingInvoke>();

		public void Invoke(string methodName, float time)
		{
			PendingInvoke p = new PendingInvoke();
			p.target = this;
			p.method = methodName;
			p.time = Time.time + time;
			sInvokes.Add(p);
		}

		// Runs the routine up to its first yield now; the frame loop resumes it.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutine.Start(this, routine);
		}

		internal static void RunInvokes()
		{
			PendingInvoke[] list = sInvokes.ToArray();
			for (int i = 0; i < list.Length; i++)
			{
				PendingInvoke p = list[i];
				if (p.time > Time.time)
				{
					continue;
				}
				sInvokes.Remove(p);
				if (p.target)
				{
					p.target.Call(p.method);
				}
			}
		}

		internal static void ClearInvokes()
		{
			sInvokes.Clear();
		}
	}
}
