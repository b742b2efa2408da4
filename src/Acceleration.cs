using UnityEngine;

/// <summary>
/// Adds extra downward acceleration to every child that has children of its own, using the current
/// game's additionalDeadGravity.
/// </summary>
public class Acceleration : MonoBehaviour
{
	// Vector3 to store the extra gravity applied to the child bodies
	private Vector3 gravityVector;
	
	// Use this to reserve physics resources and initiate forces
	
	private void Awake()
	{
		// Adds a Rigidbody to this object; the force itself goes to the children's rigidbodies.
		gameObject.AddComponent< Rigidbody >();

		if ( GameMode.CurrentGame != null )
		{
			gravityVector = new Vector3 ( 0, -GameMode.CurrentGame.additionalDeadGravity, 0 );
		}
	}
	
	private void FixedUpdate ()
	{
		// Skipped while paused, which also avoids dividing by a zero time scale.
		if ( Time.timeScale == 0 )
		{
			return;
		}
		
		// Dividing by Time.timeScale keeps the pull relative to InitialTimeScale; at half speed
		// the per-step force doubles. ForceMode.Acceleration already applies it over the step.
		float multiplier = BriskGame.Instance.InitialTimeScale / Time.timeScale;
		Vector3 gravForceVector = gravityVector * multiplier;
		
		foreach ( Transform transformI in transform )
		{
			if ( transformI.childCount > 0 )
			{
				transformI.rigidbody.AddForce ( gravForceVector, ForceMode.Acceleration  );
			}
		}
	}
}
