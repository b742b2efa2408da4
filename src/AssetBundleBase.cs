/*
 * Component on a bundle's main prefab that tells the asset manager how to handle the bundle at
 * load and lists the assets it contains.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleBase : MonoBehaviour
{
    public const string kNoLoadTag = "_NoLoad_";
    public const string kLowMemory = "LM_";
    
    public enum BundleType
    {
        eNormal,
        eHotSwap,
        eInstantiate,
        eNoLoad,
    }

    public bool lowMemory;
    public BundleType bundleType;
    public List<Object> assets = new List<Object>();
    public string bundleName;
}
