// Stand-in for UnityEngine.Coroutine: a routine run a step at a time by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		static List<Coroutine> sWaiting = new List<Coroutine>();

		MonoBehaviour mOwner;
		IEnumerator mRoutine;
		object mWait;
		float mResumeAt;
		int mYieldFrame;
		bool mDone;
		Coroutine mParent;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.mOwner = owner;
			c.mRoutine = routine;
			c.Step();
			return c;
		}

		// As in Unity, a routine waiting on another goes on as soon as that one ends (at once if it ended
		// while being started).
		void Step()
		{
			bool more = false;
			try
			{
				more = mRoutine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
			if (!more)
			{
				mDone = true;
				if (mParent != null && sWaiting.Remove(mParent))
				{
					mParent.Step();
				}
				return;
			}
			mWait = mRoutine.Current;
			mYieldFrame = Time.sFrame;
			if (mWait is WaitForSeconds)
			{
				mResumeAt = Time.time + ((WaitForSeconds)mWait).mSeconds;
			}
			else if (mWait is IEnumerator)
			{
				mWait = Start(mOwner, (IEnumerator)mWait);
			}
			if (mWait is Coroutine)
			{
				if (((Coroutine)mWait).mDone)
				{
					Step();
					return;
				}
				((Coroutine)mWait).mParent = this;
			}
			sWaiting.Add(this);
		}

		bool Ready(bool endOfFrame)
		{
			if (mWait is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame || mYieldFrame == Time.sFrame)
			{
				return false;
			}
			if (mWait is WaitForSeconds)
			{
				return Time.time >= mResumeAt;
			}
			if (mWait is AsyncOperation)
			{
				return ((AsyncOperation)mWait).isDone;
			}
			if (mWait is WWW)
			{
				return ((WWW)mWait).isDone;
			}
			if (mWait is Coroutine)
			{
				return ((Coroutine)mWait).mDone;
			}
			return true;
		}

		// After Update for most waits; after OnGUI for WaitForEndOfFrame. A routine whose object was
		// destroyed or deactivated stops.
		internal static void ResumeAll(bool endOfFrame)
		{
			Coroutine[] list = sWaiting.ToArray();
			for (int i = 0; i < list.Length; i++)
			{
				Coroutine c = list[i];
				if (!c.mOwner || !c.mOwner.gameObject.active)
				{
					sWaiting.Remove(c);
					c.mDone = true;
				}
				else if (c.Ready(endOfFrame))
				{
					sWaiting.Remove(c);
					c.Step();
				}
			}
		}

		internal static void StopAll()
		{
			sWaiting.Clear();
		}
	}
}
