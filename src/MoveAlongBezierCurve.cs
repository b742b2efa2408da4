/*
 * Moves its game object along a quadratic Bezier curve from a start point, bent toward a control
 * point, to an end point, over a real-time duration set by Initialize. Each Update turns elapsed
 * time into a 0..1 parameter, may ease it, places the transform on the curve, and on arrival stops
 * and invokes the callback once.
 */
using UnityEngine;

public class MoveAlongBezierCurve : MonoBehaviour {

    public enum MoveToType
    {
        eCoserp, 
    }
	
	public delegate void OnReachedEndPos(MoveAlongBezierCurve moveAlongBezierCurve);

	private Vector3 endPos;
	private Vector3 startPos;
	private Vector3 controlPos;
	private float timeLength;
    private OnReachedEndPos onReachedEndPos;
	private float startTime;
	private bool isDone;
	private MoveToType moveToType;
    private BriskGame briskGame;
	
    private Transform	goTransform;		

	void Awake()
	{
		endPos = startPos = controlPos = Vector3.zero;
		timeLength = startTime = 0.0f;
		onReachedEndPos = null;
		isDone = false;
		goTransform = gameObject.transform;
	}

	public void Initialize( Vector3 inStartPos, Vector3 inEndPos, Vector3 inControlPos, float inTimeLength, 
	                       OnReachedEndPos inOnReachedEndPos, MoveToType inMoveToType)
	{
		endPos = inEndPos;
		startPos = inStartPos;
		controlPos = inControlPos;
		timeLength = inTimeLength;
		onReachedEndPos = inOnReachedEndPos;		
		startTime = Time.realtimeSinceStartup;
		moveToType = inMoveToType;
		isDone = false;
	}
		
	// Use this for initialization
	void Start () 
	{
		// If Initialize ran before Start, this restarts the clock from the first-frame time.
		startTime = Time.realtimeSinceStartup;
		isDone = false;
        briskGame = BriskGame.Instance;
	}
	
	// Update is called once per frame
	void Update () 
	{		
		if ( isDone || briskGame.isPaused || !briskGame.GameStarted )
			return;

		float currentTime = Time.realtimeSinceStartup - startTime;						
		// Example: a length of 2 with 1 s elapsed gives 0.5. A non-positive length divides elapsed
		// time by itself, which gives 1 and finishes the move at once.
		float timeValue = Mathf.Clamp01( currentTime / (timeLength>0.0f? timeLength : currentTime) );
		
		if ( moveToType == MoveToType.eCoserp )
		{
			// This is an ease-in: 0.5 becomes 1 - cos(pi/4), about 0.29. Lerp clamps to 0..1, so
			// the final value is exactly 1.
			timeValue = Mathf.Lerp( 0.0f, 1.0f, 1.0f - Mathf.Cos( timeValue * Mathf.PI * 0.5f ) );
		}
		
		float t1 = 1.0f - timeValue;
	    float t1Sqr = t1 * t1;
	    // The weights are (1-t)^2, 2t(1-t) and t^2; at t = 0.5 that is 0.25 start, 0.5 control and
	    // 0.25 end.
	    Vector3 position = new Vector3( 
			                               t1Sqr * startPos.x + 2.0f * timeValue * t1 * controlPos.x + timeValue * timeValue * endPos.x, 
			                               t1Sqr * startPos.y + 2.0f * timeValue * t1 * controlPos.y + timeValue * timeValue * endPos.y, 
			                               t1Sqr * startPos.z + 2.0f * timeValue * t1 * controlPos.z + timeValue * timeValue * endPos.z ); 
	
	    goTransform.position = position; 
		
		if ( timeValue == 1.0f )
		{
			// isDone is set before the callback, so the callback fires once, and the callback may
			// call Initialize to start another move.
			isDone = true;		
			
			if ( onReachedEndPos != null )
				onReachedEndPos( this );
		}
	}
}
