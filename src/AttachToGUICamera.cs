/*
 * Reparents this object under the camera tagged GUICamera, placed zOffset units along that
 * camera's local z axis. Without such a camera it stays where it was.
 */
using UnityEngine;

public class AttachToGUICamera : MonoBehaviour
{
	
	private Camera guiCamera;
	public float zOffset = 31;
	void Awake()
	{
		GameObject guiCameraObject = GameObject.FindWithTag("GUICamera");
		guiCamera = guiCameraObject != null ? guiCameraObject.camera : null;
		if (guiCamera == null)
		{
			return;	
		}
		transform.parent = guiCamera.transform;
		this.gameObject.transform.localPosition = new Vector3(0, 0, zOffset);
	}
}
