/*
 * Reparents this object under the main camera, zOffset units along its local z axis, if a main
 * camera exists.
 */
using UnityEngine;

public class AttachToMainCamera : MonoBehaviour
{

    public float zOffset = 31;
	
	void Awake () 
	{	
		if (Camera.main == null)
		{
			return;	
		}
		transform.parent = Camera.mainCamera.transform;
		this.gameObject.transform.localPosition = new Vector3(0, 0, zOffset);
	}
}
