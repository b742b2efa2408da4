/*
 * Swaps the texture of one background object through static methods, so callers need no reference
 * to the component. Start records the object and the texture names indexed in the Backgrounds
 * bundle. Index calls wrap around that list. A texture that is not ready is requested
 * asynchronously, and further requests are refused until OnTextureLoaded clears the pending flag.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class BGSwapper : MonoBehaviour
{
    private const string kBackgroundBundle = "Backgrounds";
    private static GameObject bg;
    private static List<string> texList;
    private static bool bLoadPending = false;
    /// <summary>
    /// -1 before any texture is set, so NextTexture first lands on index 0 and PrevTexture on the
    /// last index.
    /// </summary>
    private static int currentIndex = -1;
    void Start()
    {
        BGSwapper.bg = gameObject;
        BGSwapper.texList = AssetManager.Instance.IndexBundle(BGSwapper.kBackgroundBundle);
    }
    private static void OnTextureLoaded(UnityEngine.Object obj)
    {
        BGSwapper.bLoadPending = false;
        Texture t = obj as Texture;
        if (t!=null)
        {
            BGSwapper.SetTexture(t);
        }
        else
        {
            Debug.LogWarning("BGSwapper failed to load texture");
        }
    }
    public static bool IsTextureLoadPending()
    {
        return bLoadPending;
    }
    public static void SetTexture(Texture newTex)
    {
        if (BGSwapper.bg == null || newTex == null)
        {
            return;
        }
        // The shared material is changed, so every renderer that uses it shows the new texture.
        Material m = BGSwapper.bg.renderer.sharedMaterial;
        m.mainTexture = newTex;
    }
    /// <summary>
    /// Returns true both when the texture was applied at once and when a load was started. It
    /// returns false when a load is already pending, the name is null or no background is
    /// registered.
    /// </summary>
    private static bool SetTexture(string texName)
    {
        if (BGSwapper.bLoadPending)
        {
            return false;
        }

        if (texName==null)
        {
            return false;
        }

        if (BGSwapper.bg==null)
        {
            return false;
        }
        Texture tex = AssetManager.Instance.LoadAsset(kBackgroundBundle, texName, new AssetManager.OnLoadedCallback(OnTextureLoaded)) as Texture;
        if (tex!=null)
        {
            SetTexture(tex);
        }
        else
        {
            bLoadPending = true;
        }
        return true;
    }
    public static void SetTextureByIndex(int i)
    {
        if (BGSwapper.texList==null || BGSwapper.texList.Count==0)
        {
            Debug.LogWarning("BGSwapper: Texture list is empty :(");
            return;
        }

        // Out-of-range indices jump to the other end rather than taking a modulo. With 5 textures,
        // -1 becomes 4, and both 5 and 7 become 0.
        if (i<0)
        {
            i = BGSwapper.texList.Count - 1;
        }
        else if (i>=BGSwapper.texList.Count)
        {
            i = 0;
        }

        if (SetTexture(BGSwapper.texList[i]) == true)
        {
            // The index is updated whenever the request was accepted, even if the texture is still
            // loading.
            BGSwapper.currentIndex = i;
        }
    }
    public static void NextTexture()
    {
        SetTextureByIndex(BGSwapper.currentIndex+1);
    }
    public static void PrevTexture()
    {
        SetTextureByIndex(BGSwapper.currentIndex - 1);
    }
	
	public static void UpdateGameBackground()
	{
       SetRandomBackground();
	}
	
	private static void SetRandomBackground()
	{
		// The integer overload excludes its upper bound, so with 6 textures this picks an index
		// from 1 to 4.
		int randNumber = UnityEngine.Random.Range(1, BGSwapper.texList.Count-1);
		SetTextureByIndex(randNumber);
	}
	
	public static void BGActive(bool inActive)
	{
        if (BGSwapper.bg == null)
        {
            return;
        }
        bg.active = inActive;		
	}
}
