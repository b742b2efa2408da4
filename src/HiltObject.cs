/*
 * Holds a hilt's names, unlock time, blade color and status, and attaches a store icon sprite as a
 * child. SetHiltObject stores the values, converts the color name through SaberColor and then
 * builds the icon.
 */
using UnityEngine;

public class HiltObject : MonoBehaviour 
{
	string prefabName;
	string hiltName; 
	string unlockRawTime;
	Color bladeColor;
	ItemStatus itemStatus;
	
	public PackedSprite hiltIcon;
	
	public string PrefabName
	{
		get { return prefabName; }
	}
	
	public string HiltName
	{
		get { return hiltName; }
	}
	
	public string UnlockRawTime
	{
		get { return unlockRawTime; }
	}
	
	public Color BladeColor
	{
		get { return bladeColor; }
	}
	
	public ItemStatus ItemStatus
	{
		get { return itemStatus; }
		set { itemStatus = value; }
	}
	
	public void SetHiltObject( string inName, string inDisplayName, string inUnlockRawTime, string inColorName, ItemStatus inItemStatus  )
	{
		prefabName = inName;
		hiltName = inDisplayName;
		unlockRawTime = inUnlockRawTime;
		bladeColor = SaberColor.GetSaberColor(inColorName);
		itemStatus = inItemStatus;
		
		SetupIcon();
	}
	
	public void SetupIcon()
	{
		// The icon is built once; if hiltIcon is already set, later calls leave it unchanged.
		if( hiltIcon == null )
		{
			EnterCodePanel enterCodePanel = MenuSystem.Instance.enterCodePanel;
			if (enterCodePanel)
			{
				// Icons are looked up by this GameObject's name, falling back to "A_Default". If
				// neither is found, or the menu panel is missing, no icon is made.
				GameObject iconObj = enterCodePanel.FindStoreIconPrefab( gameObject.name );
				
				if( iconObj == null) 
				{
					iconObj = enterCodePanel.FindStoreIconPrefab( "A_Default" );
				}
				
				if( iconObj != null )
				{
					hiltIcon = (Instantiate(iconObj) as GameObject).GetComponent<PackedSprite>();
					if( hiltIcon != null )
					{
						hiltIcon.anchor  = SpriteRoot.ANCHOR_METHOD.MIDDLE_RIGHT;
						hiltIcon.gameObject.transform.parent = gameObject.transform;
						hiltIcon.gameObject.transform.localPosition = Vector3.zero;
 						hiltIcon.Hide(false);
					}
				}
			}
		}
	}
}
