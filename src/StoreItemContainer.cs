/*
 * Drives one entry in the enter-code panel's item list. It stores the item's id, name, unlock
 * timing and status, builds its icon sprite from a prefab looked up through that panel, and shows
 * the unlock state on a toggle button. Each frame it compares its id with the panel's
 * CurrentItemSelected, growing the selected icon and shrinking its neighbours and all other items.
 * A press records the item as the panel's current item and opens a GenericSystem message chosen by
 * status and item type. Call SetItemType before SetItemIcon, because hilt sizing at icon creation
 * reads the type.
 */
using UnityEngine;

/// <summary>
/// 
/// This class will handle the data and what is done with the data from the UIListItemContainer with EnterCodePanel.
/// 
/// </summary>
public class StoreItemContainer : UIListItemContainer 
{
	#region Functions (13)
	public override void OnDisable()
	{
		// Plays a click each time the item is enabled or disabled while the enter-code panel
		// exists and is open.
		if(MenuSystem.Instance.enterCodePanel!=null && EnterCodePanel.IsOpen)
			{
				AudioManager.Play("Gear_click");
		
			}
	}

	public override void OnEnable()
	{
		if(MenuSystem.Instance.enterCodePanel!=null && EnterCodePanel.IsOpen)
			{
				AudioManager.Play("Gear_click");
				
			}	
	}	
		


	protected override void Awake()
	{
		base.Awake();
	}
	
	public override void Start()
	{
		base.Start();
		
		if(itemButton!=null)
		{
			SetupButtonPressed(this, itemButton, "ItemButton");
			itemButton.whenToInvokeSecondary = POINTER_INFO.INPUT_EVENT.RELEASE;
		}
	}
	
	private void Update()
	{
		// Applies the stored status to the toggle once, on the first frame.
		if(updateForListOnce)
		{
			UpdateStatus();
			updateForListOnce = false;
		}
		
		// Without an icon there is nothing to scale; spriteTransform is set only once the icon
		// exists.
		if(storeIcon==null)
		{
			return;
		}

		// The selected item grows by scaleAdd (0.06) per frame toward 1.0, or toward 0.7 for
		// hilts; from 0.75 it goes 0.81, 0.87, 0.93, 0.99, then 1.05 is clamped back to 1.0.
		if(MenuSystem.Instance.enterCodePanel.CurrentItemSelected == (int)data)
		{
			
			if(itemType == ItemType.hilt)
				maxScaleAmount = maxHiltScale;
			else
				maxScaleAmount = 1.0f;
			if(spriteTransform.localScale.x < maxScaleAmount)
			{
            	spriteTransform.localScale = new Vector3(spriteTransform.localScale.x + scaleAdd, 
														 spriteTransform.localScale.y + scaleAdd,
														 1 );
		
			}
			
			if(spriteTransform.localScale.x > maxScaleAmount)
			{
				spriteTransform.localScale = new Vector3(maxScaleAmount,
														 maxScaleAmount,
														 maxScaleAmount);				
			}
		}
		else
		{
			// Unselected items rest at 0.75, or at 0.45 for hilts.
			float scaleDown = scaleAmount;
			if(itemType == ItemType.hilt)
				scaleDown = minHiltScale;
			
			if(spriteTransform.localScale.x != scaleDown)
			{
				int selected = MenuSystem.Instance.enterCodePanel.CurrentItemSelected;
				// Only the immediate neighbours shrink gradually: from 1.0 they step to 0.94,
				// 0.88, 0.82, 0.76 and 0.70, and on the next frame the value below the target
				// snaps up to 0.75. All other items snap straight to the resting scale.
				if(selected -1 == (int)data || selected + 1 == (int)data)
				{
					if(spriteTransform.localScale.x >= scaleDown)
						spriteTransform.localScale = new Vector3(spriteTransform.localScale.x - scaleAdd,
																 spriteTransform.localScale.y - scaleAdd,
																 1);
					else
					{
						spriteTransform.localScale = new Vector3(scaleDown, scaleDown, 1);
					}
				}
				else
				{
					spriteTransform.localScale = new Vector3(scaleDown, scaleDown, 1);
				}
			}
		}
		
	}
	
	
	public void UpdateStatus()
	{
		if(unlockIcon == null)
		{
			return;
		}
				
		// Status values map to toggle states: tempunlocked to 2, locked and easter_egg to 0,
		// unlocked and easter_egg_unlocked to 1; any other value leaves the toggle unchanged.
		switch(currentStatus)
		{
			case ItemStatus.tempunlocked:
				unlockIcon.SetState(2);
				break;
			case ItemStatus.locked:
			case ItemStatus.easter_egg:
				unlockIcon.SetState(0);
				break;
			case ItemStatus.unlocked:
			case ItemStatus.easter_egg_unlocked:
				unlockIcon.SetState(1);
				break;
		};
		
	}
	
	public void UpdateStatus(ItemStatus inStatus)
	{
		// With no unlockIcon the new status is not stored either, so currentStatus keeps its
		// earlier value.
		if(unlockIcon == null)
		{
			return;
		}
			
		currentStatus = inStatus;
		
		UpdateStatus();
	}
	
	public void SetID(int itemID)
	{
		data = itemID;
	}
	
	public void SetData(int itemID, string inNameText, string inUnlockRawTime, float inLocalUnlockTime, float inPercentComplete, ItemStatus inStatus)
	{
		// Negative ids are ignored, and all fields stay unchanged.
		if(itemID < 0)
		{
			return;
		}
		
		data = itemID;
		charName = inNameText;
		unlockRawTime = inUnlockRawTime;
		totalUnlockTime = inLocalUnlockTime;
		percentComplete = inPercentComplete;
		
		UpdateStatus(inStatus);
	}

	public void SetItemType(ItemType inItemType)
	{
		itemType = inItemType;
	}

	public void SetItemIcon(string inStoreIconPrefab)
	{
		if(inStoreIconPrefab==null)
			return;
		
		// The name is recorded on every call, but the icon is created only on the first call that
		// finds a prefab.
		propName = inStoreIconPrefab;
		if(storeIcon==null)
		{
			EnterCodePanel enterCodePanel = MenuSystem.Instance.enterCodePanel;
			if(enterCodePanel)
			{
				GameObject go = enterCodePanel.FindStoreIconPrefab(inStoreIconPrefab);
				if(go==null)
				{
					// A missing prefab falls back to the default icon, and UsingRealRender reports
					// false from then on.
					go = enterCodePanel.FindStoreIconPrefab("A_Default");
					usingRealRender = false;
				}

				if(go!=null)
				{
					storeIcon = (Instantiate(go) as GameObject).GetComponent<PackedSprite>();
					if(storeIcon!=null)
					{	
						MakeChild(storeIcon.gameObject);
						MakeItemChild(storeIcon.gameObject);
						// Places the icon by copying the collider's world position, then its local
						// position.
						storeIcon.gameObject.transform.position = storeIconBoxCollider.transform.position;
						storeIcon.gameObject.transform.localPosition = storeIconBoxCollider.transform.localPosition;
						// Hilts start at full hilt scale with zero rotation.
						if(itemType==ItemType.hilt)
						{
							storeIcon.transform.localEulerAngles = new Vector3(0, 0, 0.0f);
							storeIcon.gameObject.transform.localScale = new Vector3(maxHiltScale, maxHiltScale, maxHiltScale);
						}
						storeIcon.Hide(false);
					}
				}
						
			}
		}
		
		if(storeIcon!=null)
			spriteTransform = storeIcon.gameObject.transform;
	}
	
	private void MakeItemChild(GameObject obj)
	{
		// Sets layer 8 on the object and its direct children only; deeper descendants keep their
		// layer.
		obj.layer = 8;	
		foreach(Transform t in obj.transform)
		{
			t.gameObject.layer = 8;
		}		
	}
	
	private void RemoveItemChild(GameObject obj)
	{
		obj.layer = 0;	
		foreach(Transform t in obj.transform)
		{
			t.gameObject.layer = 0;
		}		
	}
	
	private void ItemButtonPressed()
	{
		// Ignores the press when GenericSystem is missing, the item has no name, or promotions are
		// disabled.
		if( GenericSystem.Instance == null || charName == string.Empty || !AppSettings.Instance().AppHasPromotions() )
		{
			return;
		}

		AudioManager.Play("Button_tap");

		// Records this item in the panel before the status message opens.
		MenuSystem.Instance.enterCodePanel.CurrentItem = (int)data;
		
		BringInStatusPanel();
	}
	
	public void BringInStatusPanel()
	{
		string inType="object";
		
		// Item types other than hilt and character are described as "object".
		if(itemType == ItemType.hilt)
			inType = "lightsaber";
		else if(itemType == ItemType.character)
			inType = "character";
		
		switch(currentStatus)
		{
			case ItemStatus.unlocked:
			case ItemStatus.easter_egg_unlocked:
				GenericSystem.Instance.BringInPermUnlocked(inType);
				break;
			case ItemStatus.tempunlocked:
				GenericSystem.Instance.BringInTempUnlocked(charName, totalUnlockTime);
				break;
			case ItemStatus.easter_egg:
				// These exact names select dedicated easter-egg messages; any other easter_egg
				// item gets the generic one.
				if(CharName == "Wookiee#")
				{	
					GenericSystem.Instance.BringInEasterEgg2Locked(inType);
				}
				else if(CharName == "Count Dooku's# Lightsaber")
				{
					GenericSystem.Instance.BringInEasterEgg3Locked(inType);
				}
				else if(CharName == "Padme Naberrie#")
				{
					GenericSystem.Instance.BringInEasterEgg4Locked(inType);
				}
				else
					GenericSystem.Instance.BringInEasterEggLocked(inType);
                break;
            // Locked items and any status not listed above show the unavailable message.
            default: GenericSystem.Instance.BringInUnavailable(inType);        break;
		}
		
	}
	
	/// <summary>
	/// Same wiring as the panel helper, kept here as a private copy because this class derives from
	/// UIListItemContainer rather than BaseLvlPanel.
	/// </summary>
	private void SetupButtonPressed(MonoBehaviour inScript, UIButton inUIButton, string inButtonName)
	{
		if(inUIButton == null)
		{
			return;
		}
		
		inUIButton.scriptWithMethodToInvoke = inScript;
		inUIButton.name = inButtonName;
		inUIButton.methodToInvoke = inButtonName + "Pressed";
		inUIButton.whenToInvoke = POINTER_INFO.INPUT_EVENT.RELEASE;
	}
	#endregion
	
	#region Public
	public string PropName
	{
		get { return propName; }
	}
	
	public string CharName
	{
		get { return charName; }
	}
	
	public string UnlockRawTime
	{
		get { return unlockRawTime; }
	}
	
	public float PercentComplete
	{
		get { return percentComplete; }
	}
	
	public float TotalUnlockTime
	{
		get { return totalUnlockTime; }
		set { totalUnlockTime = value; }
	}
	
	public ItemStatus CurrentStatus
	{
		get { return currentStatus; }
	}
	
	public bool UsingRealRender
	{
		get { return usingRealRender; }
	}
	
	// Inspector variables
	public SpriteText nameText;
	public UIStateToggleBtn unlockIcon;
	public UIButton itemButton;
	public BoxCollider storeIconBoxCollider;
	#endregion
	
	#region Private
	
	// Variables
	private PackedSprite 	storeIcon;
	private string 			propName;
	private string 			charName;
	private string 			unlockRawTime;
	private float 			percentComplete;
	private float 			totalUnlockTime;
	private ItemStatus 		currentStatus;
	private GameObject 		globalGO;

	public ItemType			itemType;
	private Transform 		spriteTransform;
	
	private bool updateForListOnce = true;
	private bool usingRealRender = true;
	
	private float			maxHiltScale = 0.7f;
	private float			minHiltScale = 0.45f;
	
	private float			maxScaleAmount=1.00f;	// Used right now to separate scales between hilts and characters
	private float			scaleAmount = 0.75f;
	private float			scaleAdd = 0.06f;
	#endregion
}
