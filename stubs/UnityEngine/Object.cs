// Stand-in for UnityEngine.Object: base of everything the engine keeps; a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Destruction is a flag that the equality operators and the bool conversion read, so a
	/// destroyed object compares equal to null, and Destroy only queues the object until
	/// DestroyQueued runs. Unlike Unity, Equals compares references alone, so a destroyed object's
	/// Equals(null) gives false where Unity gives true.
	/// </summary>
	public class Object
	{
		static List<Object> sDestroyQueue = new List<Object>();

		string mName = string.Empty;
		internal bool mDestroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return mName;
		}

		internal virtual void SetName(string value)
		{
			mName = value;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.mDestroyed;
			bool yNull = (object)y == null || y.mDestroyed;
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return (object)exists != null && !exists.mDestroyed;
		}

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// A GameObject or component copies its whole hierarchy; any other object is copied field by field.
		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			Component comp = original as Component;
			// A null original gets past this test and throws NullReferenceException at
			// MemberwiseClone, where Unity throws ArgumentException.
			if (go == null && comp == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.mName = original.name + "(Clone)";
				return copy;
			}
			if (go == null)
			{
				go = comp.gameObject;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> from = new List<Component>();
			List<Component> made = new List<Component>();
			GameObject.BeginDeferAwake();
			GameObject clone = CloneObject(go, null, map, from, made);
			clone.name = go.name + "(Clone)";
			clone.transform.localPosition = go.transform.position;
			clone.transform.localRotation = go.transform.rotation;
			for (int i = 0; i < made.Count; i++)
			{
				CopyFields(from[i], made[i], map);
			}
			GameObject.EndDeferAwake();
			if (comp != null)
			{
				return map[comp];
			}
			return clone;
		}

		static GameObject CloneObject(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> from, List<Component> made)
		{
			GameObject dst = new GameObject(src.name);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.mActive = src.mActive;
			Transform t = dst.transform;
			t.SetParentRaw(parent);
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			map[src] = dst;
			map[src.transform] = t;
			for (int i = 0; i < src.mComponents.Count; i++)
			{
				Component c = src.mComponents[i];
				if (c is Transform)
				{
					continue;
				}
				Component n = dst.AddComponent(c.GetType());
				map[c] = n;
				from.Add(c);
				made.Add(n);
			}
			foreach (Transform child in src.transform)
			{
				CloneObject(child.gameObject, t, map, from, made);
			}
			return dst;
		}

		// Copies what Unity's serialisation copies: public fields of scripts, every field of engine components;
		// values that are plain data, object references (re-pointed into the copy), arrays, lists and
		// [Serializable] classes. Other fields keep what the new instance's constructor gave them.
		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			bool engine = src.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = src.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Unlike Unity, a private script field marked [SerializeField] is skipped
					// here, so the copy keeps its constructor value where Unity copies the field.
					if ((!f.IsPublic && !engine) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
					{
						continue;
					}
					bool ok;
					object v = CopyValue(f.GetValue(src), map, out ok);
					if (ok)
					{
						f.SetValue(dst, v);
					}
				}
			}
			Behaviour b = src as Behaviour;
			if (b != null)
			{
				((Behaviour)dst).enabled = b.enabled;
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, out bool ok)
		{
			ok = true;
			if (v == null)
			{
				return null;
			}
			Type t = v.GetType();
			if (t.IsValueType || t == typeof(string))
			{
				return v;
			}
			Object o = v as Object;
			if ((object)o != null)
			{
				Object m;
				if (map.TryGetValue(o, out m))
				{
					return m;
				}
				return o;
			}
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					bool itemOk;
					n.SetValue(CopyValue(a.GetValue(i), map, out itemOk), i);
				}
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					bool itemOk;
					n.Add(CopyValue(item, map, out itemOk));
				}
				return n;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
			{
				object n = Activator.CreateInstance(t, true);
				CopyFields(v, n, map);
				return n;
			}
			ok = false;
			return null;
		}

		public static void Destroy(Object obj)
		{
			if (obj)
			{
				sDestroyQueue.Add(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj)
			{
				obj.DestroyNow();
			}
		}

		internal virtual void DestroyNow()
		{
			mDestroyed = true;
		}

		// End of frame: what Destroy was asked for goes now.
		internal static void DestroyQueued()
		{
			while (sDestroyQueue.Count > 0)
			{
				List<Object> queue = sDestroyQueue;
				sDestroyQueue = new List<Object>();
				for (int i = 0; i < queue.Count; i++)
				{
					if (queue[i])
					{
						queue[i].DestroyNow();
					}
				}
			}
		}

		internal static void ClearDestroyQueue()
		{
			sDestroyQueue.Clear();
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.mKeepOnLoad = true;
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			if (all.Length == 0)
			{
				return null;
			}
			return all[0];
		}

		// Objects of active scene GameObjects, as Unity.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			List<GameObject> all = GameObject.sObjects;
			for (int i = 0; i < all.Count; i++)
			{
				GameObject go = all[i];
				if (go.mIsAsset || !go.mActive || go.mDestroyed)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					found.Add(go);
				}
				for (int j = 0; j < go.mComponents.Count; j++)
				{
					if (type.IsInstanceOfType(go.mComponents[j]))
					{
						found.Add(go.mComponents[j]);
					}
				}
			}
			return found.ToArray();
		}
	}
}
