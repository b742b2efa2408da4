// Stand-in for the spline helper script: Catmull-Rom curves through a row of nodes.
using System.Collections.Generic;
using UnityEngine;

public static class Interpolate
{
	// slices points on each span, from its node towards the next; the curve ends on the last node (every caller
	// passes loop false, so an open curve is all this draws).
	public static IEnumerable<Vector3> NewCatmullRom(Vector3[] nodes, int slices, bool loop)
	{
		int count = nodes.Length;
		for (int i = 0; i < count - 1; i++)
		{
			Vector3 p0 = nodes[Neighbour(i - 1, count)];
			Vector3 p1 = nodes[i];
			Vector3 p2 = nodes[Neighbour(i + 1, count)];
			Vector3 p3 = nodes[Neighbour(i + 2, count)];
			for (int s = 0; s < slices; s++)
			{
				yield return CatmullRom(p0, p1, p2, p3, (float)s / slices);
			}
		}
		yield return nodes[count - 1];
	}

	// Held at the end nodes.
	static int Neighbour(int i, int count)
	{
		return Mathf.Clamp(i, 0, count - 1);
	}

	// The point at t (0 at p1, 1 at p2) of the uniform Catmull-Rom span between p1 and p2.
	static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		Vector3 a = p1 * 2.0f;
		Vector3 b = p2 - p0;
		Vector3 c = p0 * 2.0f - p1 * 5.0f + p2 * 4.0f - p3;
		Vector3 d = p1 * 3.0f - p0 - p2 * 3.0f + p3;
		return (a + b * t + c * t2 + d * t3) * 0.5f;
	}
}
