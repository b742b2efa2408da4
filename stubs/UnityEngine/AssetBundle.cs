// Stand-in for UnityEngine.AssetBundle: a bundle file's bytes (UTF-8 text) name the bundle, and the
// host's builder for that name makes its placeholder objects (the first is the main asset).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		internal static Dictionary<string, System.Func<Object[]>> sBuilders = new Dictionary<string, System.Func<Object[]>>();
		internal static Dictionary<string, AssetBundle> sLoaded = new Dictionary<string, AssetBundle>();

		Object[] mAssets;

		public Object mainAsset
		{
			get { return mAssets.Length > 0 ? mAssets[0] : null; }
		}

		// Done from the next frame on, as Unity's load is asynchronous. An unknown name fails like a corrupt file, and a bundle can't be loaded twice
		// before Unload; both leave assetBundle null.
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.mMadeInFrame = Time.sFrame;
			string key = System.Text.Encoding.UTF8.GetString(binary).Trim();
			System.Func<Object[]> build;
			if (!sBuilders.TryGetValue(key, out build))
			{
				Debug.LogError("Error while loading AssetBundle: the file is corrupt or not an asset bundle");
				return request;
			}
			if (sLoaded.ContainsKey(key))
			{
				Debug.LogError("The AssetBundle '" + key + "' can't be loaded because another AssetBundle with the same files is already loaded");
				return request;
			}
			AssetBundle bundle = new AssetBundle();
			bundle.name = key;
			bundle.mAssets = build();
			sLoaded[key] = bundle;
			request.mBundle = bundle;
			return request;
		}

		public bool Contains(string name)
		{
			return Load(name) != null;
		}

		public Object Load(string name)
		{
			for (int i = 0; i < mAssets.Length; i++)
			{
				if (mAssets[i].name == name)
				{
					return mAssets[i];
				}
			}
			return null;
		}

		public Object[] LoadAll()
		{
			return (Object[])mAssets.Clone();
		}

		// With true, the objects loaded from the bundle are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			sLoaded.Remove(name);
			if (unloadAllLoadedObjects)
			{
				for (int i = 0; i < mAssets.Length; i++)
				{
					DestroyImmediate(mAssets[i]);
				}
			}
			mDestroyed = true;
		}
	}
}
