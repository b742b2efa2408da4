// Stand-in for UnityEngine.SkinnedMeshRenderer: keeps its bones.
namespace UnityEngine
{
	public class SkinnedMeshRenderer : Renderer
	{
		Transform[] mBones = new Transform[0];

		public Transform[] bones
		{
			get { return mBones; }
			set { mBones = value; }
		}
	}
}
