/*
 * Pulses a PackedSprite's alpha and its transform's scale along sine waves driven by
 * BriskGame.Instance.timeFromStart. Each wave is centred on the midpoint of its low/high range,
 * swings by half that range, and is phase-shifted by its offset. SetupAlpha and SetupScale switch
 * a wave on and recompute its midpoint. Without a PackedSprite on the same object, Update returns
 * early, so neither alpha nor scale changes.
 */
using UnityEngine;

public class ModifySprite : MonoBehaviour
{
	private PackedSprite associatedPackedSprite;
// alpha script
	public bool changeAlpha = false;
	public bool randAlphaStart = false;
	public float lowAlpha = 0.4f;
	public float highAlpha = 1.0f;
	public float alphaSpeed = 2f;
	public float alphaOffset = 0;
	private float currentAlpha = 1;
	private float alphaDiff;
	private float alphaMid;
	
	public bool changeScale = false;
	public bool randScaleStart = false;
	public float lowScale = 0.8f;
	public float highScale = 1.0f;
	public float scaleSpeed = 2f;
	public float scaleOffset = 0;
	private float currentScale = 1;
	private float scaleDiff;
	private float scaleMid;
	
	private float parrentScale = 1.0f;
	public float ParrentScale 
	{
		get { return parrentScale; }
		set { parrentScale = value; }
	}
	
	void Awake()
	{	
		// When added through AddComponent this runs before SetupScale, so it sees the default
		// randScaleStart and starts at scale 1.
		if (randScaleStart)
		{
			currentScale = Random.Range( lowScale,highScale );
		}
		else
		{
			currentScale = 1;	
		}
		gameObject.transform.localScale = new Vector3( currentScale, currentScale, currentScale);
		
			
		UpdateAlphaDiff();
		UpdateScaleDiff();
		
    	associatedPackedSprite = gameObject.GetComponent<PackedSprite>();
	}
	
	public void SetupAlpha( bool inRandStart, float inOffset, float inLow, float inHigh, float inSpeed )
	{
		changeAlpha = true;
        if (inRandStart)
        {
            // A random start ignores inOffset and uses a value drawn from the alpha range as the
            // phase offset.
            alphaOffset = Random.Range(inLow, inHigh);
        }
        else
        {
            alphaOffset = inOffset;
        }
		randAlphaStart = inRandStart;
		lowAlpha = inLow;
		highAlpha = inHigh;
		alphaSpeed = inSpeed;
			
		UpdateAlphaDiff();
	}
	
	public void SetupScale( bool inRandStart, float inOffset, float inLow, float inHigh, float inSpeed )
	{
		changeScale = true;
        if (inRandStart)
        {
            scaleOffset = Random.Range(inLow, inHigh);
        }
        else
        {
            scaleOffset = inOffset;
        }
        
		gameObject.transform.localScale = new Vector3( currentScale, currentScale, currentScale);
		
		randScaleStart = inRandStart;
		lowScale = inLow;
		highScale = inHigh;
		scaleSpeed = inSpeed;
		
		UpdateScaleDiff();
	}
	
	void UpdateAlphaDiff()
	{
		alphaDiff = ( highAlpha - lowAlpha ) / 2;
		alphaMid = lowAlpha + alphaDiff;	
	}
	
	void UpdateScaleDiff()
	{
		scaleDiff = ( highScale - lowScale ) / 2;
		scaleMid = lowScale + scaleDiff;	
	}
	
	// Update is called once per frame
    void Update()
    {
		if (associatedPackedSprite == null)
		{
			return;	
		}
        if (changeAlpha == true)
        {
            // With low 0.4 and high 1.0, the mid is 0.7 and the amplitude 0.3, so alpha swings
            // from 0.4 to 1.0 with a period of 2π/alphaSpeed in timeFromStart units.
            currentAlpha = alphaMid + Mathf.Sin(alphaSpeed * (BriskGame.Instance.timeFromStart + alphaOffset)) * alphaDiff;
            associatedPackedSprite.SetColor(new Color(1, 1, 1, currentAlpha));
        }
        if (changeScale == true)
        {
            currentScale = scaleMid + Mathf.Sin(scaleSpeed * (BriskGame.Instance.timeFromStart + scaleOffset)) * scaleDiff;
            // Dividing by parrentScale cancels the parent's scale. With a parent x scale of 2 and
            // a wave value of 1, the local scale is 0.5 and the world scale is 1.
            gameObject.transform.localScale = new Vector3(currentScale / parrentScale, currentScale / parrentScale, currentScale / parrentScale);
        }
    }
}
