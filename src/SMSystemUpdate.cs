using UnityEngine;

// Class that will call the update process of the state machine.
// This is necessary so that I can get the state machine object
// to flow through a bundle in a good way.
public class SMSystemUpdate : MonoBehaviour
{
	public StateMachine smInstance;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Nothing happens until a state machine has been assigned.
		if (smInstance == null)
		{
			return;
		}
		smInstance.Update();
	}
}
