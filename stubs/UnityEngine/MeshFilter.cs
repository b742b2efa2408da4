// Stand-in for UnityEngine.MeshFilter.
namespace UnityEngine
{
	/// <summary>
	/// Its mesh getter returns the set mesh itself, unlike Unity, which duplicates a shared mesh on
	/// first access.
	/// </summary>
	public class MeshFilter : Component
	{
		Mesh mMesh;

		public Mesh mesh
		{
			get { return mMesh; }
			set { mMesh = value; }
		}
	}
}
