/*
 * Runs a menu panel where the player types an unlock code and browses a scroll list of unlockable
 * gear built from TargetUnlockManager's unlock array. Start wires the button and text-field
 * callbacks and lays out the submit group and progress widgets. LoadScrollListData then creates
 * one list item per unlock entry, drops entries with no matching icon under storeItemsHolder, and
 * scrolls to the current unlock. Because dropped entries shift positions, ArrayIndex and ListIndex
 * translate between list positions and array indices. Each frame Update checks the scroll
 * position; when it moves, SetupSelectedItem refreshes the description text and, through
 * UpdateBootleDisplays, the progress bar. Submitting a code calls User.UnlockCode, whose callback
 * CodeUnlockDelegate marks the entry unlocked, saves it and refreshes the panel.
 */
using System;
using UnityEngine;
using MTools;

#pragma warning disable 0618

// This script updates and provides the following:
// - brisksaber gear progess bar along with a store of gear that can be unlocked.
public class EnterCodePanel : BaseLvlPanel
{
    /// <summary>
    /// Static, so it is shared by every instance of the panel; BackOutOfPanel clears it when
    /// leaving.
    /// </summary>
    public static bool IsOpen = false;
    public SpriteText titleText;
    public UIButton submitButton; // Updated in inspector
    public UIButton exitButton; // Updated in inspector
    public UITextField codeField; // Updated in inspector
    public SpriteText codeText;
    public SpriteText percentText; // Updated in inspector
    public SpriteText percentModText; // Updated in inspector
    public SpriteText modText; // Updated in inspector
    public SpriteText promptText; // Updated in inspector
    public UIProgressBar bottleProgressBar; // Updated in inspector
    public GameObject submitGroup;
    
    /// <summary>
    /// Stays -1 until a list has been built. While it is negative, CodeUnlockDelegate stops before
    /// unlocking anything and GetCurrentItemTime returns an empty string. RefreshPanel and
    /// LoadScrollListData set it to a list position; CodeUnlockDelegate sets it to an unlock array
    /// index.
    /// </summary>
    private int currentItem = -1;
    public UIButton linkButton; // Updated in inspector
    /// <summary>
    /// Starts as the unlock array length. When IsShowAllItems is off, it is reset to the list count
    /// after icon-less items are removed. RefreshPanel loops up to this count.
    /// </summary>
    private int storeItemCount = 0;
    public UIScrollList storeItemList; // Updated in inspector
    public GameObject storeItemPrefab; // Updated in inspector
    public GameObject storeItemsHolder; // Updated in inspector
    /// <summary>
    /// List position of the item at the current scroll point. SetupSelectedItem derives it by
    /// truncating ScrollPosition times Count.
    /// </summary>
    private int currentItemSelected = 0;
    /// <summary>
    /// Scroll position scaled to item units, so a ScrollPosition of 0.5 over 6 items gives 3.0.
    /// </summary>
    float scrollListPos = 0.0f;
    /// <summary>
    /// Fresh sample taken each frame. SetupSelectedItem runs only when this differs from
    /// scrollListPos.
    /// </summary>
    float fLastScrollPossition = 0f;
    
    /// <summary>
    /// yPosTweak moves the submit group 3000 units up on the non-Android iOS-unlock path.
    /// depthTweak is its z offset. farDepthTweak is the z distance that progress, text and link
    /// widgets are set back to.
    /// </summary>
    float yPosTweak = 3000f;
    float depthTweak = 5f;
    float farDepthTweak = 40.0f;
    
    /// <summary>
    /// The easter-egg messages in SetupSelectedItem leave a run of spaces in their text. linkButton
    /// is moved to one of these two positions depending on which message is shown.
    /// </summary>
    private Vector3 facebookLinkPos = new Vector3(0.3f, -3.0f, -2.0f);
    private Vector3 facebookLinkPos4 = new Vector3(2.7f, -3.0f, -2.0f);
    
    public int CurrentItemSelected
    {
        get { return currentItemSelected; }
        set
        {
            currentItemSelected = value;
        }
    }
    public int CurrentItem
    {
        get { return currentItem; }
        set
        {
            currentItem = value;
        }
    }
    
    /// <summary>
    /// Callback from User.UnlockCode. When unlockedObjectName is null, the next unlockable entry is
    /// chosen instead. Easter eggs are unlocked permanently and show their popup; other entries are
    /// unlocked temporarily and show a status panel. If no entry is resolved, the no-unlockables
    /// popup is shown.
    /// </summary>
    void CodeUnlockDelegate(bool inSuccuss, string inMessage, string unlockedObjectName)
    {        
        if(inSuccuss)
        {
            Analytics.LogPlayerEvent(AnalyticKeys.EventID.ENTERED_CODE_SUCCESS);
            promptText.SetColor(Color.white);
            promptText.Text = "Code Entered Successfully";
            // Without a built list, the prompt already reads success but nothing is unlocked or
            // saved locally.
            if(currentItem < 0 || scrollListPos < 0)
            {
                return;
            }
            TargetUnlockManager unlockManager = TargetUnlockManager.Instance;
            bool isFound = false;
            bool isEe = false;
            
            string unlockPrefabName = unlockedObjectName;
            TargetUnlockManager.TargetUnlockData unlockData = null;
            
            // find the first locked item
            if(unlockPrefabName == null)
            {
                // The data found here is reused below, so the array lookup by index is skipped for
                // this path.
                unlockData = unlockManager.FindNextUnlockable();
                if(unlockData != null)
                {
                    unlockPrefabName = unlockData.prefabName;
                }
            }
            if(unlockPrefabName != null)
            {
                // -1 means no entry carries that prefab name. In that case isFound stays false and
                // the no-unlockables popup follows.
                int unlockDataArrayIndex = unlockManager.FindUnlockableIndexWithPrefabName(unlockPrefabName);
                
                if(unlockDataArrayIndex != -1)
                {
                    // Get the unlock data to check the easter egg status
                    if(unlockData == null)
                    {
                        unlockData = TargetUnlockManager.Instance.GetTargetUnlockArray()[unlockDataArrayIndex];
                    }
                    if(unlockData != null)
                    {
                        isFound = true;
                        if(unlockData.IsEasterEgg())
                        {
                            // Read from the array slot at the found index, which gives the
                            // achievement text for the popup.
                            TargetUnlockManager.TargetUnlockData easterEggData = 
                                TargetUnlockManager.Instance.GetTargetUnlockArray()[unlockDataArrayIndex];
                            GenericSystem.Instance.BringInEEUnlockable(easterEggData.achievementDescription);
                            isEe = true;
                        }
                    }
                    
                    // Non-easter-egg entries are always unlocked here. An easter egg is unlocked
                    // only while DisableUnlockOnCode is false; if it is true, only the popup from
                    // above appears.
                    if(!isEe || !OnlineContentManager.DisableUnlockOnCode)
                    {
                        ItemStatus scrollItemStatus = ItemStatus.tempunlocked;
                        if(isEe)
                        {
                            unlockManager.SetTargetPermanentUnlockedWithPrefab(unlockPrefabName);
                            scrollItemStatus = ItemStatus.easter_egg_unlocked;
                        }
                        else
                        {
                            unlockManager.SetTargetTemporaryUnlockedWithPrefab(unlockPrefabName);
                        }
                        // Dates are refreshed and the state saved before RefreshPanel, so the
                        // rebuilt statuses read the new unlock state.
                        unlockManager.RefreshDates();
                        unlockManager.SaveUserUnlockProperties();
    
                        // Update the item in the scroll list; an item without an icon is not in it.
                        RefreshPanel();
                        // The array index is translated through ListIndex, because items removed
                        // for lacking an icon make list positions differ from array indices.
                        IUIListObject item = storeItemList.GetItem(ListIndex(unlockDataArrayIndex));
                        StoreItemContainer sc = item == null ? null : item.gameObject.GetComponent<StoreItemContainer>();
                        if(sc != null)
                        {
                            currentItem = unlockDataArrayIndex;
                            sc.UpdateStatus(scrollItemStatus);
                            if(!isEe)
                            {
                                sc.BringInStatusPanel();
                            }
                            isFound = true;
                            // sync available hilts in gamemode panel
                            if(sc.itemType == ItemType.hilt)
                            {
                                // The game mode panel keeps its own hilt objects, created in
                                // LoadScrollListData, so its lock status must be updated
                                // separately.
                                GameModePanel gamepanel = MenuSystem.Instance.gameModePanel;
                                if(gamepanel != null)
                                {
                                    gamepanel.UpdateHiltLockStatus(unlockPrefabName, scrollItemStatus);
                                }
                            }
                        }
                    }
                }
            }
            // isFound is set as soon as unlock data resolves, so this popup appears only when no
            // entry was matched at all.
            if(!isFound)
            {
                GenericSystem.Instance.BringInNoUnlockables();
            }
        }
        else
        {
            // Failure only recolours and rewrites the prompt; no unlock state is changed.
            promptText.SetColor(Color.red);
            promptText.Text = "Please try again!";
        }
    }

    // Use this for initialization
    public new void Start()
    {
        // Base panel setup runs first, before any buttons are wired.
        base.Start();
        if (submitButton != null)
        {
            SetupButtonPressed(this, submitButton, "SubmitButton");
        }
        if (exitButton != null)
        {
            SetupButtonPressed(this, exitButton, "ExitButton");
        }
        if (codeField != null)
        {
            // The field calls TextFieldPressed by its name as a string, so renaming that method
            // breaks the link without a compile error.
            codeField.scriptWithMethodToInvoke = this;
            codeField.methodToInvoke = "TextFieldPressed";
            codeField.customFocusEvent = POINTER_INFO.INPUT_EVENT.TAP;
        }
        if (promptText != null)
        {
            promptText.Text = string.Empty;
        }
        if (submitGroup != null)
        {
            // On Android, or when IsUnlockIOS is off, the submit group sits at the panel origin,
            // depthTweak forward. Otherwise it is moved 3000 units up and depthTweak back.
            if(Application.platform == RuntimePlatform.Android || !UIPreferences.IsUnlockIOS)			
            {
				submitGroup.transform.localPosition = new Vector3 (0.0f, 0.0f, -depthTweak);
			}
			else
			{
				submitGroup.transform.localPosition = new Vector3 (0.0f, yPosTweak, depthTweak);
			}
        }
        
        // Without promotions the title is fixed, and the percent texts and progress bar are set to
        // z -40. modText is centred and limited to 14 units wide, to fit the longer status
        // messages written in SetupSelectedItem.
        if(!AppSettings.Instance().AppHasPromotions())
        {
            if(titleText != null)
            {
                titleText.Text = "BRISKSABER GEAR";
            }
            if(percentText != null)
            {
                percentText.transform.localPosition = new 
                    Vector3(percentText.transform.localPosition.x, 
                            percentText.transform.localPosition.y, -farDepthTweak);
            }
            if(percentModText != null)
            {
                percentModText.transform.localPosition = new 
                    Vector3(percentModText.transform.localPosition.x, 
                            percentModText.transform.localPosition.y, -farDepthTweak);
            }
            if(bottleProgressBar != null)
            {
                bottleProgressBar.transform.localPosition = new 
                    Vector3(bottleProgressBar.transform.localPosition.x, 
                            bottleProgressBar.transform.localPosition.y, -farDepthTweak);
            }
            if(modText != null)
            {
                modText.maxWidth = 14.0f;
                modText.Anchor = SpriteText.Anchor_Pos.Middle_Center;
                modText.alignment = SpriteText.Alignment_Type.Center;
                modText.transform.localPosition = new Vector3(0.0f, 
                            modText.transform.localPosition.y,
                            modText.transform.localPosition.z);
                
            }
        }
    }

    /// <summary>
    /// The prompt reads "Checking Code..." until CodeUnlockDelegate replaces it. ENTERED_CODE is
    /// logged on every submit; the success event is logged only in the callback.
    /// </summary>
    private void SubmitButtonPressed()
    {
        if(codeField == null)
        {
            return;
        }
        AudioManager.Play("Button_tap");
        promptText.SetColor(Color.white);
        promptText.Text = "Checking Code...";

        User.MainUser().UnlockCode(codeField.Text, CodeUnlockDelegate);
        
        Analytics.LogPlayerEvent(AnalyticKeys.EventID.ENTERED_CODE);
    }
    
    private void ExitButtonPressed()
    {
        BackOutOfPanel();
    }

    public void BackOutOfPanel()
    {
        // Refreshing before leaving also pushes the latest percentage to the main panel's bottle
        // through UpdateBootleDisplays.
        RefreshPanel();
        AudioManager.Play("Button_tap");
        MenuSystem.Instance.BringInPanel("MainPanel");
        IsOpen = false;
    }

    void EquipButtonPressed()
    {
        AudioManager.Play("Button_tap");
        // currentItemSelected is a list position, so this picks the item at the current scroll
        // point. Its PropName becomes the lightsaber hilt.
        StoreItemContainer sc = storeItemList.GetItem(currentItemSelected).gameObject.GetComponent<StoreItemContainer>();
        if(sc == null)
        {
            return;
        }
        
        LightSaber.Instance.CurrentHilt = sc.PropName;
    }
    
    private void TextFieldPressed()
    {
        if(codeField == null)
        {
            return;
        }
        AudioManager.Play("Button_tap");
    }
    void ScrollToSelectedItem()
    {
        // Comparing scaled positions means any scroll motion, however small, counts as a change
        // and triggers SetupSelectedItem.
        fLastScrollPossition = storeItemList.ScrollPosition * storeItemList.Count;
        if(scrollListPos == fLastScrollPossition)
        {
            return;
        }
        SetupSelectedItem();
    }
    
    void SetupSelectedItem()
    {   
        // A panel without percentText or modText never updates its selection.
        if(currentItemSelected < 0 ||
           percentText == null ||
           modText == null)
        {
            return;
        }
        scrollListPos = storeItemList.ScrollPosition * storeItemList.Count;
        // A negative value, such as scrolling past the top, is clamped to 0, and nothing is
        // selected this frame.
        if(scrollListPos < 0)
        {
            scrollListPos = 0;
            return;
        }
        // Truncation picks the item whose slot the scroll point is in, so 2.7 selects list
        // position 2.
        currentItemSelected = (int)scrollListPos;
        IUIListObject item = storeItemList.GetItem(currentItemSelected);
        if(item == null)
        {
            return;
        }
        StoreItemContainer sc = item.gameObject.GetComponent<StoreItemContainer>();
        // The progress bar follows the new selection before the text is updated.
        UpdateBootleDisplays();
        // The text is skipped when modText already shows the bare name.
        if(modText.Text != sc.CharName)
        {
            if(!AppSettings.Instance().AppHasPromotions())
            {
                if(linkButton != null)
                {
                    // For unlocked items, the name is shown and the link button is set to z -40,
                    // like the other widgets pushed back in Start.
                    if(sc.CurrentStatus == ItemStatus.unlocked || sc.CurrentStatus == ItemStatus.easter_egg_unlocked)
                    {
                        modText.Text = sc.CharName;
                        linkButton.transform.localPosition = new 
                        Vector3(linkButton.transform.localPosition.x, 
                        linkButton.transform.localPosition.y, -farDepthTweak);
                    }
                    else if(sc.CurrentStatus == ItemStatus.easter_egg)
                    {

                        // Specific CharName values get their own message and one of the two link
                        // positions. Any other easter egg gets the default message at the first
                        // position.
                        if (sc.CharName == "Wookiee#")
                        {
                            modText.Text = "Go to                                  and watch 'Thoughts From the Dark Side - Sebulba' for hints to release this character.";
                            linkButton.transform.localPosition = facebookLinkPos;
                        }
                        else if (sc.CharName == "Count Dooku's# Lightsaber")
                        {
                            modText.Text = "On 3/8/12, go to                                  and watch 'Thoughts From the Dark Side - Darth Thought' for hints to release this lightsaber.";
                            linkButton.transform.localPosition = facebookLinkPos4;
                        }
                        else if (sc.CharName == "Padme Naberrie#")
                        {
                            modText.Text = "On 3/1/12, go to                                  and watch 'Thoughts From the Dark Side - Anakin's Got Game' for hints to release this character.";
                            linkButton.transform.localPosition = facebookLinkPos4;
                        }
                        else
                        {
                            modText.Text = "Go to                                  and watch 'Yoda. Maul. The Ultimate Brawl' for hints to release this object.";
                            linkButton.transform.localPosition = facebookLinkPos;
                        }
                    }
                    else
                    {
                        // Locked and temporarily unlocked items show the raw unlock time string
                        // after the name.
                        modText.Text = sc.CharName + " will be available on " +
                                    sc.UnlockRawTime;
                        linkButton.transform.localPosition = new 
                        Vector3(linkButton.transform.localPosition.x, 
                        linkButton.transform.localPosition.y, -farDepthTweak);
                    }
                }
            }
            else
            {
                // With promotions, only the name is shown and linkButton is left where it is.
                modText.Text = sc.CharName;
            }
        }
    }
    public void RefreshPanel()
    {
        // Does nothing on an empty list; LoadScrollListData must populate it first.
        if(storeItemList.Count > 0)
        {
            TargetUnlockManager.Instance.RefreshDates();
            TargetUnlockManager.TargetUnlockData[] tuData = 
                TargetUnlockManager.Instance.GetTargetUnlockArray();
            
            // UpdateBootleDisplays returns the current unlock's array index, which is mapped to a
            // list position. For example, array index 5 with two earlier entries removed gives
            // position 3. A result of 0, -1 or past the end scrolls to the top.
            int curSBIndex = ListIndex(UpdateBootleDisplays());
            
            // Scroll to the idx
            if(curSBIndex <= 0 || curSBIndex >= storeItemList.Count)
            {
                storeItemList.ScrollToItem(0, 0.0f);
                currentItem = 0;
            }
            else
            {
                storeItemList.ScrollToItem(curSBIndex, 0.0f);
                currentItem = curSBIndex;
            }
            // Items from the fourth onward are hidden before the selection is re-derived at the
            // new scroll point.
            FixScrollList();
            SetupSelectedItem();
            
            // Update the status of the items
            for( int i = 0; i < storeItemCount; i++)
            {
                // Each list slot is mapped back to its array entry. Easter eggs are unlocked only
                // when UNLOCK_VALID. Other entries are unlocked at full progress or UNLOCK_VALID,
                // temporarily unlocked at UNLOCK_TEMP_VALID, and otherwise locked.
                TargetUnlockManager.TargetUnlockData tuDataPtr = tuData[ArrayIndex(i)];
                ItemStatus status = ItemStatus.locked;
                if(tuDataPtr.unlockInitialType == (int)MsgNames.UnlockInitalType.UNLOCK_EE)
                {
                    if(tuDataPtr.unlockCurrentState == (int)MsgNames.UnlockCurrentType.UNLOCK_VALID)
                    {
                        status = ItemStatus.easter_egg_unlocked;
                    }
                    else
                    {
                        status = ItemStatus.easter_egg;
                    }
                }
                else
                {
                    if(tuDataPtr.unlockProgress >= 1.0f 
                       || tuDataPtr.unlockCurrentState == (int)MsgNames.UnlockCurrentType.UNLOCK_VALID)
                    {
                        // TargetUnlockData is a reference type, so this clamp writes into the
                        // manager's array. It keeps the shown percent at 100; a progress of 1.2
                        // would otherwise show 120.
                        tuDataPtr.unlockProgress = 1.0f;
                        status = ItemStatus.unlocked;
                    }
                    else 
                        if(tuDataPtr.unlockCurrentState == (int)MsgNames.UnlockCurrentType.UNLOCK_TEMP_VALID)
                    {
                        status = ItemStatus.tempunlocked;
                    }
                    else 
                        if(tuDataPtr.unlockCurrentState == (int)MsgNames.UnlockCurrentType.UNLOCK_VALID)
                    {
                        status = ItemStatus.unlocked;
                    }                    
                }

                float progress = tuDataPtr.unlockProgress * 100.0f;
                string name = ChangeString.Instance.RemoveUnderScores(tuDataPtr.targetName);
                string uTime = tuDataPtr.unlockRawTime;
                // unlockLocalTime is treated as hours and converted to seconds, so 2 becomes 7200.
                float timeTillClose = tuDataPtr.unlockLocalTime * 60.0f * 60.0f;
                StoreItemContainer sc = storeItemList.GetItem(i).gameObject.GetComponent<StoreItemContainer>();
                sc.SetData(i, name, uTime, timeTillClose, progress, status);
            }            
        }  
    }
    
    // Loads the items into the list
    public void LoadScrollListData()
    {
        // Clearing first stops a repeat load from duplicating items.
        if(storeItemList.Count != 0)
        {
            // Hopefully just removing and readding to the list will push things to the right places
            storeItemList.ClearList(false);
        }
        
        TargetUnlockManager.TargetUnlockData[] tuData = TargetUnlockManager.Instance.GetTargetUnlockArray();
        storeItemCount = tuData.Length;
        for( int i = 0; i < storeItemCount; i++)
        {
            // Get the store item  
            TargetUnlockManager.TargetUnlockData tuDataPtr = tuData[i];
            ItemStatus status = ItemStatus.locked;
            if(tuDataPtr.unlockInitialType == (int)MsgNames.UnlockInitalType.UNLOCK_EE)
            {
                if(tuDataPtr.unlockCurrentState == (int)MsgNames.UnlockCurrentType.UNLOCK_VALID)
                {
                    status = ItemStatus.easter_egg_unlocked;
                }
                else
                {
                    status = ItemStatus.easter_egg;
                }
            }
            else 
            {
                if(tuDataPtr.unlockProgress >= 1.0f
                   || tuDataPtr.unlockCurrentState == (int)MsgNames.UnlockCurrentType.UNLOCK_VALID)
                {
                    tuDataPtr.unlockProgress = 1.0f;
                    status = ItemStatus.unlocked;
                }
                else if(tuDataPtr.unlockCurrentState == (int)MsgNames.UnlockCurrentType.UNLOCK_VALID)
                {
                    status = ItemStatus.unlocked;
                }  
            }
            // This check runs after the ladder above, so UNLOCK_TEMP_VALID overrides every status
            // set there, easter-egg ones included.
            if(tuDataPtr.unlockCurrentState == (int)MsgNames.UnlockCurrentType.UNLOCK_TEMP_VALID)
            {
                 status = ItemStatus.tempunlocked;
            }
            float progress = tuDataPtr.unlockProgress * 100.0f;
            string name = ChangeString.Instance.RemoveUnderScores(tuDataPtr.targetName);
            string uTime = tuDataPtr.unlockRawTime;
            
            // Create the property store item
            StoreItemContainer sc = (StoreItemContainer)storeItemList.CreateItem(storeItemPrefab);
            // The id is the array index at creation and the remaining time starts at 0;
            // RefreshPanel fills in the real time later.
            sc.SetData(i, name, uTime, 0.0f, progress, status);
            
            // Props become hilts and are also registered with the game mode panel. Backgrounds and
            // characters get their own types, and any other content type is not selectable.
            if(tuDataPtr.contentType == (int)MsgNames.TargetType.PROP)
            {
                sc.SetItemType(ItemType.hilt);
                if(MenuSystem.Instance.gameModePanel != null)
                {
                    MenuSystem.Instance.gameModePanel.CreateHiltObject(tuDataPtr.prefabName, 
                                                                       tuDataPtr.targetName,
                                                                       uTime,
                                                                       tuDataPtr.unlockAlliegence,
                                                                       tuDataPtr.unlockColor,
                                                                       status);
                }
            }
            else if(tuDataPtr.contentType == (int)MsgNames.TargetType.BACKGROUND)
            {
                sc.SetItemType(ItemType.background);
            }
            else if(tuDataPtr.contentType == (int)MsgNames.TargetType.CHARACTER)
            {
                sc.SetItemType(ItemType.character);
            }else
            {
                sc.SetItemType(ItemType.nonSelectable);
            }
            sc.SetItemIcon(tuDataPtr.prefabName);
            // Unless IsShowAllItems is on, an item whose prefab name matches no child of
            // storeItemsHolder is removed right after it is created.
            if(!UIPreferences.IsShowAllItems)
            {
                if(FindStoreIconPrefab(tuDataPtr.prefabName) == null)
                {
                    storeItemList.RemoveItem(sc, true);
                }
            }
        }
        
        // Update the id of the icons. We are doing this so the users will not know them
        if(!UIPreferences.IsShowAllItems)
        {
            // After removals, ids are renumbered to contiguous list positions from 0 to Count
            // minus 1.
            storeItemCount = storeItemList.Count;
            for( int i = 0; i < storeItemCount; i++)
            {
                StoreItemContainer sc = storeItemList.GetItem(i).gameObject.GetComponent<StoreItemContainer>();
                sc.SetID(i);        
            }
        }
        
        // The same scroll-to-current-unlock rule as RefreshPanel, but guarded by the list count.
        int curSBIndex = ListIndex(UpdateBootleDisplays());
        
        int scrollListcount = storeItemList.Count;
        
        // Scroll to the idx
        if(scrollListcount > 0)
        {
            if(curSBIndex <= 0 || curSBIndex >= storeItemList.Count)
            {
                storeItemList.ScrollToItem(0, 0.0f);
                currentItem = 0;
            }
            else
            {
                storeItemList.ScrollToItem(curSBIndex, 0.0f);
                currentItem = curSBIndex;
            }
            FixScrollList();
            SetupSelectedItem();
        }
    }
    
    /// <summary>
    /// Works out the main bottle value and the selected value, both from 0 to 1; a community
    /// percentage of -1 means none. If the selection differs from the current unlock, the selection
    /// shows its own progress, and the main bottle is full when nothing is being unlocked.
    /// Otherwise, with no community value, both use the current entry's progress, or 1 when there
    /// is none. For example, community 0.4 with the current entry selected gives 40% for both.
    /// Returns the current unlock index.
    /// </summary>
    private int UpdateBootleDisplays()
    {
        // Check to see if user has been community unlocked
        float bottlePercent = (float)User.MainUser().CommunityUnlockPrecentage();
        // Get current index
        int bottleIndex = TargetUnlockManager.Instance.CurrentUnlockedIndex;
        TargetUnlockManager.TargetUnlockData[] tuData = TargetUnlockManager.Instance.GetTargetUnlockArray();
        float currentPercentage = 0.0f;
        float selectedPercentage = 0.0f;
        if(bottlePercent != -1.0f)
        {
            currentPercentage = bottlePercent;
            selectedPercentage = bottlePercent;
        }
        int selectedIndex = ArrayIndex(currentItemSelected);
        if(selectedIndex != bottleIndex && selectedIndex != -1)
        {
            selectedPercentage = tuData[selectedIndex].unlockProgress;
            if(bottleIndex == -1)
            {
                currentPercentage = 1.0f;
            }
        }
        else if(bottlePercent == -1.0f)
        {
            if(bottleIndex == -1)
            {
                currentPercentage = 1.0f;
                selectedPercentage =1.0f;
            }
            else
            {
                selectedPercentage = tuData[bottleIndex].unlockProgress;
                currentPercentage = selectedPercentage;           
            }
        }
        
        
        // Update Bottle Displays
        if(MenuSystem.Instance.mainPanel != null)
        {
            // The main panel takes a value from 0 to 100, while the bar takes 0 to 1.
            MenuSystem.Instance.mainPanel.SetMainBottlePercent(currentPercentage*100.0f);
        }
        // Text is rewritten only when the bar value changes. The int cast truncates, so 0.999
        // shows 99%.
        if(bottleProgressBar.Value != selectedPercentage)
        {
            bottleProgressBar.Value = selectedPercentage;
            percentText.Text = ((int)(selectedPercentage*100.0f)).ToString() + "%";        
        }
        
        return bottleIndex;
    }
    
    void Update()
    {
        if(storeItemList == null)
        {
            return;
        }
        // Polled every frame, so scrolling alone updates the selection without any event.
        ScrollToSelectedItem();
    }
    
    /// <summary>
    /// The unlock array index of the list item at inListIndex, or -1. Items without an icon are
    /// dropped from the list, so list and array positions can differ.
    /// </summary>
    int ArrayIndex(int inListIndex)
    {
        // Entries are matched by PropName against prefab names. An empty slot gives -1, as does a
        // name with no entry.
        IUIListObject item = storeItemList.GetItem(inListIndex);
        if(item == null)
        {
            return -1;
        }
        return TargetUnlockManager.Instance.FindUnlockableIndexWithPrefabName(item.gameObject.GetComponent<StoreItemContainer>().PropName);
    }
    
    /// <summary>
    /// The list position of unlock array entry inArrayIndex, or -1 when it is not in the list.
    /// </summary>
    int ListIndex(int inArrayIndex)
    {
        // A linear scan in which each step runs a prefab-name lookup. A negative input returns -1
        // without scanning.
        for(int i = 0; inArrayIndex >= 0 && i < storeItemList.Count; i++)
        {
            if(ArrayIndex(i) == inArrayIndex)
            {
                return i;
            }
        }
        return -1;
    }
    
    public void FixScrollList()
    {
        // The first three items are left as they are, and every item from the fourth onward is
        // hidden.
        for(int i = 3; i < storeItemList.Count;i++)
        {
            StoreItemContainer sc = storeItemList.GetItem(i).gameObject.GetComponent<StoreItemContainer>();
            sc.Hide(true);
        }
    }
    
    public string GetCurrentItemTime()
    {
        if(currentItem < 0)
        {
            return string.Empty;
        }
        
        // Returns a prettified string describing an amount of time
        TargetUnlockManager.TargetUnlockData[] tuData = TargetUnlockManager.Instance.GetTargetUnlockArray();
        TargetUnlockManager.TargetUnlockData tuDataPtr = tuData[currentItem];  

        // For all
        // Check for local end timer
        long time = MTime.ConstantTimeStamp();
        // This reduces to end minus now, so it goes negative once the end has passed, and every
        // unit shown then goes negative too.
        time = tuDataPtr.unlockTempTimeEnd - tuDataPtr.unlockTempTimeStart - 
                    (time - tuDataPtr.unlockTempTimeStart);

        // For example, 90061 seconds splits into 1 day, 1 hour, 1 minute and 1 second.
        long seconds = time % 60;
        long minutes = time / 60;
        long hours = minutes / 60;
        minutes = minutes % 60;
        long days = hours / 24;
        hours = hours % 24;
        
        string endTime = string.Empty;
        // Each unit appears only when it or a larger unit is nonzero, except minutes, which check
        // only hours. So 86400 seconds prints "1 D 0 H 0 Secs".
        if(days != 0)
        {
            endTime = endTime + days + " D ";
        }
        if(hours != 0 || days != 0)
        {
            endTime = endTime + hours + " H ";
        }
        if(minutes != 0 || hours != 0)
        {
            endTime =  endTime + minutes + " M ";
        }
        endTime = endTime + seconds + " Secs";
        
        return endTime;
        
    }
    
    /// <summary>
    /// Searches only the direct children of storeItemsHolder for an exact name match; the first
    /// match wins. Returns null when the holder is unset or nothing matches.
    /// </summary>
    public GameObject FindStoreIconPrefab(string name)
    {
        if(storeItemsHolder != null)
        {
            foreach (Transform child in storeItemsHolder.transform)
            {
                string iconName = child.gameObject.name;
                if(iconName == name)
                {
                    return child.gameObject;
                }
            }
        }
        return null;
    }
}
