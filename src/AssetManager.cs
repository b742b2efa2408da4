/*
 * Loads Unity asset bundles from the versioned Data/Bundles folder, first in one startup pass and
 * later on demand. StartLoadingAssetBundles runs a coroutine that builds a bundle list from the
 * saved BundlesList file and the folder, reorders it by the content manager's load order, records
 * no-load bundles by prefab and asset name without reading them, and loads the rest through
 * ELoadBundle. LoadAsset and LoadBundle later run ELoadAsset, which tracks pendingLoadCount,
 * registers bundles in loadedBundles and bundleNameMap, and reports through callbacks. The
 * GameObject is made active so coroutines can run, and inactive once the startup pass and all
 * pending loads are done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/*
 * Used for asset bundle loading and service.
 */
public class AssetManager : MonoBehaviour
{
    /// <summary>
    /// Receives the requested asset, or null when the bundle failed to load or does not contain the
    /// asset.
    /// </summary>
    public delegate void OnLoadedCallback(Object asset);
    /// <summary>
    /// Main prefabs of bundles loaded in full, searched by FindPrefab. Normal bundles from the
    /// startup pass and LoadBundle results are both added here.
    /// </summary>
    private List<GameObject> assetGOs = new List<GameObject>();
    /// <summary>
    /// Only on-demand loads from ELoadAsset are recorded here and in bundleNameMap. Bundles from
    /// the startup pass are not, so GetLoadedBundle never finds them.
    /// </summary>
    private List<AssetBundle> loadedBundles = new List<AssetBundle>();
    /// <summary>
    /// Maps a "prefab.asset" key to the bundle path recorded for a no-load bundle during the
    /// startup pass.
    /// </summary>
    private Dictionary<string, string> noLoadBundlePaths = new Dictionary<string, string>();
    /// <summary>
    /// The key each loaded bundle is found under: the no-load key, the main asset's name, or the
    /// requested name.
    /// </summary>
    private Dictionary<AssetBundle, string> bundleNameMap = new Dictionary<AssetBundle, string>();
    private bool bAssetLoadError;
    /// <summary>
    /// Set only at the end of the startup pass and never cleared.
    /// </summary>
    private bool bAssetsLoaded;
    private string currentLoadingBundle = string.Empty;
    /// <summary>
    /// Progress of the startup pass from 0 to 1. It is set to 1 when the pass ends, even if some
    /// bundles failed.
    /// </summary>
    private float fPercentLoaded;

    #region NoLoad Bundle Naming
    // NoLoad bundle names contain the name of the prefab from which it was built,
    // and the name of the mainasset it contains. They also contain the required string
    // AssetBundleBase.kNoLoadTag. The following methods facilitate this naming convention.
    private string MakeNoLoadTag(string bundleName)
    {
        return bundleName + ".";
    }
    
    /// <summary>
    /// A dot separates the two parts. For example, "Sword" gives the tag "Sword." and the key for
    /// asset "Blade" is "Sword.Blade".
    /// </summary>
    private string MakeNoLoadKey(string bundleName, string assetName)
    {
        return MakeNoLoadTag(bundleName) + assetName;
    }
    #endregion

    private static string kAssetBundleBase = "/Data/Bundles/";

	private static string kAssetBundlePath = kAssetBundleBase;
    /// <summary>
    /// Appended to the names read from BundlesList and to the paths of regular bundles loaded on
    /// demand.
    /// </summary>
    private static string kBundleSuffix = ".bytes";   

    public static AssetManager Instance { get; private set; }

    /// <summary>
    /// Each Awake replaces the static instance, so Instance returns the component that woke most
    /// recently.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

	/// <summary>
	/// Each call starts a separate pass over the whole bundle list.
	/// </summary>
	public void StartLoadingAssetBundles()
	{
		StartCoroutine(LoadAssets());
	}

    public string CurrentLoadingBundle()
    {
        return currentLoadingBundle;
    }

    public float GetPercentLoaded()
    {
        return fPercentLoaded;
    }

    /// <summary>
    /// Reports false while any on-demand load is pending. Otherwise it reports true once the
    /// startup pass has ended or a load error has been flagged.
    /// </summary>
    public bool FinishedLoading()
    {
        if(AreLoadsPending()) return false;
        return bAssetsLoaded || bAssetLoadError;
    }

    public bool AssetsLoadingError()
    {return bAssetLoadError;}

    public bool AssetsProccessingFinished()
    {
        return bAssetsLoaded;
    }

    private int pendingLoadCount;
    
    System.Collections.IEnumerator LoadAssets()
    {
        string[] bundleNames = null;
		
		
		// no warning popup for missing bundle list, which is an expected situation when first loading the app
		MTools.MBinaryReader tStream = ResourceUtils.GetFileStream("BundlesList",kAssetBundlePath,null,ResourceUtils.ResourcePathType.Versioned);
		if(tStream != null)
		{
			// The list holds an int count followed by that many strings. Each string gets the
			// .bytes suffix, so "Weapons" becomes "Weapons.bytes".
			int nLength = tStream.ReadInt();
			
			bundleNames = new string[nLength];
			
			int nItter = 0;
			while(nItter < nLength)
			{
				bundleNames[nItter] = tStream.ReadCharArrayAsString() + kBundleSuffix;
				nItter++;
			}
			tStream.Close();
			tStream = null;
		}
	
		// Check to see if we have a list, if not then this is just what is in the file directory.
        if (bundleNames == null)
        {
			// Without a list, every file in the active folder becomes a candidate, in the order
			// the folder listing returns them.
			Debug.Log("AssetManager: No asset list found, loading dynamics");
            bundleNames = ResourceUtils.GetActiveAssetDirectory(kAssetBundlePath);
        }
        else
        {
            string[] folderArray = ResourceUtils.GetActiveAssetDirectory(kAssetBundlePath);
            if (folderArray != null)
            {
                //get items in our folder, and compare against inc list...if there are 
                //items in our folder not in our inc list, attempt to load those last
                int nBundleCount = bundleNames.Length;
                MTools.MArray tempLoadArray = new MTools.MArray(nBundleCount);
                for (int nItter = 0; nItter < nBundleCount; nItter++)
                {
                    tempLoadArray.addObject(bundleNames[nItter]);
                }

                int nCount = folderArray.Length;
                for (int nItter = 0; nItter < nCount; nItter++)
                {
                    // Only the file name is compared, and listed names already carry .bytes. So a
                    // folder file "a.bytes" matches a listed "a", but "a.assetBundle" is appended
                    // as an extra.
                    string tempFileName = Path.GetFileName(folderArray[nItter]);
                    bool bFound = false;
                    for (int nTestItter = 0; nTestItter < nBundleCount; nTestItter++)
                    {
                        if (tempFileName == bundleNames[nTestItter])
                        {
                            bFound = true;
                            break;
                        }
                    }

                    if (!bFound)
                    {
                        tempLoadArray.addObject(tempFileName);
                    }
                }
            
                nCount = tempLoadArray.count();
                bundleNames = new string[nCount];
                for (int nItter = 0; nItter < nCount; nItter++)
                {
                    bundleNames[nItter] = (string)tempLoadArray.objectAtIndex(nItter);
                }
                tempLoadArray.clear();
                tempLoadArray = null;
            }
            else
            {
                Debug.Log("AssetManager: No dynamic assets found");
            }
        }

        if( bundleNames == null || bundleNames.Length == 0)
        {
            Debug.Log("AssetManager: No Assets available to load");
        }

        // When a load order exists, the bundles it names come first, in that order, and any other
        // .bytes or .assetBundle files follow. Files with other extensions are dropped. For
        // example, [a.bytes, b.bytes, c.txt] with order [b] becomes [b.bytes, a.bytes].
        MTools.MArray loadOrder = OnlineContentManager.Instance().LoadOrder();
        if(loadOrder.count() != 0 && bundleNames != null)
        {
            int nLoadCount = loadOrder.count();
            // Sized to the length of the load order. Slots for names with no matching file stay
            // null and are not counted in nRealLength.
            string[] newBundleArray = new string[nLoadCount];

            string[] processedNames = new string[bundleNames.Length];
            for(int i = 0; i < processedNames.Length; i++)
            {
                // Matching uses trimmed file names, while the stored entries keep the full
                // original strings.
                processedNames[i] = Path.GetFileName(bundleNames[i]).Trim();
            }

            int nRealLength = 0;
            // Each order name takes the first matching file, so a name that appears twice in the
            // order places its bundle twice.
            for(int nItter = 0; nItter < nLoadCount; nItter++)
            {
                string orderName = ((string)loadOrder.objectAtIndex(nItter)).Trim();
                string assetBundleName = orderName + ".assetBundle";
                string bytesName = orderName + ".bytes";
                for(int nBundleItter = 0; nBundleItter < bundleNames.Length; nBundleItter++)
                {
                    if( bytesName == processedNames[nBundleItter] ||
                        assetBundleName == processedNames[nBundleItter])
                    {
                        newBundleArray[nRealLength] = bundleNames[nBundleItter];
                        nRealLength++;
                        break;
                    }
                }
            }

            List<string> missingBundles = new List<string>();
			for(int i = 0; i < bundleNames.Length; i++)
			{
                string bundleName = bundleNames[i];
                bool found = false;
                for(int j = 0; j < newBundleArray.Length; j++)
                {
                    if(newBundleArray[j] == bundleName)
                    {
                        found = true;
                        break;
                    }
                }

                if(!found)
                {
                    // Of the leftover files, only those with bundle extensions are kept.
                    if(bundleName.EndsWith(".assetBundle") || bundleName.EndsWith(".bytes"))
					{
                        missingBundles.Add(bundleName);
					}
                }
			}

            bundleNames = new string[nRealLength + missingBundles.Count];

            for(int nItter = 0; nItter < nRealLength; nItter++)
            {
                bundleNames[nItter] = newBundleArray[nItter].Trim();
            }
            foreach(string name in missingBundles)
            {
                bundleNames[nRealLength++] = name.Trim();
            }
        }

        int curAssetBundles = 0;
        
        int numAssetBundles = 0;
        if (bundleNames != null)
        {
            numAssetBundles = bundleNames.Length;
        }
        
        // One WaitForSeconds object is reused for every no-load step instead of a new one being
        // made each time.
        WaitForSeconds blipSecReturn = new WaitForSeconds(.01f);

        for (int nItter = 0; nItter < numAssetBundles; ++nItter)
        {
            string bundlePath = bundleNames[nItter];
            // Files with other extensions count toward progress but are never loaded.
            if (!bundlePath.EndsWith(".assetBundle") && !bundlePath.EndsWith(".bytes"))
            {
                curAssetBundles++;
                continue;
            }
            
            currentLoadingBundle = Path.GetFileNameWithoutExtension(bundlePath);

            // No-load bundles are only recorded here; ELoadAsset reads them later when a specific
            // asset is requested.
            if (bundlePath.Contains(AssetBundleBase.kNoLoadTag))
            {
                string prefabName = null;
                string assetName = null;

                AssetNamesFromPath(bundlePath, ref prefabName, ref assetName);
                if (prefabName != null && assetName != null)
                {
                    noLoadBundlePaths[MakeNoLoadKey(prefabName, assetName)] = bundlePath;
                }
                
                curAssetBundles++;
                yield return blipSecReturn;
                continue;
            }

            // ELoadBundle fills this load's own slot only on success; null means the load failed.
            AssetBundle[] loaded = new AssetBundle[1];
            // The one-element array carries the result back because an iterator method cannot have
            // out or ref parameters.
            yield return StartCoroutine(ELoadBundle(bundlePath, loaded));
            AssetBundle tempBundle = loaded[0];
            
            if (tempBundle == null)
            {
                // A failed bundle does not advance curAssetBundles; the end of the pass sets
                // fPercentLoaded to 1.
                continue;
            }

            // Only a GameObject main asset gets type handling; any other bundle just counts toward
            // progress.
            GameObject mainGO = tempBundle.mainAsset as GameObject;
            if (mainGO != null)
            {
                // check if it was an instantiate upon load if so do diff stuff
                AssetBundleBase.BundleType bundleType = AssetBundleBase.BundleType.eNormal;
                AssetBundleBase assetBB = mainGO.GetComponent<AssetBundleBase>();
                if (assetBB != null)
                {
                    bundleType = assetBB.bundleType;
                }

                // eInstantiate leaves a copy in the scene with the prefab's name. eHotSwap frees
                // the bundle and all its objects at once. Any other type, including a prefab
                // without the component, loads everything and keeps the prefab for FindPrefab.
                if (bundleType == AssetBundleBase.BundleType.eInstantiate)
                {
                    UnityEngine.Object inst = GameObject.Instantiate(mainGO);
                    inst.name = mainGO.name;
                }
                else if (bundleType == AssetBundleBase.BundleType.eHotSwap)
                {
                    tempBundle.Unload(true);
                }
                else
                {
                    tempBundle.LoadAll();
                    assetGOs.Add(mainGO);
                }
            }
            
            curAssetBundles++;
            // For example, with 4 bundles, finishing the third one sets the value to 3/4 = 0.75.
            fPercentLoaded = ((float)curAssetBundles / (float)numAssetBundles);
        }

        fPercentLoaded = 1.0f;
        bAssetsLoaded = true;
        // If on-demand loads started in the meantime, OnLoadComplete makes the object inactive
        // when the last of them finishes.
        if (!AreLoadsPending())
        {
            gameObject.active = false;
        }
    }

    /// <summary>
    /// Every failure path logs, sets bAssetLoadError and leaves result[0] null. Callers treat null
    /// as the only sign of failure.
    /// </summary>
    System.Collections.IEnumerator ELoadBundle(string bundleName, AssetBundle[] result)
    {
		byte[] fileData = ResourceUtils.GetFileBytes(bundleName,kAssetBundlePath,null,ResourceUtils.ResourcePathType.Versioned);
		
		if(fileData == null)
		{
			UnityEngine.Debug.Log("AssetManager: Failed to load the data from local directory: " + bundleName);
			bAssetLoadError = true;
			yield break;
		}
		
		AssetBundleCreateRequest createRequest = AssetBundle.CreateFromMemory(fileData);
		
		
        if(createRequest == null)
        {
            UnityEngine.Debug.Log("AssetManager: Failed generate a request: " + bundleName);
            bAssetLoadError = true;
            yield break;
        }


        while (createRequest.isDone == false)
        {
            // WaitForSeconds runs on scaled time and would not finish while the time scale is 0,
            // so in that case it waits one frame at a time instead.
            if (Time.timeScale == 0)
            {
                yield return new WaitForEndOfFrame();
            }
            else
            {
                yield return new WaitForSeconds(.05f);
            }
        }

        AssetBundle tempBundle = createRequest.assetBundle;
        if(tempBundle == null)
        {
            UnityEngine.Debug.Log("AssetManager: Failed to load asset bundle: " + bundleName);
            bAssetLoadError = true;
            yield break;
        }

        result[0] = tempBundle;
    }

    /// <summary>
    /// A linear search that returns the first prefab whose name matches exactly, or null.
    /// </summary>
    public GameObject FindPrefab(string named)
    {
        int nCount = assetGOs.Count;
        for (int nItter = 0; nItter < nCount;nItter++)
        {
            if (named == assetGOs[nItter].name)
            {
                return assetGOs[nItter];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns first instance of a loaded bundle.  
    /// If searching by assetName, the bundle's mainAsset is specified
    /// by MakeNoLoadKey - which means it was loaded by LoadAsset on demand.
    /// </summary>
    private AssetBundle GetLoadedBundle(string bundleName, string assetName = null)
    {
        int nCount = loadedBundles.Count;
        for (int nItter = 0; nItter < nCount; nItter++)
        {
            AssetBundle bundle = loadedBundles[nItter];
            // Every bundle in loadedBundles has an entry here, because both collections are added
            // to and removed from together.
            string bundleKey = bundleNameMap[bundle];

            if (bundleKey == bundleName)
            {
                return bundle;
            }

            if (assetName != null)
            {
                // With an asset name, a no-load bundle loaded for that prefab and asset also
                // counts. For example, ("Sword", "Blade") matches the key "Sword.Blade".
                string key = MakeNoLoadKey(bundleName, assetName);
                if (bundleKey == key)
                {
                    Debug.Log("AssetManager: reusing noload: " + bundleKey);
                    return bundle;
                }
            }
        }

        return null;
    }

    public List<string> IndexBundle(string bundleName)
    {
        List<string> names = new List<string>();
        AssetBundle bundle = GetLoadedBundle(bundleName);

        // if this was a no-load bundle, then search for keys in noLoadBundlePaths
        // that correspond to our format for asset bundles.  We expect the format to be 
        // <prefab name>.<asset name>
        if (bundle == null)
        {
            // For example, the prefix "Sword." and the key "Sword.Blade" give the name "Blade".
            string prefix = MakeNoLoadTag(bundleName);
            foreach(string key in noLoadBundlePaths.Keys)
            {
                if (key.StartsWith(prefix))
                {
                    string name = key.Remove(0, prefix.Length);
                    names.Add(name);
                }
            }

            Debug.Log("Indexed no-load bundle: " + bundleName + ". count: " + names.Count);
            return names;
        }

        // Is this a gameobject?
        GameObject prefab = bundle.mainAsset as GameObject;
        if (prefab == null)
        {
            return names;
        }

        // We expect to find an asset bundle base component with a public member
        // named assets. This is a list of all of the assets that are authored in the
        // prefab. They are stored in the asset bundle as a subasset of the prefab.

        AssetBundleBase bundleBase = prefab.GetComponent<AssetBundleBase>();

        if (bundleBase == null)
        {
            return names;
        }

        // Null entries in the list are skipped.
        foreach (Object asset in bundleBase.assets)
        {
            if (asset != null)
            {
                names.Add(asset.name);
            }
        }

        return names;
    }

    public Object LoadAsset(string bundleName, string assetName, OnLoadedCallback callback)
    {
        // A bundle that is already loaded answers at once, and the callback is not called.
        // Otherwise the method returns null and the result arrives through the callback.
        AssetBundle bundle = GetLoadedBundle(bundleName, assetName);
        if (bundle != null)
        {
            return bundle.Load(assetName);
        }


        // Coroutines cannot start on an inactive GameObject, so the object is made active before
        // each on-demand load.
        gameObject.active = true;
        StartCoroutine(ELoadAsset(bundleName, assetName, callback));
        return null;
    }

    public void LoadBundle(string bundleName)
    {
        // Starts a full-bundle load only when no bundle is registered under that name. Nothing is
        // returned or reported.
        AssetBundle bundle = GetLoadedBundle(bundleName);
        if (bundle == null)
        {
            gameObject.active = true;
            StartCoroutine(ELoadAsset(bundleName));
        }        
    }

    public void UnloadBundle(string bundleName)
    {
        AssetBundle bundle = GetLoadedBundle(bundleName);
        if (bundle != null)
        {
            UnloadBundle(bundle);
        }
    }

    /// <summary>
    /// Unload(true) also destroys the objects loaded from the bundle, so any references to them
    /// become invalid.
    /// </summary>
    private void UnloadBundle(AssetBundle bundle)
    {
        GameObject maingO = bundle.mainAsset as GameObject;
        if (maingO != null)
        {
            assetGOs.Remove(maingO);
        }

        loadedBundles.Remove(bundle);
        bundleNameMap.Remove(bundle);
        bundle.Unload(true);
    }

    public bool AreLoadsPending()
    {
        return pendingLoadCount > 0;
    }

    private IEnumerator ELoadAsset(string inBundleName, string assetName = null, OnLoadedCallback callback = null)
    {      
        string path = inBundleName;
        bool bIsNoLoad = false;
        string key = string.Empty;
        
        // Is this a no-load bundle?

        if(assetName != null)
        {
            key = MakeNoLoadKey(inBundleName, assetName);
            bIsNoLoad = noLoadBundlePaths.ContainsKey(key);
        }
        
        if(!bIsNoLoad)
        {
            path = ResourceUtils.GetWriteFilePath(inBundleName, kAssetBundlePath, ResourceUtils.ResourcePathType.Versioned);
            path += kBundleSuffix;
        }
        else
        {
            path = noLoadBundlePaths[key];
        }

        AssetBundle[] loaded = new AssetBundle[1];
        // Clears any earlier error so the flag reflects this load.
        bAssetLoadError = false;
        
        // Incremented before the first yield. Every exit path below calls OnLoadComplete, which
        // decrements it.
        ++pendingLoadCount;

        yield return StartCoroutine(ELoadBundle(path, loaded));
        AssetBundle tempBundle = loaded[0];
        if(tempBundle == null)
        {
            OnLoadComplete(callback, null);
            yield break;
        }
        
        // A bundle that lacks the requested asset is freed at once and reported as null.
        if(assetName != null && tempBundle.Contains(assetName) == false)
        {
            tempBundle.Unload(true);
            OnLoadComplete(callback, null);
            yield break;
        }
        
        if (bIsNoLoad)
        {
            // The first loaded bundle whose key starts with the same prefab tag is unloaded, so
            // loading another asset for that prefab replaces the earlier one.
            AssetBundle previousBundle = FindLoadedNoLoadBundle(inBundleName);
            if (previousBundle != null)
            {
                Debug.Log("AssetManager: dumped previous no load: " + bundleNameMap[previousBundle]);
                UnloadBundle(previousBundle);
            }
        }
        
        Object asset = null;
        if (assetName != null)
        {
            // Only the requested asset is loaded. The bundle stays registered, so later LoadAsset
            // calls for it answer at once.
            asset = tempBundle.Load(assetName);
        }
        else
        {
            tempBundle.LoadAll();
            GameObject mainGO = tempBundle.mainAsset as GameObject;
            if (mainGO != null)
            {
                assetGOs.Add(mainGO);
            }
        }
        
        loadedBundles.Add(tempBundle);        
        // Regular bundles are keyed by their main asset's name, or the requested name without one.
        // GetLoadedBundle only finds them when that name equals the requested bundle name.
        bundleNameMap[tempBundle] = bIsNoLoad ? key : (tempBundle.mainAsset != null ? tempBundle.mainAsset.name : inBundleName);
        
        OnLoadComplete(callback, asset);        
    }

    /// <summary>
    /// The callback runs before the counter drops, so code inside it still sees the load as
    /// pending.
    /// </summary>
    private void OnLoadComplete(OnLoadedCallback callback, Object asset)
    {
        if (callback != null)
        {
            callback(asset);
        }
        
        // The object is hidden again once the last pending load finishes after the startup pass.
        if (--pendingLoadCount == 0 && bAssetsLoaded)
        {
            gameObject.active = false;
        }
    }

    private AssetBundle FindLoadedNoLoadBundle(string prefabName)
    {
        foreach(AssetBundle bundle in loadedBundles)
        {
            string bundleKey = bundleNameMap[bundle];
            // Matches any stored key that begins with the "prefab." tag.
            if(bundleKey.StartsWith(MakeNoLoadTag(prefabName)))
            {
                return bundle;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// For example, "Bundles/Sword_NoLoad_Blade.bytes" becomes "Sword_NoLoad_Blade", which gives
    /// prefab "Sword" and asset "Blade". Without the tag, both refs keep the values passed in.
    /// </summary>
    private static void AssetNamesFromPath(string bundleName, ref string prefabName, ref string assetName)
    {
        bundleName = Path.GetFileNameWithoutExtension(bundleName);
        int index = bundleName.IndexOf(AssetBundleBase.kNoLoadTag);
        if (index < 0)
        {
            return;
        }
        
        prefabName = bundleName.Remove(index, bundleName.Length - index);
        assetName = bundleName.Remove(0, index + AssetBundleBase.kNoLoadTag.Length);
    }
}
