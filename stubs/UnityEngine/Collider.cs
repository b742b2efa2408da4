// Stand-in for UnityEngine.Collider: a box in world space that Physics.Step tests for trigger overlaps.
namespace UnityEngine
{
	public class Collider : Component
	{
		bool mEnabled = true;
		bool mIsTrigger;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		public bool isTrigger
		{
			get { return mIsTrigger; }
			set { mIsTrigger = value; }
		}

		// As in Unity, a disabled collider or one on an inactive object has empty bounds.
		public Bounds bounds
		{
			get
			{
				if (!mEnabled || !gameObject.active)
				{
					return new Bounds(Vector3.zero, Vector3.zero);
				}
				return WorldBounds(transform, LocalBox());
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			return new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
		}

		internal virtual Bounds LocalBox()
		{
			return new Bounds(Vector3.zero, Vector3.zero);
		}

		// The axis-aligned world box around a box given in the transform's local space.
		internal static Bounds WorldBounds(Transform t, Bounds local)
		{
			Matrix4x4 m = t.localToWorldMatrix;
			Vector3 e = local.extents;
			Vector3 size = new Vector3(
				Mathf.Abs(m.m00) * e.x + Mathf.Abs(m.m01) * e.y + Mathf.Abs(m.m02) * e.z,
				Mathf.Abs(m.m10) * e.x + Mathf.Abs(m.m11) * e.y + Mathf.Abs(m.m12) * e.z,
				Mathf.Abs(m.m20) * e.x + Mathf.Abs(m.m21) * e.y + Mathf.Abs(m.m22) * e.z) * 2f;
			return new Bounds(m.MultiplyPoint3x4(local.center), size);
		}
	}
}
