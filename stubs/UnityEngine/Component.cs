// Stand-in for UnityEngine.Component: a part of a GameObject; also finds and calls the engine's
// callbacks (Awake, Start, Update...) by name, private ones too, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		static Dictionary<Type, Dictionary<string, MethodInfo>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		internal GameObject mGameObject;
		internal bool mAwoken;
		internal bool mStarted;
		internal bool mOnEnableCalled;

		public GameObject gameObject
		{
			get { return mGameObject; }
		}

		public Transform transform
		{
			get { return mGameObject.transform; }
		}

		public string tag
		{
			get { return mGameObject.tag; }
			set { mGameObject.tag = value; }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		internal override string GetName()
		{
			return mGameObject.name;
		}

		internal override void SetName(string value)
		{
			mGameObject.name = value;
		}

		public bool CompareTag(string tag)
		{
			return mGameObject.CompareTag(tag);
		}

		public T GetComponent<T>() where T : Component
		{
			return mGameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>() where T : Component
		{
			return mGameObject.GetComponents<T>();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return mGameObject.GetComponentsInChildren<T>();
		}

		// Behaviour answers its enabled flag.
		internal virtual bool IsOn()
		{
			return true;
		}

		// Receives the per-frame callbacks: awake, its object active in the scene, and on.
		internal bool IsLive()
		{
			return mAwoken && !mDestroyed && mGameObject.mActive && !mGameObject.mIsAsset && IsOn();
		}

		// The object became active in the scene (or the component was added to an active one).
		internal void Wake()
		{
			if (mDestroyed || !mGameObject.mActive || mGameObject.mIsAsset)
			{
				return;
			}
			if (!mAwoken)
			{
				mAwoken = true;
				Call("Awake");
			}
			if (!mOnEnableCalled && IsOn() && mGameObject.mActive && !mDestroyed)
			{
				mOnEnableCalled = true;
				Call("OnEnable");
			}
		}

		internal void Sleep()
		{
			if (mOnEnableCalled)
			{
				mOnEnableCalled = false;
				Call("OnDisable");
			}
		}

		internal override void DestroyNow()
		{
			if (mDestroyed)
			{
				return;
			}
			Sleep();
			if (mAwoken)
			{
				Call("OnDestroy");
			}
			mDestroyed = true;
			mGameObject.mComponents.Remove(this);
		}

		internal bool HasMethod(string name)
		{
			return FindMethod(GetType(), name, 0) != null || FindMethod(GetType(), name, 1) != null;
		}

		// Calls the named method if the component has it; an exception is logged and the frame goes on.
		internal object Call(string name, params object[] args)
		{
			MethodInfo m = FindMethod(GetType(), name, args.Length);
			if (m == null && args.Length == 1)
			{
				m = FindMethod(GetType(), name, 0);
				args = new object[0];
			}
			if (m == null)
			{
				return null;
			}
			try
			{
				return m.Invoke(this, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
			return null;
		}

		static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			Dictionary<string, MethodInfo> methods;
			if (!sMethods.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				sMethods[type] = methods;
			}
			string key = name + "/" + argCount;
			MethodInfo found;
			if (methods.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; found == null && t != typeof(Component); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == argCount && !m.ContainsGenericParameters)
					{
						found = m;
						break;
					}
				}
			}
			methods[key] = found;
			return found;
		}
	}
}
