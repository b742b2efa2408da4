/*
 * Shows a sequence of splash textures over a scaled background and cross-fades between them, then
 * opens the loading screen and asynchronously loads the scene named by bootSceneName. Awake fits
 * the background into the 960x640 reference and converts each entry's screenRect to screen pixels,
 * so it has to run before anything is drawn. OnGUI drives the whole process on each GUI event. It
 * advances screens by time or by tap through TransitionSplash, and once mCurrentScreenIndex
 * reaches the array length it calls TransitionScenes. TransitionScenes hands textures to
 * SharedTextures and LoadingScreen and starts the fade on its first call. On later calls it starts
 * the load once LoadingScreen reports its loading sequence.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Settings for one screen; when a tap arrives, tapPast is checked before tapEnd.
/// </summary>
[System.Serializable]
public class SplashScreenData
{
    public Texture texture;
    /// <summary>
    /// When tapPast is false, a tap skips every remaining screen and goes straight to the scene
    /// transition.
    /// </summary>
    public bool tapEnd = false;
    /// <summary>
    /// Seconds the screen stays up before it advances by itself.
    /// </summary>
    public float displayTime = 4;
    public bool tapPast = true;
    /// <summary>
    /// Uses the same -1 and 0 codes as BootLoader's logo rectangle; Awake replaces it with pixel
    /// coordinates.
    /// </summary>
    public Rect screenRect = new Rect(0,0,Screen.width,Screen.height);
}

public class BootLoaderSplash : MonoBehaviour
{
    public SplashScreenData[] splashScreenArray;
    /// <summary>
    /// Index of the shown screen; a value equal to the array length means all screens are done.
    /// </summary>
    int mCurrentScreenIndex;
    /// <summary>
    /// Time.timeSinceLevelLoad when the current screen or fade began; 0 means it has not been set
    /// yet.
    /// </summary>
    float mLastStartTime;
    const byte FADE_NONE = 0, FADE = 1;
    byte mFadeState = FADE_NONE;
    /// <summary>
    /// Stays -1 until the first transition, so no previous screen is faded out at the start.
    /// </summary>
    int mPrevScreenIndex = -1;
    /// <summary>
    /// Set once the load coroutine has been started, so it is never started twice.
    /// </summary>
    bool isLoadingNewScene = false;
    bool mTransitioningScene;//stops the creation of multiple level load callers
    const string bootSceneName = "Brisk";
    public Texture loadingScreenBackground;
	public Texture loadingBarTexture;
	public Texture loadingBarForgroundTexture;
    public Texture loadingScreenTitle;
    public Texture loadingScreenLeft;
    public Texture loadingScreenRight;
    public float fadeTime = 0.5f;
    public Font loadingScreenFont;
	public Material lightSideAvatarMaerial;
	public Material darkSideAvatarMaterial;
    /// <summary>
    /// Stays zero-sized without a background, which makes splashScale 0 and the tap button empty.
    /// </summary>
    Rect mDisplayRect;
	Rect mScreenRect;

    /// <summary>
    /// A 1x1 black texture stretched over the whole screen behind the background, filling the
    /// letterbox margins.
    /// </summary>
    Texture2D mBGColorTexture;

    public void Awake()
    {
		float textureWidth = 0.0f;
		float textureHeight = 0.0f;
		
		float	baseTextureWidth = 960.0f;
		float	baseTextureHeight = 640.0f;
		
		float scaleWidth = Screen.width / baseTextureWidth;
		float scaleHeight = Screen.height / baseTextureHeight;
		
		mScreenRect = new Rect(0.0f, 0.0f, Screen.width, Screen.height);
		
		// Falls back to the background that BootLoader stored.
		if(loadingScreenBackground == null)
			loadingScreenBackground = SharedTextures.MenuBackgroundTexture;
		
		if(loadingScreenBackground != null)
		{
			textureWidth = loadingScreenBackground.width;
			textureHeight = loadingScreenBackground.height;
			
			if(textureWidth < baseTextureWidth)
				textureWidth = baseTextureWidth;
			
			if(textureHeight < baseTextureHeight)
				textureHeight = baseTextureHeight;
			
			float scale = 0.0f;
			if(scaleHeight < scaleWidth)
				scale = scaleHeight;
			else
				scale = scaleWidth;
			
			textureWidth *= scale;
			textureHeight *= scale;
			
			mDisplayRect = new Rect(
						   (Screen.width * 0.5f) - (textureWidth * 0.5f),
						   (Screen.height - textureHeight) * 0.5f,
						   textureWidth,
						   textureHeight);
			mDisplayRect.x = Mathf.Floor(mDisplayRect.x);
			mDisplayRect.y = Mathf.Floor(mDisplayRect.y);
		}
		
		if(mBGColorTexture == null)
		{
			mBGColorTexture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
			mBGColorTexture.SetPixel(0, 0, Color.black);
			mBGColorTexture.Apply();
		}
		
		// Awake runs before Start's null replacement, so the null check is needed here.
		if(splashScreenArray == null)
			return;
		
		float splashScale = mDisplayRect.height / baseTextureHeight;
		
		int count = splashScreenArray.Length;
		for(int i = 0; i < count; i++)
		{
			SplashScreenData data = splashScreenArray[i];
			// Entries that still lack a texture are skipped and keep their unconverted screenRect.
			if(data.texture == null)
				data.texture = SharedTextures.GameLogoTexture;
			
			if(data.texture == null)
				continue;
			
			float w = data.screenRect.width;
			float h = data.screenRect.height;
			
			float x = data.screenRect.x;
			float y = data.screenRect.y;
			
			// For example, on a 1136x640 screen with a 960x640 background, splashScale is 1. An
			// entry with w = 400 and x = -1 gets x = 480 - 200 = 280, which becomes 368 after
			// mDisplayRect.x (88) is added.
			if(w == -1.0f)
				w = data.texture.width;
			else if(w == 0.0f)
				w = data.texture.width * splashScale;
			else
				w *= splashScale;
			
			if(h == -1.0f)
				h = data.texture.height;
			else if(h == 0.0f)
				h = data.texture.height * splashScale;
			else
				h *= splashScale;
			
			if(x == -1.0f)
				x = (mDisplayRect.width * 0.5f) - (w * 0.5f);
			else
				x *= splashScale;
			
			if(y == -1.0f)
				y = (mDisplayRect.height * 0.5f) - (h * 0.5f);
			else
				y *= splashScale;

			x = Mathf.Floor(x);
			y = Mathf.Floor(y);
				
			// SplashScreenData is a class, so this updates the element stored in the array.
			data.screenRect = new Rect(
				mDisplayRect.x + x,
				mDisplayRect.y + y,
				w,
				h);
		}
    }

    // Use this for initialization
    void Start()
    {
        if (splashScreenArray == null)
            splashScreenArray = new SplashScreenData[0];
    }
	
    /// <summary>
    /// Records the outgoing screen for the cross-fade and resets the timer. The fade also starts
    /// when the index reaches the length, so the last screen fades out.
    /// </summary>
    void TransitionSplash()
    {
        mPrevScreenIndex = mCurrentScreenIndex;
        mCurrentScreenIndex++;
        if (mCurrentScreenIndex <= splashScreenArray.Length)
        {
            mFadeState = FADE;
        }
        mLastStartTime = Time.timeSinceLevelLoad;
    }

    void OnGUI()
    {
        // After the loading screen has been opened, the background and the last splash keep fading
        // against LoadingScreen's level. TransitionScenes is called every frame until the load
        // starts.
        if (mTransitioningScene)
        {
            GUI.color = new Color(1, 1, 1, 1 - LoadingScreen.CurrentFadeLevel());
            if (loadingScreenBackground != null)
            {
                GUI.DrawTexture(mDisplayRect, loadingScreenBackground, ScaleMode.ScaleToFit, true);
            }
            if (splashScreenArray.Length > 0)
                GUI.DrawTexture(splashScreenArray[splashScreenArray.Length - 1].screenRect, splashScreenArray[splashScreenArray.Length - 1].texture);
            TransitionScenes();
        }
        else
        {
            if (mLastStartTime == 0.0f)
                mLastStartTime = Time.timeSinceLevelLoad;
            if (mFadeState == FADE)
            {
                // Fraction of the fade that has elapsed. With fadeTime 0.5, 0.25 s in gives 0.5;
                // the fade ends once this passes 1.
                float myDuration = Time.timeSinceLevelLoad - mLastStartTime;
                if (myDuration != 0.0f)
                    myDuration /= fadeTime;
				
                if (myDuration > 1.0f)
                {
                    mFadeState = FADE_NONE;
                }
				
				if(mBGColorTexture != null)
				{
					GUI.DrawTexture(mScreenRect, mBGColorTexture);
				}
				
                if (loadingScreenBackground != null)
                    GUI.DrawTexture(mDisplayRect, loadingScreenBackground);
				
                // The previous screen fades out with the inverse alpha while the current one fades
                // in.
                if (mPrevScreenIndex != -1)
                {
                    GUI.color = new Color(1, 1, 1, 1 - myDuration);
                    if (mPrevScreenIndex < splashScreenArray.Length)
                    {
                        GUI.DrawTexture(splashScreenArray[mPrevScreenIndex].screenRect, splashScreenArray[mPrevScreenIndex].texture);
                    }
                }
                if (mCurrentScreenIndex < splashScreenArray.Length)
                {
                    GUI.color = new Color(1, 1, 1,myDuration);
                    GUI.DrawTexture(splashScreenArray[mCurrentScreenIndex].screenRect, splashScreenArray[mCurrentScreenIndex].texture);
                }
                else
                {
                    // Past the last screen, the loading screen is opened during this fade instead
                    // of after it.
                    TransitionScenes();
                }
            }
            else
            {
                if ( mCurrentScreenIndex < splashScreenArray.Length)
                {
                    if (splashScreenArray[mCurrentScreenIndex].displayTime <= (Time.timeSinceLevelLoad - mLastStartTime))
                    {
                        TransitionSplash();
                    }
					
					if(mBGColorTexture != null)
					{
						GUI.DrawTexture(mScreenRect, mBGColorTexture);
					}
                }
                else
                {
                    TransitionScenes();
                }

                if (loadingScreenBackground != null)
                    GUI.DrawTexture(mDisplayRect, loadingScreenBackground);
                
                if (mCurrentScreenIndex < splashScreenArray.Length)
                {
                    if (splashScreenArray[mCurrentScreenIndex].texture != null)
                    {
                        GUI.DrawTexture(splashScreenArray[mCurrentScreenIndex].screenRect, splashScreenArray[mCurrentScreenIndex].texture);
                    }
                }
                else if (splashScreenArray.Length > 0)
                {
                    GUI.DrawTexture(splashScreenArray[splashScreenArray.Length - 1].screenRect, splashScreenArray[splashScreenArray.Length - 1].texture);
                }
            }
			
            // A clear colour makes the full-area button invisible while it still takes taps.
            GUI.color = Color.clear;
		
            // A tap in the frame the last screen ends (index at Length) is ignored.
            if (GUI.Button(mDisplayRect, string.Empty ) && mCurrentScreenIndex < splashScreenArray.Length)
            {
                // If neither flag is set, the tap does nothing.
                if (splashScreenArray[mCurrentScreenIndex].tapPast == true)
                {
                    TransitionSplash();
                }
                else if (splashScreenArray[mCurrentScreenIndex].tapEnd == true)
                {
                    // Moving the index to the length lets TransitionScenes proceed.
                    mCurrentScreenIndex = splashScreenArray.Length;//End fade
                    TransitionScenes();
                }
            }			
        }        
    }

    void TransitionScenes()
    {
        // Does nothing until every screen has been shown.
        if (mCurrentScreenIndex >= splashScreenArray.Length)
        {
            // The first call only prepares and fades in the loading screen and then returns; the
            // load starts on a later call.
            if (!mTransitioningScene)
            {
                SharedTextures.DarkSideAvatarTexture = loadingScreenLeft;
                SharedTextures.LightSideAvatarTexture = loadingScreenRight;
				SharedTextures.MenuBackgroundTexture = loadingScreenBackground;
				SharedTextures.LightSideAvatarMaterial = lightSideAvatarMaerial;
				SharedTextures.DarkSideAvatarMaterial = darkSideAvatarMaterial;
                SharedTextures.MenuLoadingTitleTexture = loadingScreenTitle;
				LoadingScreen.SetLoadingTextures(loadingScreenBackground, loadingBarTexture, loadingBarForgroundTexture, loadingScreenLeft, loadingScreenRight, loadingScreenTitle);
				LoadingScreen.SetFont( loadingScreenFont);
                LoadingScreen.OpenLoadingScreenWithFade();
                mTransitioningScene = true;
                return;
            }

			if(isLoadingNewScene)
				return;

			// The load waits until LoadingScreen reports that its loading sequence is running.
			if (LoadingScreen.IsInLoadingSequence())
			{
				isLoadingNewScene = true;
				
				bool found = true;
	
				if(!found)
				{
					Debug.LogError("BootLoader: Error: " + bootSceneName + " was not found");
					return;
				}
		
				StartCoroutine(_loadSceneAsync());
			}
		}
    }
	
	/// <summary>
	/// The coroutine yields until the asynchronous level load completes.
	/// </summary>
	IEnumerator _loadSceneAsync()
   	{
		AsyncOperation async = Application.LoadLevelAsync(bootSceneName);
		
		yield return async;
   	}
}
