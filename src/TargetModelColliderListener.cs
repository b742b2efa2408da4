/*
 * Turns trigger hits from a collider named exactly "collision" into a cut on the linked model
 * part, once both references are set.
 */
using UnityEngine;

public class TargetModelColliderListener : MonoBehaviour {
	const string kLightSaberCollision = "collision";
	
	public TargetModel model;
	public TargetModel.ModelPartInfo partInfo;
	
	void AddCut (string colliderName) {
		if (colliderName == kLightSaberCollision && model != null && partInfo != null) {
			model.AddCut (partInfo);
		}
	}
	
	void OnTriggerEnter (Collider other) {
		AddCut (other.name);
	}
}
