// Stand-in for UnityEngine.BoxCollider.
namespace UnityEngine
{
	public class BoxCollider : Collider
	{
		Vector3 mCenter = Vector3.zero;
		Vector3 mSize = Vector3.one;

		public Vector3 center
		{
			get { return mCenter; }
			set { mCenter = value; }
		}

		public Vector3 size
		{
			get { return mSize; }
			set { mSize = value; }
		}

		internal override Bounds LocalBox()
		{
			return new Bounds(mCenter, mSize);
		}
	}
}
