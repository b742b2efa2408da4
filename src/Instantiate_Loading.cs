/*
 * Calls StateMachine.MainInstance from a coroutine started in Start, after logging; the coroutine
 * ends a frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Instantiate_Loading : MonoBehaviour 
{
	void Start() 
	{
		StartCoroutine( Instantiate_StateMachine() );
	}

	private IEnumerator Instantiate_StateMachine()
	{

		Debug.Log ("Running");
		StateMachine.MainInstance();
		yield return null;

	}
}
