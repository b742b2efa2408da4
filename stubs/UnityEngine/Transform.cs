// Stand-in for UnityEngine.Transform: position, rotation and scale relative to the parent, and the children.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Vector3 mLocalPosition = Vector3.zero;
		Quaternion mLocalRotation = Quaternion.identity;
		Vector3 mLocalScale = Vector3.one;
		Transform mParent;
		List<Transform> mChildren = new List<Transform>();

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get { return mLocalPosition; }
			set { mLocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return mLocalRotation; }
			set { mLocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return mLocalScale; }
			set { mLocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return mLocalRotation.eulerAngles; }
			set { mLocalRotation = Quaternion.Euler(value.x, value.y, value.z); }
		}

		public Vector3 position
		{
			get
			{
				if (mParent == null)
				{
					return mLocalPosition;
				}
				return mParent.localToWorldMatrix.MultiplyPoint3x4(mLocalPosition);
			}
			set
			{
				if (mParent == null)
				{
					mLocalPosition = value;
				}
				else
				{
					mLocalPosition = mParent.localToWorldMatrix.inverse.MultiplyPoint3x4(value);
				}
			}
		}

		public Quaternion rotation
		{
			get
			{
				if (mParent == null)
				{
					return mLocalRotation;
				}
				return mParent.rotation * mLocalRotation;
			}
			set
			{
				if (mParent == null)
				{
					mLocalRotation = value;
				}
				else
				{
					mLocalRotation = Quaternion.Inverse(mParent.rotation) * value;
				}
			}
		}

		internal Vector3 lossyScale
		{
			get
			{
				if (mParent == null)
				{
					return mLocalScale;
				}
				Vector3 s = mParent.lossyScale;
				s.Scale(mLocalScale);
				return s;
			}
		}

		/// <summary>
		/// This is internal here, as is lossyScale, while both are public in Unity. It multiplies
		/// the parent chain's TRS matrices from the root down, and the world position getter and
		/// setter build on it.
		/// </summary>
		internal Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(mLocalPosition, mLocalRotation, mLocalScale);
				if (mParent == null)
				{
					return m;
				}
				return mParent.localToWorldMatrix * m;
			}
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 right
		{
			get { return rotation * Vector3.right; }
		}

		public Vector3 up
		{
			get { return rotation * Vector3.up; }
		}

		// Setting the parent keeps the world position, rotation and scale, as Unity does.
		public Transform parent
		{
			get { return mParent; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				SetParentRaw(value);
				position = p;
				rotation = r;
				if (value != null)
				{
					Vector3 ps = value.lossyScale;
					s = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
					if (value.gameObject.mIsAsset)
					{
						gameObject.MakeAsset();
					}
				}
				mLocalScale = s;
			}
		}

		internal void SetParentRaw(Transform value)
		{
			if (mParent != null)
			{
				mParent.mChildren.Remove(this);
			}
			mParent = value;
			if (value != null)
			{
				value.mChildren.Add(this);
			}
		}

		public int childCount
		{
			get { return mChildren.Count; }
		}

		// A name, or a path of names split by '/'.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				for (int i = 0; i < t.mChildren.Count; i++)
				{
					if (t.mChildren[i].name == part)
					{
						next = t.mChildren[i];
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			// This enumerates a copy of the child list, so children reparented during a foreach
			// are all still visited. Unity's enumerator reads the live children by index, so there
			// a child moved away mid-loop can cause a sibling to be skipped.
			return mChildren.ToArray().GetEnumerator();
		}

		public void Rotate(Vector3 eulerAngles)
		{
			Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z, Space.Self);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(xAngle, yAngle, zAngle);
			if (relativeTo == Space.Self)
			{
				mLocalRotation = mLocalRotation * q;
			}
			else
			{
				rotation = q * rotation;
			}
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void Translate(float x, float y, float z)
		{
			position = position + rotation * new Vector3(x, y, z);
		}
	}
}
