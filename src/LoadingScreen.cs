using UnityEngine;

/// <summary>
/// This class handles the loading screen display.  The constants are sizes in comparisson to a 960x640
/// image base resolution display, all elements will downscale proportionally from this size.  
/// </summary>
public class LoadingScreen : MonoBehaviour
{
	/// <summary>
	/// The color of background.
	/// </summary>
	public Color     mBGColor = Color.black;
	/// <summary>
	/// The color of the blend loading bar. Defaults to Color.Green.
	/// </summary>
	public Color     mBGLoadingBarColor = Color.green;
	
	// The base resolution the artwork is authored for.
	public const float BASE_SIZE_X = 960f;
	/// <summary>
	/// Artwork at 960x640 scales by the smaller of width/960 and height/640; on 1920x1080 that is
	/// min(2, 1.6875) = 1.6875.
	/// </summary>
	public const float BASE_SIZE_Y = 640f;
	
	// This is the possible states set during the loading process.
	private const byte STATE_EXIT = 0;
	/// <summary>
	/// STATE_ENTER fades in and slides the wings, STATE_LOAD pulses the bar until closed,
	/// STATE_EXIT fades out and then destroys the object.
	/// </summary>
	private const byte STATE_ENTER = 1;
	private const byte STATE_LOAD = 2;
	/// <summary>
	/// Loading state, timers and texts are static, shared by the single instance held in
	/// gGameObject.
	/// </summary>
	static byte mLoadingState = STATE_ENTER;
	
	// The state of the animation/fading used during entrance or exit.
	private const byte ANIMATION_NONE = 0;
	private const byte ANIMATION_CROSS_FADE = 1;
	private const byte ANIMATION_FADE = 2;
	/// <summary>
	/// ANIMATION_NONE leaves GUI.color untouched, so the screen appears and disappears without
	/// fading.
	/// </summary>
	static byte mAnimationState = ANIMATION_NONE;
	
	// The have screen transition lengths.
	private const float FADE_TIME = 0.5f;
	private const float CROSS_FADE_TIME = 0.5f;
	private const float FEATURE_ANIMATION_TIME = 0.5f;
	
	/// <summary>
	/// Used for setting the color.
	/// </summary>
	private Texture2D  mBGColorTexture;
	
	/// <summary>
	/// The first time on gui this will equal true, this will be how we init the display view.
	/// </summary>
	private bool      mFirstRun = true;
	
	// Loading State Variables
	/// <summary>
	/// The animation timer. Used for the animations when entering and exiting the loading screen.
	/// </summary>
	static float  mAnimationTimer = 0f;
	
	/// <summary>
	/// The rect of loading bar.
	/// </summary>
	public Rect  mBGLoadingBarRect;
	/// <summary>
	/// The background forground rect.
	/// </summary>
	public Rect   mBGLoadingForgroundRect = new Rect( 0, 0, Screen.width, Screen.height );
	/// <summary>
	/// The background blend rect.
	/// </summary>
	public Rect   mBGLoadingBlendRect;
	
	///Set by external method, defaults to 0.
	static float mPercentLoaded = 0;
	
	/// <summary>
	/// The bgloading background texture.
	/// </summary>
	public Texture     mLoadingBackground = null;
	/// <summary>
	/// The blend loading bar.
	/// </summary>
	public Texture     mBGLoadingBarTexture = null;
	/// <summary>
	/// The bgloading forground texture.
	/// </summary>
	public Texture     mBGLoadingForgroundTexture = null;
	/// <summary>
	/// The loading left wing texture.
	/// </summary>
	public Texture     mLoadingLeft = null;
	/// <summary>
	/// The loading right wing texture.
	/// </summary>
	public Texture     mLoadingRight = null;
	/// <summary>
	/// The loading title texture.
	/// </summary>
	public Texture     mLoadingTitle = null;
	/// <summary>
	/// The location of loading title.
	/// </summary>
	public Rect     mLoadingTitleRect;
	/// <summary>
	/// The last position of loading left wing.
	/// </summary>
	public Rect     mLoadingLeftRect;
	/// <summary>
	/// The last position of loading right wing.
	/// </summary>
	public Rect     mLoadingRightRect;
	
	
	//The actual textures that will be displayed on the screen
	//These are the static items that need to be set in the ingame code
	public static Texture      mBG;
	/// <summary>
	/// These persist across openings; OpenLoadingScreen copies them into each new instance, so null
	/// arguments keep the previous artwork.
	/// </summary>
	public static Texture     mBar;
	public static Texture     mForeground;
	public static Texture     mLeft;
	public static Texture     mRight;
	public static Texture     mTitle;
	public static Font        mFont;
	
	Rect    mDisplayRect;
	Rect    mLoadingStateRect;
	Rect    mLoadingDescriptRect;
	GUIStyle mTextStyle;

	/// <summary>
	/// The begining loading title rect.
	/// </summary>
	static Rect mLoadingTitleRectBegin;
	/// <summary>
	/// The end loading title rect.
	/// </summary>
	static Rect mLoadingTitleRectEnd;
	/// <summary>
	/// The begining loading left wing rect.
	/// </summary>
	static Rect mLoadingLeftRectBegin;
	/// <summary>
	/// The end loading left wing rect.
	/// </summary>
	static Rect mLoadingLeftRectEnd;
	/// <summary>
	/// The begining loading right wing rect.
	/// </summary>
	static Rect mLoadingRightRectBegin;
	/// <summary>
	/// The end loading right wing rect.
	/// </summary>
	static Rect mLoadingRightRectEnd;

	bool        mIsSideBar = false;
	
	bool        IsLoadingAnimation = false;
	
	/// <summary>
	/// 0 means not started; the first frame of the wing animation stores the real time here.
	/// </summary>
	public static float mAnimateFeatureTimer = 0;
	static string mLoadingStateText = string.Empty;
	static string mLoadingDescText = string.Empty;

	private static GameObject gGameObject = null;
	
	/// <summary>
	/// Starts at 1 so the pulse immediately reaches its bright end; the entering state sets it past
	/// 1 for the same reason.
	/// </summary>
	float       mLastFadeTime = 1.0f;
	bool        mCycleOut = false;
	
	
	/// <summary>
	/// Sets the percent loaded.
	/// </summary>
	/// <param name='per'>
	/// Per.
	/// </param>
	public static void SetPercentLoaded( float per )
	{
		mPercentLoaded = per;
	}
	
	
	/// <summary>
	/// Opens the loading screen. Will default to previous settings.
	/// </summary>
	public static void OpenLoadingScreen()
	{
		OpenLoadingScreen( null, null, null, null, null, null );
	}
	
	/// <summary>
	/// Text is laid out in a 1280x800 space and shrunk for smaller screens, never enlarged.
	/// </summary>
	static float maxScreenWidth = 1280;
	static float maxScreenHeight = 800;
	
	public static void SetLoadingTextures( Texture bg, Texture bar, Texture forground,
		Texture left, Texture right, Texture title )
	{
		if ( bg != null )
		{
			mBG = bg;
		}
		
		if ( bar != null )
		{
			mBar = bar;
		}
		
		if ( forground != null )
		{
			mForeground = forground;
		}
		
		if ( right != null )
		{
			mRight = right;
		}
		
		if ( left != null )
		{
			mLeft = left;
		}
		
		if ( title != null )
		{
			mTitle = title;
		}
	
		
	}
	
	public static void SetFont( Font font )
	{
		if ( font != null )
		{
			mFont = font;
		}
	}
	
	
	/// <summary>
	/// Opens the loading screen.  Use null if there is something you don't want to change (null out left
	/// and right, then each time they will go back to what they were before.
	/// </summary>
	public static void OpenLoadingScreen( Texture bg, Texture bar, Texture forground, 
		Texture left, Texture right, Texture title )
	{
		// Only one loading screen exists; a second call while open changes nothing, including the
		// passed textures.
		if ( gGameObject == null )
		{
			mPercentLoaded = 0;
			gGameObject = new GameObject( "Loading Screen" );
			LoadingScreen script = gGameObject.AddComponent<LoadingScreen>();
		
			// Kept across scene loads so it can cover the change of scene.
			GameObject.DontDestroyOnLoad( gGameObject );
		
			SetLoadingTextures( bg, bar, forground, left, right, title );
		
			script.mLoadingBackground = mBG;
			script.mBGLoadingBarTexture = mBar;
			script.mBGLoadingForgroundTexture = mForeground;
			script.mLoadingLeft = mLeft;
			script.mLoadingRight = mRight;
			script.mLoadingTitle = mTitle;
		
			mLoadingStateText = string.Empty;
			mLoadingDescText = string.Empty;
		
			mLoadingState = STATE_ENTER;
			mAnimationState = ANIMATION_NONE;
		}
	}
	
	
	/// <summary>
	/// Opens with a fade in animation.
	/// </summary>
	public static void OpenLoadingScreenWithFade()
	{
		OpenLoadingScreen();
		// Set after OpenLoadingScreen, which resets the animation to none; reversing the order
		// loses the fade.
		mAnimationState = ANIMATION_FADE;
	}
	
	
	/// <summary>
	/// Opens with a cross fade animation.  Note: the target rendering must already initialized.
	/// </summary>
	public static void OpenLoadingScreenWithCrossFade()
	{
		OpenLoadingScreen();
		mAnimationState = ANIMATION_CROSS_FADE;
	}
	
	
	/// <summary>
	/// Closes the loading screen with a fade off animation.
	/// </summary>
	public static void CloseLoadingScreenWithFadeAnimation()
	{
		// 0 tells OnGUI to restart the fade timer from the current real time on its next call.
		mAnimationTimer = 0f;
		mLoadingState = STATE_EXIT;
		mAnimationState = ANIMATION_FADE;
	}
	
	
	/// <summary>
	/// Closes the loading screen with a cross fade animation.  Caution: Make sure the new rendering is up
	/// before using this animation.
	/// </summary>
	public static void CloseLoadingScreenWithCrossFadeAnimation()
	{
		mAnimationTimer = 0f;
		mLoadingState = STATE_EXIT;
		mAnimationState = ANIMATION_CROSS_FADE;
	}
	
	
	/// <summary>
	/// Closes the loading screen.
	/// </summary>
	public static void CloseLoadingScreen()
	{
		if ( gGameObject != null )
		{
			// Destroy takes effect at the end of the frame; gGameObject is cleared at once so
			// IsLoadingScreenUp reports false immediately.
			Destroy( gGameObject );
			gGameObject = null;
		}
	}

	
	/// <summary>
	/// Determines whether the loading screen up.
	/// </summary>
	/// <returns>
	/// <c>true</c> if the loading screen is up; otherwise, <c>false</c>.
	/// </returns>
	public static bool IsLoadingScreenUp()
	{
		if ( gGameObject == null )
		{
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	public void Awake()
	{
		// Also registers instances added by hand, not only those made by OpenLoadingScreen.
		gGameObject = gameObject;
		
		if ( mBGColorTexture == null )
		{
			mBGColorTexture = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
			mBGColorTexture.SetPixel( 0, 0, mBGColor );
			mBGColorTexture.Apply();
		}
	}
	
	/// <summary>
	/// Releases the textures made at runtime: the colour fill and the default bar.
	/// </summary>
	public void OnDestroy()
	{
		Destroy( mBGColorTexture );
		if ( mBGLoadingBarTexture != mBar )
		{
			Destroy( mBGLoadingBarTexture );
		}
	}
		
	//NOTE: Don't put any constants or anything in this, might not be reset when then the scene get reloaded.
	//Add them to the init so it gets reset.
	
	/// <summary>
	/// Called on first run. Will set the size of the loading background.
	/// </summary>
	public void OnFirstRun()
	{
		// Runs at the first OnGUI rather than in Awake, so Screen sizes are read when the screen
		// is drawn.
		if ( mFirstRun )
		{
			Camera.main.clearFlags = CameraClearFlags.Skybox;
			if ( mLoadingBackground != null )
			{
				//NOTE: this maintains the aspect ratio of the background image
				//and scales it to fit the screen.
				
				float BaseSizeX = BASE_SIZE_X;
				float BaseSizeY = BASE_SIZE_Y;
				
				float x = 0;
				float y = 0;
				float widthscale = Screen.width / BaseSizeX;
				float heightscale = Screen.height / BaseSizeY;
				
				float scaletouse = 0;
				
				x = mLoadingBackground.width;
				y = mLoadingBackground.height;
				
				// Backgrounds smaller than the base size are scaled as if they were the base size,
				// so the image always covers at least the scaled base area.
				if ( x < BaseSizeX )
				{
					x = BaseSizeX;
				}
				
				if ( y < BaseSizeY )
				{
					y = BaseSizeY;
				}
				
				if ( heightscale < widthscale )
				{
					scaletouse = heightscale;
				}
				else
				{
					scaletouse = widthscale;
				}
				
				x *= scaletouse;
				y *= scaletouse;
				
				mDisplayRect = new Rect( Screen.width * 0.5f - x * 0.5f, 
				(Screen.height - y) * 0.5f, x, y);
				
				if ( mLoadingLeft != null )
				{
					x = mLoadingLeft.width;
					y = mLoadingLeft.height;
				
					// Wings scale by display height over 640; with a 1080-tall display rect a
					// 100x200 wing becomes 168.75x337.5.
					x *= mDisplayRect.height / BaseSizeY;
					y *= mDisplayRect.height / BaseSizeY;
				
					// Left wing starts just off the left edge of the display rect and slides in to
					// touch it, aligned to the bottom.
					mLoadingLeftRectBegin = new Rect( mDisplayRect.x - x, 
						mDisplayRect.y + (mDisplayRect.height - y), x, y );
				
					mLoadingLeftRectEnd = new Rect( mDisplayRect.x, 
						mDisplayRect.y + (mDisplayRect.height - y), x, y );
				}
			
				if ( mLoadingRight != null )
				{
					x = mLoadingRight.width;
					y = mLoadingRight.height;
				
					x *= mDisplayRect.height / BaseSizeY;
					y *= mDisplayRect.height / BaseSizeY;
				
					mLoadingRightRectBegin = new Rect( mDisplayRect.x + mDisplayRect.width, 
						mDisplayRect.y + (mDisplayRect.height - y), x, y );
				
					mLoadingRightRectEnd = new Rect( mDisplayRect.x + (mDisplayRect.width - x), 
						mDisplayRect.y + (mDisplayRect.height - y), x, y );
				}

				if ( mLoadingTitle != null )
				{
					x = mLoadingTitle.width;
					y = mLoadingTitle.height;
					
					// The title scales by the width ratio alone and keeps the same begin and end
					// rects, so it does not move.
					x *= widthscale;
					y *= widthscale;
					
					mLoadingTitleRect = new Rect( mDisplayRect.x + (mDisplayRect.width - x) * 0.5f, 
						mDisplayRect.y, x, y );
					
					mLoadingTitleRectBegin = mLoadingTitleRect;
					mLoadingTitleRectEnd = mLoadingTitleRect;
				}
			
				// The foreground's centre sits at half the width and 65% of the height of the
				// display rect; with no foreground texture the rect is empty.
				x = mBGLoadingForgroundTexture != null ? mBGLoadingForgroundTexture.width : 0;
				y = mBGLoadingForgroundTexture != null ? mBGLoadingForgroundTexture.height : 0;
				
				float tx = (mDisplayRect.width * 0.5f);
				float ty = (mDisplayRect.height * 0.65f);
				
				x *= scaletouse;
				y *= scaletouse;
				
				mBGLoadingForgroundRect = new Rect( mDisplayRect.x + (tx - x * 0.5f),
				mDisplayRect.y + (ty - y * 0.5f), x, y);
			
				// The bar rect is relative to the blend group drawn in OnGUI, hence the zero
				// origin.
				mBGLoadingBarRect = new Rect( mBGLoadingForgroundRect );
				mBGLoadingBarRect.x = 0;
				mBGLoadingBarRect.y = 0;

				mBGLoadingBlendRect = new Rect( mBGLoadingForgroundRect ); 
			}
			else
			{
				// With no background, only a thin bar along the right screen edge shows progress.
				mIsSideBar = true;
				mDisplayRect = new Rect( 0, 0, Screen.width, Screen.height );
			}

			if ( mBGLoadingBarTexture == null )
			{
				mBGLoadingBarTexture = new Texture2D( 1, 1, TextureFormat.ARGB32, false );
				( (Texture2D)mBGLoadingBarTexture ).SetPixel( 0, 0, mBGLoadingBarColor );
				( (Texture2D)mBGLoadingBarTexture ).Apply();
			}
			
			mFirstRun = false;
			mAnimationTimer = 0f;
			
			mLoadingLeftRect = mLoadingLeftRectBegin;
			mLoadingRightRect = mLoadingRightRectBegin;
			mLoadingTitleRect = mLoadingTitleRectBegin;

			float maxHeight = Mathf.Clamp01( Screen.height / maxScreenHeight );
			mLoadingStateRect = new Rect( mDisplayRect.x + (mDisplayRect.width - maxScreenWidth) * 0.5f, 
				mBGLoadingForgroundRect.y + mBGLoadingForgroundRect.height,  maxScreenWidth, 26 * maxHeight );
			
			// Text rows are never shorter than 26 pixels; the description row sits directly below
			// the state row.
			if ( mLoadingStateRect.height < 26 )
			{
				mLoadingStateRect.height = 26;
			}

			mLoadingDescriptRect = new Rect( mLoadingStateRect );
			mLoadingDescriptRect.y += mLoadingDescriptRect.height;
		}
		
		mTextStyle = new GUIStyle();
		mTextStyle.normal.textColor = Color.white;

		if ( mFont != null )
		{
			mTextStyle.font = mFont;
		}
		
		mTextStyle.alignment = TextAnchor.MiddleCenter;
		
	}
	
	
	/// <summary>
	/// Sets the state text.  Call in Awake.  There is no need to call every frame.
	/// </summary>
	/// <param name='state'>
	/// State.
	/// </param>
	/// <param name='description'>
	/// Description.
	/// </param>
	public static void SetStateText( string state, string description )
	{
		mLoadingStateText = state;
		if ( description != null )
		{
			mLoadingDescText = description;
		}
	}
	
	/// <summary>
	/// Determines whether this instance is in loading sequence. Use this in a while for the ongui 
	/// to determine if the loading screen is done with it's 
	/// sequence.  Example:
	///     while ( IsInLoadingSequence() )
	///   		yield return null; //wait for the next frame.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is in loading sequence; otherwise, <c>false</c>.
	/// </returns>
	public static bool IsInLoadingSequence()
	{
		return mLoadingState == STATE_LOAD;
	}
	
	/// <summary>
	/// Determines whether this instance is in the starting sequence (fading in).
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is in starting sequence; otherwise, <c>false</c>.
	/// </returns>
	public static bool IsInStartingSequence()
	{
		return mLoadingState == STATE_ENTER;
	}
	
	/// <summary>
	/// Determines whether this instance is in exiting sequence (fading out).
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is in exiting sequence; otherwise, <c>false</c>.
	/// </returns>
	public static bool IsInExitingSequence()
	{
		return mLoadingState == STATE_EXIT;
	}
	
	/// <summary>
	/// Gets the current fade level primarily for internal use.
	/// </summary>
	/// <returns>
	/// The fade level (0f - 1f).
	/// </returns>
	public static float CurrentFadeLevel()
	{
		// Only meaningful while a fade is running; it grows past 1 and is not clamped here.
		float time = Time.realtimeSinceStartup - mAnimationTimer;
		if ( time == 0.0f )
		return 0.0f;
	
		return time / FADE_TIME;
	}
	
	/// <summary>
	/// Raises the GUI event. This does all the rendering and animation updates.
	/// </summary>
	public void OnGUI()
	{
		OnFirstRun();
		
		Color fadeColor = GUI.color;
		Color blendColor = GUI.color;
		
		//Exiting Screen.
		if ( mLoadingState == STATE_EXIT )
		{
			// A zero timer means the fade has not started, so the first frame of each phase stamps
			// the start time.
			if ( mAnimationTimer == 0f )
			{
				mAnimationTimer = Time.realtimeSinceStartup;
			}
			
			float cTime = Time.realtimeSinceStartup - mAnimationTimer;
			cTime /= FADE_TIME;
			// Past FADE_TIME the screen is destroyed, but this frame still draws with alpha
			// clamped to fully faded.
			if ( cTime > 1 )
			{
				CloseLoadingScreen();
				cTime = 1.0f;
			}
			
			if ( mAnimationState == ANIMATION_FADE )
			{
				// Plain fade lets everything behind show through; cross fade draws later GUI with
				// the opposite alpha.
				fadeColor = new Color ( 1, 1, 1, 1.0f - cTime );
				blendColor = new Color ( 1, 1, 1, 0 );
			}
			else if ( mAnimationState == ANIMATION_CROSS_FADE )
			{
				fadeColor = new Color ( 1, 1, 1, 1.0f - cTime );
				blendColor = new Color ( 1, 1, 1, cTime );
			}
		}
		
		//Starting Screen.
		else if ( mLoadingState == STATE_ENTER )
		{
			if ( !IsLoadingAnimation )
			{
				if ( mAnimationTimer == 0f )
				{
					mAnimationTimer = Time.realtimeSinceStartup;
				}
				
				mLoadingLeftRect = mLoadingLeftRectBegin;
				mLoadingRightRect = mLoadingRightRectBegin;
				mLoadingTitleRect = mLoadingTitleRectBegin;
			
				float cTime = Time.realtimeSinceStartup - mAnimationTimer;
				cTime /= FADE_TIME;
				// At the end of the fade-in the wing slide begins and the wings start being drawn.
				if ( cTime > 1 )
				{
					IsLoadingAnimation = true;
					cTime = 0;
					mAnimateFeatureTimer = 0;
				}
				
				if ( mAnimationState == ANIMATION_FADE )
				{
					fadeColor = new Color( 1, 1, 1, cTime );
					blendColor = new Color ( 1, 1, 1, 0 );
				}
				else if ( mAnimationState == ANIMATION_CROSS_FADE )
				{
					fadeColor = new Color( 1, 1, 1, cTime );
					blendColor = new Color ( 1, 1, 1, 1.0f - cTime );
				}
			}
			else
			{
				if ( mAnimationState == ANIMATION_FADE )
				{
					fadeColor = new Color ( 1, 1, 1, 1.0f );
					blendColor = new Color ( 1, 1, 1, 0 );
				}
				else if ( mAnimationState == ANIMATION_CROSS_FADE )
				{
					fadeColor = new Color ( 1, 1, 1, 1.0f );
					blendColor = new Color ( 1, 1, 1, 0 );
				}
				
				
				if ( mAnimateFeatureTimer == 0f )
				{
					mAnimateFeatureTimer = Time.realtimeSinceStartup;
				}
				
				float cTime = Time.realtimeSinceStartup - mAnimateFeatureTimer;

				if ( cTime > FEATURE_ANIMATION_TIME )
				{
					mLoadingState = STATE_LOAD;
					mAnimateFeatureTimer = 0;
	
					// Starting above 1 makes the first loading frame take the bright branch of the
					// pulse.
					mLastFadeTime = 1.0f + Time.realtimeSinceStartup;
					mLoadingLeftRect = mLoadingLeftRectEnd;
					mLoadingRightRect = mLoadingRightRectEnd;
					mLoadingTitleRect = mLoadingTitleRectEnd;
				}
				else
				{
					if ( cTime != 0 )
					{
						cTime /= FEATURE_ANIMATION_TIME;
					}
					
					if ( mLoadingLeftRectBegin.x != mLoadingLeftRectEnd.x )
					{
						// Positions are floored to whole pixels; cTime runs 0 to 1 over
						// FEATURE_ANIMATION_TIME.
						mLoadingLeftRect.x = Mathf.Floor( mLoadingLeftRectBegin.x + (mLoadingLeftRectEnd.x - mLoadingLeftRectBegin.x ) * cTime );
					}
					
					if ( mLoadingLeftRectBegin.y != mLoadingLeftRectEnd.y )
					{
						mLoadingLeftRect.y = Mathf.Floor( mLoadingLeftRectBegin.y + (mLoadingLeftRectEnd.y - mLoadingLeftRectBegin.y ) * cTime );
					}
					
					if ( mLoadingLeftRectBegin.width != mLoadingLeftRectEnd.width )
					{
						mLoadingLeftRect.width = Mathf.Floor( mLoadingLeftRectBegin.width + ( mLoadingLeftRectEnd.width - mLoadingLeftRectBegin.width ) * cTime );
					}
					
					if ( mLoadingLeftRectBegin.height != mLoadingLeftRectEnd.height )
					{
						mLoadingLeftRect.height = Mathf.Floor( mLoadingLeftRectBegin.height + ( mLoadingLeftRectEnd.height - mLoadingLeftRectBegin.height ) * cTime );
					}
					
					if ( mLoadingRightRectBegin.x != mLoadingRightRectEnd.x )
					{
						mLoadingRightRect.x = Mathf.Floor( mLoadingRightRectBegin.x + (mLoadingRightRectEnd.x - mLoadingRightRectBegin.x ) * cTime );
					}
					
					if ( mLoadingRightRectBegin.y != mLoadingRightRectEnd.y )
					{
						mLoadingRightRect.y = Mathf.Floor( mLoadingRightRectBegin.y + (mLoadingRightRectEnd.y - mLoadingRightRectBegin.y ) * cTime );
					}
					
					if ( mLoadingRightRectBegin.width != mLoadingRightRectEnd.width )
					{
						mLoadingRightRect.width = Mathf.Floor( mLoadingRightRectBegin.width + ( mLoadingRightRectEnd.width - mLoadingRightRectBegin.width ) * cTime );
					}
					
					if ( mLoadingRightRectBegin.width != mLoadingRightRectEnd.width )
					{
						mLoadingRightRect.height = Mathf.Floor( mLoadingRightRectBegin.height + ( mLoadingRightRectEnd.height - mLoadingRightRectBegin.height ) * cTime );
					}
					
					
					if ( mLoadingTitleRectBegin.x != mLoadingTitleRectEnd.x )
					{
						mLoadingTitleRect.x = Mathf.Floor( mLoadingTitleRectBegin.x +
							(mLoadingTitleRectEnd.x - mLoadingTitleRectBegin.x ) * cTime );
					}
					
					if ( mLoadingTitleRectBegin.y != mLoadingTitleRectEnd.y )
					{
						mLoadingTitleRect.y = Mathf.Floor( mLoadingTitleRectBegin.y +
							(mLoadingTitleRectEnd.y - mLoadingTitleRectBegin.y ) * cTime );
					}
					
					if ( mLoadingTitleRectBegin.width != mLoadingTitleRectEnd.width )
					{
						mLoadingTitleRect.width = Mathf.Floor( mLoadingTitleRectBegin.width +
							( mLoadingTitleRectEnd.width - mLoadingTitleRectBegin.width ) * cTime );
					}
					
					if ( mLoadingTitleRectBegin.height != mLoadingTitleRectEnd.height )
					{
						mLoadingTitleRect.height = Mathf.Floor( mLoadingTitleRectBegin.height +
							(mLoadingTitleRectEnd.height - mLoadingTitleRectBegin.height ) * cTime );
					}
				}
			}
		}

		if ( mBGColorTexture != null )
		{
			GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), mBGColorTexture );
		}
		
		//Background Image
		if ( mLoadingBackground != null )
		{
			GUI.DrawTexture( mDisplayRect, mLoadingBackground );
		}
		
		
		Color animateColor = fadeColor;
		
		// While loading, bar and foreground pulse in alpha between 0.5 and 1; at CROSS_FADE_TIME
		// 0.5 each half cycle lasts about 2 seconds.
		if ( mLoadingState == STATE_LOAD )
		{
			mLastFadeTime += Time.deltaTime * CROSS_FADE_TIME;
			
			float lightLevel;
			
			if ( mCycleOut )
			{
				if ( mLastFadeTime > 1.0f )
				{
					lightLevel = 0.5f;
					mLastFadeTime = 0;
					mCycleOut = false;
				}
				else
				{
					lightLevel = 0.5f + 0.5f * ( 1.0f - mLastFadeTime );
				}
			}
			else
			{
				if ( mLastFadeTime > 1.0f )
				{
					lightLevel = 1.0f;
					mLastFadeTime = 0;
					mCycleOut = true;
				}
				else
				{
					lightLevel = 0.5f + 0.5f * mLastFadeTime;
				}
			}
			
			animateColor.a = lightLevel;
		}
		
		GUI.color = fadeColor;
		
		if ( mIsSideBar )
		{
			//Loading Bar
			if ( mBGLoadingBarTexture != null )
			{
				// Grows upward from the bottom, 2% of screen width wide; mPercentLoaded is
				// expected in 0..1.
				GUI.DrawTexture( new Rect( Screen.width - Screen.width * 0.02f, 
					Screen.height - Screen.height * mPercentLoaded, Screen.width * 0.02f, Screen.height * mPercentLoaded ), mBGLoadingBarTexture );
			}
		}
		else
		{
			GUI.color = animateColor;
			
			if ( mBGLoadingBarTexture != null )
			{
				// The blend group is the lower mPercentLoaded share of the foreground rect; the
				// bar is offset upward inside it so it clips to that share.
				mBGLoadingBlendRect.height = mBGLoadingForgroundRect.height * mPercentLoaded;
				mBGLoadingBlendRect.y = mBGLoadingForgroundRect.y + mBGLoadingForgroundRect.height - mBGLoadingBlendRect.height;
			
				mBGLoadingBarRect.y = mBGLoadingForgroundRect.y - mBGLoadingBlendRect.y;
				
				GUI.BeginGroup( mBGLoadingBlendRect );
				GUI.DrawTexture( mBGLoadingBarRect, mBGLoadingBarTexture );
				GUI.EndGroup();
			}
			
			if ( mBGLoadingForgroundTexture != null )
			{
				GUI.DrawTexture( mBGLoadingForgroundRect, mBGLoadingForgroundTexture );
			}
			
			GUI.color = fadeColor;
		}
		
		//Title Bar
		if ( mLoadingTitle != null )
		{
			GUI.DrawTexture( mLoadingTitleRect, mLoadingTitle );
		}
		
		//Wings
		if ( IsLoadingAnimation )
		{
			if ( mLoadingLeft != null )
			{
				GUI.DrawTexture( mLoadingLeftRect, mLoadingLeft );
			}
		
			if ( mLoadingRight != null )
			{
				GUI.DrawTexture( mLoadingRightRect, mLoadingRight );
			}
		}
		
		float s = Mathf.Clamp01( Screen.width / maxScreenWidth );
		float ht = Mathf.Clamp01( Screen.height / maxScreenHeight );
		
		Matrix4x4 mo = GUI.matrix;
		
	    // Scales text about the screen centre by the clamped ratios to the 1280x800 layout.
	    GUI.matrix =
	    Matrix4x4.TRS
	    (
	    new Vector3((Screen.width - (Screen.width * s)) * 0.5f,
			(Screen.height - (Screen.height * ht)) * 0.5f, 0),
	    Quaternion.identity, new Vector3(s, ht, 1)
	    );
		
		//State and description
		if ( mLoadingStateText != null )
		{
			float ypos = mLoadingStateRect.y;
			// Shifts the row down by y*(1-ht) to offset the vertical scaling, then restores y so
			// the shift does not build up across frames.
			mLoadingStateRect.y += mLoadingStateRect.y - mLoadingStateRect.y * ht;
			GUI.Label( mLoadingStateRect, mLoadingStateText, mTextStyle );
			mLoadingStateRect.y = ypos;
		}
		
		if ( mLoadingDescText != null )
		{
			float ypos = mLoadingDescriptRect.y;
			mLoadingDescriptRect.y += mLoadingDescriptRect.y - mLoadingDescriptRect.y * ht;
			GUI.Label( mLoadingDescriptRect, mLoadingDescText, mTextStyle );
			mLoadingDescriptRect.y = ypos;
		}
		
		GUI.matrix = mo;
		
		// Leaves the blend alpha on GUI.color for GUI drawn after this in the frame.
		GUI.color = blendColor;
	}
}
