// Stand-in for UnityEngine.AssetBundleCreateRequest.
namespace UnityEngine
{
	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle mBundle;

		public AssetBundle assetBundle
		{
			get { return mBundle; }
		}
	}
}
