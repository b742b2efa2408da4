/*
 * Shows a boot screen, a background scaled from a 960x640 reference with a logo placed relative to
 * it, and then loads the scene named by bootSceneName. Start publishes both textures to
 * SharedTextures and computes the draw rectangles once. Update registers the device identifier
 * with ODT_Tools a single time and starts the asynchronous load. OnGUI draws from the rectangles
 * that Start produced.
 */
using UnityEngine;
using System.Collections;

using ICSharpCode.SharpZipLib.Zip;
using System.Collections.Generic;

public class BootLoader : MonoBehaviour
{
	/// <summary>
	/// Set after the first pass through Update so that registration and loading run only once.
	/// </summary>
	private bool bootSceneLoading = false;

	public Texture bootBackground;
	public Texture bootLogoTexture;
	
	public string bootSceneName = string.Empty;
	
	//
	// Must Maintain relative Scaling from 960x640
	
	public Rect relativeLogoRect;
	/// <summary>
	/// Logo rectangle in screen pixels, offset from the top-left corner of bootDisplayRect.
	/// </summary>
	Rect bootLogoRect;
	
	Rect bootDisplayRect;
	
	Rect screenRect;
	
	void Start()
	{
		SharedTextures.MenuBackgroundTexture = bootBackground;
		SharedTextures.GameLogoTexture = bootLogoTexture;
		
		Screen.sleepTimeout = 0.0f;
		
		Camera.main.clearFlags = CameraClearFlags.SolidColor;
		Camera.main.backgroundColor = Color.black;
		
		float textureWidth = 0.0f;
		float textureHeight = 0.0f;
		
		float baseTextureWidth = 960.0f;
		float baseTextureHeight = 640.0f;
		
		float scaleWidth = Screen.width / baseTextureWidth;
		float scaleHeight = Screen.height / baseTextureHeight;
		
		if(bootBackground != null)
		{
			textureWidth = bootBackground.width;
			textureHeight = bootBackground.height;
			
			// Textures smaller than 960x640 are treated as 960x640 before scaling.
			if(textureWidth < baseTextureWidth)
				textureWidth = baseTextureWidth;
			
			if(textureHeight < baseTextureHeight)
				textureHeight = baseTextureHeight;
			
			// The smaller factor is used so the whole background fits. On a 1136x640 screen the
			// factors are 1.183 and 1.0, so a 960x640 background stays 960x640 and is centred at x
			// = 88.
			float scale = 0.0f;
			if(scaleHeight < scaleWidth)
				scale = scaleHeight;
			else
				scale = scaleWidth;
			
			textureWidth *= scale;
			textureHeight *= scale;
			
			bootDisplayRect = new Rect(
						   (Screen.width * 0.5f) - (textureWidth * 0.5f),
						   (Screen.height - textureHeight) * 0.5f,
						   textureWidth,
						   textureHeight);
			bootDisplayRect.x = Mathf.FloorToInt(bootDisplayRect.x);
			bootDisplayRect.y = Mathf.FloorToInt(bootDisplayRect.y);
		}
		
		if(bootLogoTexture == null)
			return;
		
		// If bootBackground is null, bootDisplayRect keeps its zero default and logoScale is 0.
		float logoScale = bootDisplayRect.height / baseTextureHeight;
		
		float w = relativeLogoRect.width;
		float h = relativeLogoRect.height;
		
		float x = relativeLogoRect.x;
		float y = relativeLogoRect.y;
		
		// In relativeLogoRect, -1 means native texture pixels, 0 means texture size times
		// logoScale, and any other value is in reference units. For x and y, -1 centres the logo
		// inside the background.
		if(w == -1.0f)
			w = bootLogoTexture.width;
		else if(w == 0.0f)
			w = bootLogoTexture.width * logoScale;
		else
			w *= logoScale;
		
		if(h == -1.0f)
			h = bootLogoTexture.height;
		else if(h == 0.0f)
			h = bootLogoTexture.height * logoScale;
		else
			h *= logoScale;
		
		if(x == -1.0f)
			x = (bootDisplayRect.width * 0.5f) - (w * 0.5f);
		else
			x *= logoScale;
		
		if(y == -1.0f)
			y = (bootDisplayRect.height * 0.5f) - (h * 0.5f);
		else
			y *= logoScale;

		x = Mathf.Floor(x);
		y = Mathf.Floor(y);
			
		bootLogoRect = new Rect(
			bootDisplayRect.x + x,
			bootDisplayRect.y + y,
			w,
			h);
	}
	
	void Update()
	{
		// An empty name leaves the boot screen up and loads nothing.
		if(bootSceneName == null || bootSceneName == string.Empty)
			return;
		
		if(!bootSceneLoading)
		{
			//
			// Must set our verification token before then pulling out the unique device id to form a proper request
			//
			bool found = true;
			
			// The token must be set before the device id is added.
			ODT_Tools.InitWithToken("ODT_TOKEN_PLACEHOLDER");
			
			string id = SystemInfo.deviceUniqueIdentifier;
			ODT_Tools.AddCustomEnvironmentInformation("unique_id", id);
		
			if(!found)
			{
				Debug.LogError("BootLoader: Error: " + bootSceneName + " was not found");
			}
			else
			{
				StartCoroutine(_loadSceneAsync());
			}
			
			bootSceneLoading = true;
		}
	}

	IEnumerator _loadSceneAsync()
   	{
		AsyncOperation async = Application.LoadLevelAsync(bootSceneName);
		
		yield return async;
   	}

	public void OnGUI()
	{
		// The logo is drawn only when a background is also set.
		if(bootBackground == null)
			return;
		
		GUI.DrawTexture(bootDisplayRect, bootBackground);
		
		if(bootLogoTexture == null)
			return;

		GUI.DrawTexture(bootLogoRect, bootLogoTexture);
	}
}
