/*
 * When the app has promotions, gives every direct child of this object a ModifySprite set up with
 * this component's alpha and scale pulse values, then removes only this component. Otherwise the
 * whole object, children included, is destroyed.
 */
using UnityEngine;

public class AddModToChildren : MonoBehaviour
{
	
	public bool  randAlphaStart = false;
	public bool randScaleStart = false;
	public float lowAlpha = 0.4f;
	public float highAlpha = 1.0f;
	public float alphaSpeed = 2f;
	public float alphaOffset = 0;
	public float lowScale = 0.8f;
	public float highScale = 1.0f;
	public float scaleSpeed = 2f;
	public float scaleOffset = 0;
	
	void Start () 
	{
		if (AppSettings.Instance().AppHasPromotions())
		{
			Transform parrent = gameObject.transform;
			foreach (Transform child in parrent)
			{
				ModifySprite mod = child.gameObject.AddComponent<ModifySprite>();
				mod.SetupAlpha(randAlphaStart, alphaOffset, lowAlpha, highAlpha, alphaSpeed);
				mod.SetupScale(randScaleStart, scaleOffset, lowScale, highScale, scaleSpeed);
				// Only the x component is passed, so the children cancel the parent's scale by its
				// x axis alone.
				mod.ParrentScale = parrent.localScale.x;
			}
			Destroy(this);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
