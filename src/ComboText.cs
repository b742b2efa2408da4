/*
 * Shows a combo label and a multiplier label, either or both, over a world position kept inside
 * the screen, then animates them by real time. The phases are an eased grow-and-fade-in, a hold,
 * and an eased fade-out that can fly the label to a HUD element. Prepare resets the clock and
 * flags, places the label, and calls EnableText, which also turns Update on. When the out phase
 * ends, or the game is no longer started, GoAway hands the object to the cut manager or destroys
 * it.
 */
using UnityEngine;

public class ComboText : MonoBehaviour
{
	public SpriteText		multiplierText;
	public SpriteText		comboText;
	
	public float 			alphaTransInStart;
	public float 			alphaTransInEnd;
	
	public float 			scaleTransInStart;
	public float 			scaleTransInEnd;
	
	public float 			transInLifeTime;
	public float 			waitForTransOutLifeTime;
	
	/// <summary>
	/// Awake sets both out-start values from the in-end values, so the out phase starts where the
	/// in phase finished.
	/// </summary>
	private float 			alphaTransOutStart;
	public float 			alphaTransOutEnd;
	
	private float 			scaleTransOutStart;
	public float 			scaleTransOutEnd;
	
	public float 			transOutLifeTime;
	
	[HideInInspector]
	public string			audioFileNameToPlay;
	
	[HideInInspector]
	public CutManager		cutManager;
	
	/// <summary>
	/// Update adds only the real time between frames to totalTime, so the animation keeps normal
	/// speed while Time.timeScale is bent for slow motion.
	/// </summary>
	private float			lastFrameTime;
	private float			totalTime;
	
	private Vector3			startPos;
	
	private bool			multiplierEnabled;
	private bool			voiceTextEnabled;
	private bool			goToGauge;
	private bool			goToScore;
	
	private object			data;
	
	
	//---------------------------------------------------------
	public bool GoToScore { get { return goToScore; } }
	public object Data { get { return data; } set { data = value; } }
	//---------------------------------------------------------
	
	///------------------------------------------------------------------
	private void Awake()
	{
		totalTime = 0.0f;
		lastFrameTime = Time.realtimeSinceStartup;
		alphaTransOutStart = alphaTransInEnd;
		scaleTransOutStart = scaleTransInEnd;
		startPos = Vector3.zero;
		data = null;
	}
	
	///------------------------------------------------------------------
	public void Prepare( Vector3 pos, bool inMultiplierEnabled, bool inVoiceTextEnabled, bool inGoToGauge, bool inGoToScore )
	{
		totalTime = 0.0f;
		lastFrameTime = Time.realtimeSinceStartup;
		
		multiplierEnabled = inMultiplierEnabled;
		voiceTextEnabled = inVoiceTextEnabled;
		
		goToGauge = inGoToGauge;
		goToScore = inGoToScore;
		
		// Positioning and screen clamping run while the object is at 1.25 times the out-end scale;
		// the in-start scale replaces that right after.
		SetScale( scaleTransOutEnd * 1.25f );
		SetPositionUsingTargetPosition( pos );
		SetAlpha( alphaTransInStart );
		SetScale( scaleTransInStart );
		
		startPos = transform.position;
		
		EnableText( true );
	}
	
	///------------------------------------------------------------------
	public void EnableText( bool enableText )
	{
		// A label whose flag is off stays hidden even when enableText is true; the flags come from
		// the last Prepare.
		if ( voiceTextEnabled )
		{
			comboText.gameObject.SetActiveRecursively( enableText );
		}
		else
		{
			comboText.gameObject.SetActiveRecursively( false );
		}
		
		if ( multiplierEnabled )
		{
			multiplierText.gameObject.SetActiveRecursively( enableText );
		}
		else
		{
			multiplierText.gameObject.SetActiveRecursively( false );
		}
		
		// Disabling the component also stops Update, so a hidden label neither advances nor calls
		// GoAway.
		enabled = enableText;
	}
	
	/// <summary>
	/// With a cut manager the object is returned for reuse; otherwise it is destroyed.
	/// </summary>
	private void GoAway()
	{
		if ( cutManager != null )
		{
			cutManager.ComboTextDoneCallback( this );
		}
		else
		{
			Destroy( gameObject );
		}
	}
	
	//---------------------------------------------------------
	private void Update()
	{
		if ( BriskGame.Instance.isPaused )
		{
			// update last frame time for pausing
			lastFrameTime = Time.realtimeSinceStartup;
			return;
		}
		
		if ( !BriskGame.Instance.GameStarted )
		{
			GoAway();
			return;
		}
		
		totalTime += Time.realtimeSinceStartup - lastFrameTime;
		lastFrameTime = Time.realtimeSinceStartup;
		
		// Timeline: in during [0, transInLifeTime], then no change until transIn + wait, then out
		// for transOutLifeTime, then GoAway. A zero lifetime gives pt 1 instead of a division by
		// zero.
		if ( totalTime <= transInLifeTime )
		{
			float pt = Mathf.Clamp( transInLifeTime == 0.0f ? 1.0f : ( totalTime / transInLifeTime ), 0.0f, 1.0f );
			
			// multiply out
			pt = ( Mathf.Sin( pt * Mathf.PI * ( 0.2f + 2.5f * pt * pt * pt ) ) * Mathf.Pow( 1.0f - pt, 2.2f ) + pt ) * ( 1.0f + ( 1.2f * ( 1.0f - pt ) ) );
			
			// The easing maps 0 to 0 and 1 to 1 but overshoots between: pt 0.5 gives about (0.721
			// × 0.218 + 0.5) × 1.6 ≈ 1.05, so the label grows past scaleTransInEnd before
			// settling.
			SetScale( scaleTransInStart + ( ( scaleTransInEnd - scaleTransInStart ) * pt ) );
			SetAlpha( alphaTransInStart + ( ( alphaTransInEnd - alphaTransInStart ) * pt ) );
		}
		else if ( totalTime > ( transInLifeTime + waitForTransOutLifeTime ) && totalTime <= ( transInLifeTime + waitForTransOutLifeTime + transOutLifeTime) )
		{
			// Here pt counts down from 1 at the start of the out phase to 0 at its end, so scale
			// and alpha run from the out-start values to the out-end values.
			float pt = Mathf.Clamp( transOutLifeTime == 0.0f ? 1.0f : ( ( transOutLifeTime - ( totalTime - (transInLifeTime + waitForTransOutLifeTime) ) ) / transOutLifeTime ), 0.0f, 1.0f );
			
			if ( goToGauge || goToScore )
			{
				// The move covers only the last 45% of the out phase. At pt 0.55 the cosine term
				// is 1 and the label sits at startPos; at pt 0 it is 0 and the label sits on the
				// HUD target. The gauge target wins when both flags are set.
				if ( pt < 0.55f )
				{
					Vector3 movePos = Vector3.zero;
					if ( goToGauge )
					{
						movePos = GameSystem.Instance.hudPanel.gaugeMultiplierText.gameObject.transform.position;
					}
					else
					{
						movePos = GameSystem.Instance.hudPanel.scoreText.gameObject.transform.position;
					}
					
					Vector3 pos = movePos + ( startPos - movePos ) * ( 1.0f - Mathf.Cos( ( pt / 0.55f ) * Mathf.PI * 0.5f ) );
					pos.z = transform.position.z;
					transform.position = pos;
				}
			}
			
			// multiply out
			pt = ( Mathf.Sin( pt * Mathf.PI * ( 0.2f + 2.5f * pt * pt * pt ) ) * Mathf.Pow( 1.0f - pt, 2.2f ) + pt ) * ( 1.0f + ( 1.2f * ( 1.0f - pt ) ) );
			
			SetScale( scaleTransOutEnd + ( ( scaleTransOutStart - scaleTransOutEnd ) * pt ) );
			SetAlpha( alphaTransOutEnd + ( ( alphaTransOutStart - alphaTransOutEnd ) * pt ) );
		}
		else if ( totalTime > ( transInLifeTime + waitForTransOutLifeTime + transOutLifeTime ) )
		{
			GoAway();
		}
	}
	
	///------------------------------------------------------------------
	private void SetAlpha( float alpha )
	{
		// Alpha is clamped because the eased value overshoots; colour is white with only alpha
		// varied, and hidden labels are not touched.
		if ( voiceTextEnabled )
		{
			comboText.SetColor( new Color( 1, 1, 1, Mathf.Clamp01( alpha ) ) );
		}
		
		if ( multiplierEnabled )
		{
			multiplierText.SetColor( new Color( 1, 1, 1, Mathf.Clamp01( alpha ) ) );
		}
	}
	
	///------------------------------------------------------------------
	private void SetScale( float scale )
	{
		transform.localScale = new Vector3( scale, scale, scale );
	}
	
	///------------------------------------------------------------------
	private void SetPositionUsingTargetPosition( Vector3 targetPos )
	{
		GameObject guiCamGO = GameObject.FindWithTag( "GUICamera" );
		if ( guiCamGO == null )
		{
			return;
		}
		
		Camera guiCam = guiCamGO.GetComponent< Camera >();
		if ( guiCam == null )
		{
			return;
		}
		
		Camera gameCam = Camera.main;
		
		// The world point goes through the main camera to screen pixels and back out through the
		// GUI camera, giving a GUI-space position. Without a tagged GUI camera nothing moves.
		Vector3 screenPos = gameCam.WorldToScreenPoint( targetPos );
		screenPos = guiCam.ScreenToWorldPoint( screenPos );
		transform.position = screenPos;
		
		// get width and height of the text (on gui cam so these are in the same plane (z))
		float comboTextWidth = 0.0f;
		float multiplierTextWidth = 0.0f;
		float height = 0.0f;
		if ( multiplierEnabled )
		{
			multiplierTextWidth = multiplierText.GetWidth();
			height = multiplierText.BaseHeight;
		}
		
		if ( voiceTextEnabled )
		{
			comboTextWidth = comboText.GetWidth();
			if ( !multiplierEnabled )
			{
				height = comboText.BaseHeight;
			}
		}
		
		// bounds of the text
		Bounds textBounds = new Bounds( new Vector3( transform.position.x + ( ( comboTextWidth - multiplierTextWidth ) * 0.5f ), transform.position.y, transform.position.z ), new Vector3( comboTextWidth + multiplierTextWidth, height, 0 ) );
		
		// screen bounds
		Vector3 screenMaxPoint = guiCam.ScreenToWorldPoint( new Vector3( guiCam.pixelWidth, guiCam.pixelHeight, 0 ) );
		// The screen box is twice the offset from the GUI camera to the top-right corner, so it is
		// centred on the camera. The text box above spans from x − multiplier width to x + combo
		// width, with the multiplier's or else the combo's height.
		float width = ( screenMaxPoint.x - guiCam.transform.position.x ) * 2;
		height = ( screenMaxPoint.y - guiCam.transform.position.y ) * 2;
		Bounds screenBounds = new Bounds( guiCam.transform.position, new Vector3( width, height, 1 ) );
		
		Vector3 outOfBounds = Vector3.zero;
		
		// x's
		if ( screenBounds.min.x > textBounds.min.x )
		{
			// Each axis gets the shift that brings an overhanging edge back inside, with the low
			// edge checked first, so text wider than the screen lines up on its left edge.
			// Example: screen min x −5, text min x −6 gives +1.
			outOfBounds.x = ( screenBounds.min.x - textBounds.min.x );
		}
		else if ( screenBounds.max.x < textBounds.max.x )
		{
			outOfBounds.x = ( screenBounds.max.x - textBounds.max.x );
		}
		
		// y's
		if ( screenBounds.min.y > textBounds.min.y )
		{
			outOfBounds.y = ( screenBounds.min.y - textBounds.min.y );
		}
		else if ( screenBounds.max.y < textBounds.max.y )
		{
			outOfBounds.y = ( screenBounds.max.y - textBounds.max.y );
		}
		
		outOfBounds.z = 100;
		
		transform.position += outOfBounds;
	}
}
