// Stand-in for UnityEngine.Physics: rigidbody integration and trigger enter and exit messages, once a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Steps every rigidbody on active objects, then tests enabled colliders in pairs by their
	/// world bounds, where at least one of each pair is a trigger. It sends enter and exit messages
	/// by comparing these pairs with the previous step's pairs. Unlike Unity, a pair needs no
	/// rigidbody, axis-aligned boxes stand in for the collider shapes, and OnTriggerStay and
	/// collision messages are never sent.
	/// </summary>
	public sealed class Physics
	{
		static Vector3 sGravity = new Vector3(0f, -9.81f, 0f);
		static bool[,] sIgnoredLayers = new bool[32, 32];
		// Collider pairs whose bounds overlapped in the last step.
		static HashSet<KeyValuePair<Collider, Collider>> sOverlaps = new HashSet<KeyValuePair<Collider, Collider>>();

		public static Vector3 gravity
		{
			get { return sGravity; }
			set { sGravity = value; }
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			sIgnoredLayers[layer1, layer2] = ignore;
			sIgnoredLayers[layer2, layer1] = ignore;
		}

		// Called by the frame loop once a frame, before Update.
		internal static void Step(float deltaTime)
		{
			Object[] bodies = Object.FindObjectsOfType(typeof(Rigidbody));
			for (int i = 0; i < bodies.Length; i++)
			{
				((Rigidbody)bodies[i]).Step(deltaTime);
			}

			List<Collider> colliders = new List<Collider>();
			Object[] found = Object.FindObjectsOfType(typeof(Collider));
			for (int i = 0; i < found.Length; i++)
			{
				Collider c = (Collider)found[i];
				if (c.enabled)
				{
					colliders.Add(c);
				}
			}

			HashSet<KeyValuePair<Collider, Collider>> overlaps = new HashSet<KeyValuePair<Collider, Collider>>();
			List<KeyValuePair<Collider, Collider>> entered = new List<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < colliders.Count; i++)
			{
				Collider a = colliders[i];
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider b = colliders[j];
					if (!a.isTrigger && !b.isTrigger)
					{
						continue;
					}
					if (a.gameObject == b.gameObject || sIgnoredLayers[a.gameObject.layer, b.gameObject.layer])
					{
						continue;
					}
					// Colliders of one body never touch each other.
					Rigidbody bodyA = AttachedRigidbody(a);
					if (bodyA != null && bodyA == AttachedRigidbody(b))
					{
						continue;
					}
					if (!a.bounds.Intersects(b.bounds))
					{
						continue;
					}
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
					overlaps.Add(pair);
					if (!sOverlaps.Contains(pair) && !sOverlaps.Contains(new KeyValuePair<Collider, Collider>(b, a)))
					{
						entered.Add(pair);
					}
				}
			}
			// Pairs that stopped touching while both colliders are still on.
			List<KeyValuePair<Collider, Collider>> exited = new List<KeyValuePair<Collider, Collider>>();
			foreach (KeyValuePair<Collider, Collider> pair in sOverlaps)
			{
				if (!overlaps.Contains(pair) && !overlaps.Contains(new KeyValuePair<Collider, Collider>(pair.Value, pair.Key)) && colliders.Contains(pair.Key) && colliders.Contains(pair.Value))
				{
					exited.Add(pair);
				}
			}
			sOverlaps = overlaps;

			for (int i = 0; i < entered.Count; i++)
			{
				SendTrigger("OnTriggerEnter", entered[i].Key, entered[i].Value);
				SendTrigger("OnTriggerEnter", entered[i].Value, entered[i].Key);
			}
			for (int i = 0; i < exited.Count; i++)
			{
				SendTrigger("OnTriggerExit", exited[i].Key, exited[i].Value);
				SendTrigger("OnTriggerExit", exited[i].Value, exited[i].Key);
			}
		}

		// As in Unity, the message goes to the collider's object and to its rigidbody's object.
		static void SendTrigger(string message, Collider self, Collider other)
		{
			if (self == null || other == null)
			{
				return;
			}
			self.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			Rigidbody body = AttachedRigidbody(self);
			if (body != null && body.gameObject != self.gameObject)
			{
				body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
			}
		}

		static Rigidbody AttachedRigidbody(Collider collider)
		{
			for (Transform t = collider.transform; t != null; t = t.parent)
			{
				Rigidbody body = t.GetComponent<Rigidbody>();
				if (body != null)
				{
					return body;
				}
			}
			return null;
		}
	}
}
