/*
 * Spins its object each frame by rotX, rotY and rotZ degrees, each axis in its own Space, unless
 * BriskGame reports a pause. The amounts apply per frame, not per second, so the spin speed
 * follows the frame rate.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
	public float rotX = 0f;
	public Space relativeSpaceX = Space.Self;
	public float rotY = 0f;
	public Space relativeSpaceY = Space.Self;
	public float rotZ = 0f;
	public Space relativeSpaceZ = Space.Self;
	
	public Transform transform_ref;
	public BriskGame briskGame;
	void Awake()
	{
		transform_ref = gameObject.transform;	
		briskGame = BriskGame.Instance;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if( briskGame.isPaused == true ) { return; }
		
		transform_ref.Rotate(rotX, 0, 0, relativeSpaceX);
		transform_ref.Rotate(0, rotY, 0, relativeSpaceY);
		transform_ref.Rotate(0, 0, rotZ, relativeSpaceZ);
	}
}
