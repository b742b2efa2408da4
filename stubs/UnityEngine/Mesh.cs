// Stand-in for UnityEngine.Mesh: keeps the arrays set on it.
namespace UnityEngine
{
	/// <summary>
	/// Getters return the stored arrays, not copies as in Unity, so edits change the mesh.
	/// </summary>
	public class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0];
		Vector2[] mUV = new Vector2[0];
		Color[] mColors = new Color[0];
		int[] mTriangles = new int[0];

		public Vector3[] vertices
		{
			get { return mVertices; }
			set { mVertices = value; }
		}

		public Vector2[] uv
		{
			get { return mUV; }
			set { mUV = value; }
		}

		public Color[] colors
		{
			get { return mColors; }
			set { mColors = value; }
		}

		public int[] triangles
		{
			get { return mTriangles; }
			set { mTriangles = value; }
		}

		public int vertexCount
		{
			get { return mVertices.Length; }
		}

		public void Clear()
		{
			mVertices = new Vector3[0];
			mUV = new Vector2[0];
			mColors = new Color[0];
			mTriangles = new int[0];
		}
	}
}
