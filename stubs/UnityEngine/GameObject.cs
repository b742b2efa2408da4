// Stand-in for UnityEngine.GameObject (Unity 3.x: `active` is the object's own flag; children keep theirs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Tags and layers are plain stored values with no project settings behind them, so any string
	/// is taken as a tag, where Unity throws when a tag that is not defined is set or searched for.
	/// </summary>
	public sealed class GameObject : Object
	{
		// Every GameObject alive, scene objects and prefabs (assets) alike, in creation order.
		internal static List<GameObject> sObjects = new List<GameObject>();
		static int sDeferAwake;
		static List<Component> sAwakePending = new List<Component>();

		internal List<Component> mComponents = new List<Component>();
		internal bool mActive = true;
		internal bool mIsAsset;
		internal bool mKeepOnLoad;
		Transform mTransform;
		string mTag = "Untagged";
		int mLayer;

		public GameObject(string name)
		{
			this.name = name;
			sObjects.Add(this);
			mTransform = (Transform)AddComponent(typeof(Transform));
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public Transform transform
		{
			get { return mTransform; }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Rigidbody rigidbody
		{
			get { return GetComponent<Rigidbody>(); }
		}

		public string tag
		{
			get { return mTag; }
			set { mTag = value; }
		}

		public int layer
		{
			get { return mLayer; }
			set { mLayer = value; }
		}

		public bool active
		{
			get { return mActive; }
			set
			{
				if (mActive == value)
				{
					return;
				}
				mActive = value;
				if (mIsAsset || mDestroyed)
				{
					return;
				}
				Component[] list = mComponents.ToArray();
				for (int i = 0; i < list.Length; i++)
				{
					if (value)
					{
						Activate(list[i]);
					}
					else
					{
						list[i].Sleep();
					}
				}
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in mTransform)
			{
				child.gameObject.SetActiveRecursively(state);
			}
		}

		public bool CompareTag(string tag)
		{
			return mTag == tag;
		}

		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.mGameObject = this;
			mComponents.Add(c);
			if (mActive && !mIsAsset)
			{
				Activate(c);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Scene building and Instantiate hold Awake back until every field is in place, as Unity's loader does.
		internal static void BeginDeferAwake()
		{
			sDeferAwake++;
		}

		internal static void EndDeferAwake()
		{
			sDeferAwake--;
			if (sDeferAwake > 0)
			{
				return;
			}
			List<Component> pending = sAwakePending;
			sAwakePending = new List<Component>();
			for (int i = 0; i < pending.Count; i++)
			{
				pending[i].Wake();
			}
		}

		static void Activate(Component c)
		{
			if (sDeferAwake > 0)
			{
				sAwakePending.Add(c);
			}
			else
			{
				c.Wake();
			}
		}

		// Parented under a prefab: the object becomes part of that asset.
		internal void MakeAsset()
		{
			mIsAsset = true;
			foreach (Transform child in mTransform)
			{
				child.gameObject.MakeAsset();
			}
		}

		public T GetComponent<T>() where T : Component
		{
			for (int i = 0; i < mComponents.Count; i++)
			{
				T c = mComponents[i] as T;
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>() where T : Component
		{
			List<T> found = new List<T>();
			for (int i = 0; i < mComponents.Count; i++)
			{
				T c = mComponents[i] as T;
				if (c != null)
				{
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			T[] found = GetComponentsInChildren<T>();
			if (found.Length == 0)
			{
				return null;
			}
			return found[0];
		}

		// This object and its descendants, active ones only.
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> found = new List<T>();
			CollectInChildren(found);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found) where T : Component
		{
			if (mActive)
			{
				found.AddRange(GetComponents<T>());
			}
			foreach (Transform child in mTransform)
			{
				child.gameObject.CollectInChildren(found);
			}
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] found = FindGameObjectsWithTag(tag);
			if (found.Length == 0)
			{
				return null;
			}
			return found[0];
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, and null from FindWithTag, unlike
		/// Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			for (int i = 0; i < sObjects.Count; i++)
			{
				GameObject go = sObjects[i];
				if (go.mTag == tag && go.mActive && !go.mIsAsset && !go.mDestroyed)
				{
					found.Add(go);
				}
			}
			return found.ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		// Calls the method on every script of this object that has it.
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!mActive)
			{
				return;
			}
			bool received = false;
			Component[] list = mComponents.ToArray();
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i] is MonoBehaviour && !list[i].mDestroyed && list[i].HasMethod(methodName))
				{
					received = true;
					if (value == null)
					{
						list[i].Call(methodName);
					}
					else
					{
						list[i].Call(methodName, value);
					}
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		internal override void DestroyNow()
		{
			if (mDestroyed)
			{
				return;
			}
			foreach (Transform child in mTransform)
			{
				child.gameObject.DestroyNow();
			}
			Component[] list = mComponents.ToArray();
			for (int i = list.Length - 1; i >= 0; i--)
			{
				list[i].DestroyNow();
			}
			mTransform.SetParentRaw(null);
			mDestroyed = true;
			sObjects.Remove(this);
		}
	}
}
