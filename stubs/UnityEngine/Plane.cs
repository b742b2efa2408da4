// Stand-in for UnityEngine.Plane: points p with Dot(normal, p) + distance >= 0 lie on the normal's side.
namespace UnityEngine
{
	public struct Plane
	{
		Vector3 m_Normal;
		float m_Distance;

		internal Plane(Vector3 normal, float distance)
		{
			m_Normal = normal;
			m_Distance = distance;
		}

		internal Vector3 normal { get { return m_Normal; } }
		internal float distance { get { return m_Distance; } }
	}
}
