/*
 * Drives the pre-game setup screen, where the player switches between time-trial and survival
 * modes and between light and dark allegiance, cycles through the hilts of the chosen side, and
 * starts the game. CreateHiltObject builds the hilt GameObjects into two lists, and
 * UpdateHiltLockStatus changes their lock states. UpdateSaberInfo reads the current list index and
 * the hilt's status to place the hilt, set the blade colors and name text, and allow or block
 * play. After a side change, UpdateAllegiance sets a flag before calling UpdateSaberInfo(false),
 * so a remembered hilt that is locked falls back to the first one. Items are shown and hidden
 * mostly by moving them along z and toggling renderers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameModePanel : BaseLvlPanel
{
	
	public UIStateToggleBtn gameModeButton;
	public UIStateToggleBtn allegianceButton;
	public UIStateToggleBtn peekingYoda;
	public UIStateToggleBtn peekingMaul;
	public UIStateToggleBtn unlockIcon;
	public UIStateToggleBtn saberBlade;
	public PackedSprite saberBladeCore;
	public UIButton saberButton;
	public UIButton playButton;	
	public UIButton backButton;
	public SpriteText hiltText;	
	public SpriteText lockedText;	
	public UIButton uncapLink;	
	public UIButton fbLink;	
	public GameObject hilts;
	/// <summary>
	/// Hilts offered on the light side. CreateHiltObject adds to this list, and a hilt whose
	/// allegiance is neither light nor dark sits in both lists as the same object.
	/// </summary>
	public List<GameObject> lightSideHilts;
	public List<GameObject> darkSideHilts;
	/// <summary>
	/// Index of the selected hilt in each list, kept across side changes so each side remembers its
	/// own pick.
	/// </summary>
	private int currentHiltLight;
	private int currentHiltDark;
	/// <summary>
	/// Set by UpdateAllegiance and cleared by the next UpdateSaberInfo that gets past its null
	/// check, which then drops a locked selection back to index 0.
	/// </summary>
	private bool allegianceSwitched = false;
	/// <summary>
	/// True while the selected hilt is locked or an easter egg; PlayButtonPressed ignores presses
	/// while it is set.
	/// </summary>
	private bool playDisabled = false;
	
	/// <summary>
	/// z = -2, used when placing the play button and lock text into view.
	/// </summary>
	private float zDepthTweak = -2.0f;
	/// <summary>
	/// Items parked out of view go to z = -40; the value is negated at every use.
	/// </summary>
	private float farDepthTweak = 40.0f;
	
	/// <summary>
	/// Local position given to the specially named dark hilt, in place of the origin used for every
	/// other selected hilt.
	/// </summary>
	private Vector3 dookuHiltPos = new Vector3(0.7811021f, 0.751293f, 0.0f);
	
	/// <summary>
	/// Static, so other panels can see whether this panel is up. MainPanel sets it true when it
	/// brings this panel in, and play or back set it false.
	/// </summary>
	public static bool IsOpen = false;
	
	// Use this for initialization
	public new void Start () 
	{
		base.Start();
		
		// Each name matches a handler below with "Pressed" appended; a button left unassigned is
		// simply not wired.
		if(gameModeButton != null)
		{
			SetupToggleBtnPressed(this, gameModeButton, "GameModeButton");	
		}
		
		if(allegianceButton != null)
		{
			SetupToggleBtnPressed(this, allegianceButton, "AllegianceButton");	
		}
		
		if(saberButton != null)
		{
			SetupButtonPressed(this, saberButton, "SaberButton");	
		}
		
		if(playButton != null)
		{
			SetupButtonPressed(this, playButton, "PlayButton");	
		}
				
		if(backButton != null)
		{
			SetupButtonPressed(this, backButton, "BackButton");	
		}
		
		// Both avatars and the lock text start hidden, and UpdateAllegiance later shows the avatar
		// for the current side.
		HideAvatarImage(true, peekingMaul);
		HideAvatarImage(true, peekingYoda);
		HideLockText(true, true, true);
	}
	
	private void GameModeButtonPressed() 
	{ 	
		if(gameModeButton == null)
		{
			return;	
		}
		
		AudioManager.Play("Tap_switch");
		
		// The shared mode flag is flipped first, then the button is redrawn from it.
		BriskGame.Instance.TimeTrial = !BriskGame.Instance.TimeTrial;
		UpdateMode();
	} 
	
	private void AllegianceButtonPressed() 
	{ 	
		AudioManager.Play("Tap_switch");
		
		BriskGame.Instance.Allegiance = !BriskGame.Instance.Allegiance;
			
		UpdateAllegiance();
	} 
	
	public void SaberButtonPressed() 
	{ 	
		AudioManager.Play("Button_tap");
		
		// true advances to the next hilt of the current side, wrapping to the first.
		UpdateSaberInfo(true);	
	} 
	
	/// <summary>
	/// hide toggles the lock text and both link buttons together, covering each button's own
	/// renderer and its GameObject's. When shown, the two booleans pick which link sits at z = 0
	/// and which is parked at z = -40. Both links must be assigned, or neither is touched.
	/// </summary>
	public void HideLockText(bool hide, bool uncapptheappShow, bool fbLinkShow) 
	{ 	
		if(lockedText != null && lockedText.renderer != null)
		{
			lockedText.renderer.enabled = !hide;
		}
		
		if(uncapLink != null && fbLink != null && 
			uncapLink.gameObject != null && fbLink.gameObject != null)
		{
			if(uncapLink.gameObject.renderer != null && fbLink.gameObject.renderer != null)
			{
				uncapLink.gameObject.renderer.enabled = !hide;
				fbLink.gameObject.renderer.enabled = !hide;
			}
			
			if(uncapLink.renderer != null && fbLink.renderer != null)
			{
				uncapLink.renderer.enabled = !hide;
				fbLink.renderer.enabled = !hide;
			}
			
			if(!hide)
			{
				if(uncapptheappShow)
				{
					uncapLink.transform.localPosition = new Vector3(uncapLink.transform.localPosition.x, uncapLink.transform.localPosition.y, 0.0f);	
				}
				else
				{
					uncapLink.transform.localPosition = new Vector3(uncapLink.transform.localPosition.x, uncapLink.transform.localPosition.y, -farDepthTweak);	
				}
			
				if(fbLinkShow)
				{
					fbLink.transform.localPosition = new Vector3(fbLink.transform.localPosition.x, fbLink.transform.localPosition.y, 0.0f);	
				}
				else
				{
					fbLink.transform.localPosition = new Vector3(fbLink.transform.localPosition.x, fbLink.transform.localPosition.y, -farDepthTweak);	
				}
			}
			else
			{
				uncapLink.transform.localPosition = new Vector3(uncapLink.transform.localPosition.x, uncapLink.transform.localPosition.y, -farDepthTweak);	
				fbLink.transform.localPosition = new Vector3(fbLink.transform.localPosition.x, fbLink.transform.localPosition.y, -farDepthTweak);	
			}
		}
	} 
	
	
	/// <summary>
	/// Shows or hides a toggle button through its renderer only; its position is left alone.
	/// </summary>
	public void HideAvatarImage(bool hide, UIStateToggleBtn btn) 
	{ 	
		if(btn == null)
		{
			return;	
		}
		
		if(btn.renderer == null)
		{
			return;	
		}
		
		btn.renderer.enabled = !hide;
		
	} 
	
	public void UpdateSaberInfo(bool inSwitchNext) 
	{ 	
		// Any missing display piece aborts the whole refresh, and allegianceSwitched then stays
		// set until a later call.
		if(saberBlade == null || saberBladeCore == null || hiltText == null || unlockIcon == null || playButton == null || lockedText == null)
		{
			return;	
		}
		
		int index;
		HiltObject hiltObject;
		string moreInfo = string.Empty;
		
		if(BriskGame.Instance.Allegiance)
		{
			if(inSwitchNext)
			{
				// Advance with wrap: with 3 hilts and currentHiltLight = 2, index becomes 3, which
				// exceeds Count - 1 = 2, so the selection returns to 0. The old hilt is parked at
				// z = -40 before the index changes.
				index = currentHiltLight + 1;
				if(lightSideHilts.Count < 1)
				{
					return;	
				}
				
				lightSideHilts[currentHiltLight].transform.localPosition = new Vector3(0.0f,0.0f,-farDepthTweak);
				
				if(index > lightSideHilts.Count - 1)
				{
					currentHiltLight = 0;
				}
				else
				{
					currentHiltLight = index;	
				}
			}
			
			hiltObject = lightSideHilts[currentHiltLight].GetComponent<HiltObject>();
			
			// After a side change, a remembered hilt that is locked is replaced by the first hilt
			// of the list, and that one is shown whatever its own status.
			if(allegianceSwitched)
			{
				if(hiltObject.ItemStatus == ItemStatus.locked)
				{
					currentHiltLight = 0;	
					hiltObject = lightSideHilts[currentHiltLight].GetComponent<HiltObject>();
				}
				allegianceSwitched = false;
			}
			
			// The run of spaces leaves a blank gap inside the sentence. This text survives only
			// while the hilt stays locked and promotions are on.
			moreInfo = "Easy does it, Jedi$. More cap codes must be entered before this Lightsaber " +
						"will be released to the galaxy. Go to" +
						 "                          " + " to learn more and enter your code.";			
			
			// The selected hilt is placed at the origin of its parent.
			lightSideHilts[currentHiltLight].transform.localPosition = Vector3.zero;
		}
		else
		{
			if(inSwitchNext)
			{
				// Same wrap-around advance as on the light side, using the dark list and index.
				index = currentHiltDark + 1;
				if(darkSideHilts.Count < 1)
				{
					return;	
				}
				
				darkSideHilts[currentHiltDark].transform.localPosition = new Vector3(0.0f, 0.0f, -farDepthTweak);	
			
				if(index > darkSideHilts.Count - 1)
				{
					currentHiltDark = 0;
				}
				else
				{
					currentHiltDark = index;	
				}
			}
			
			hiltObject = darkSideHilts[currentHiltDark].GetComponent<HiltObject>();
			
			if(allegianceSwitched)
			{
				if(hiltObject.ItemStatus == ItemStatus.locked)
				{
					currentHiltDark = 0;	
					hiltObject = darkSideHilts[currentHiltDark].GetComponent<HiltObject>();
				}
				allegianceSwitched = false;
			}
			
			
			
			// The specially named dark hilt gets its own message and its own position instead of
			// the origin.
			if(hiltObject.name == "Count_Dooku_Hilt")
			{	
				moreInfo = "On 3/8/12, go to" +
						 "                              " + 
						 "and watch " +
						 "'Thoughts from the Dark Side - Dark Thought' " +
						 "for hints to release this character.";
						
				hiltObject.transform.localPosition = dookuHiltPos;
			}
			else
			{
							
				moreInfo = "Easy does it, Sith. More cap codes must be " +
							"entered before this LightSaber " +
						"will be released to the galaxy. Go to" +
						 "                          " + " to learn more and enter your code.";
				
				darkSideHilts[currentHiltDark].transform.localPosition = Vector3.zero;	
			}
		}
		
		// Locked and easter-egg hilts block play: the icon goes to state 0, the play button is
		// parked at z = -40, and the lock text is shown with only the link this hilt needs (the
		// second link for the special hilt, the first for the others).
		if((hiltObject.ItemStatus == ItemStatus.locked || hiltObject.ItemStatus == ItemStatus.easter_egg))
		{
			unlockIcon.SetState(0);
			playDisabled = true;
			playButton.transform.localPosition = new Vector3(playButton.transform.localPosition.x, playButton.transform.localPosition.y, -farDepthTweak);
			if(hiltObject.name == "Count_Dooku_Hilt")
			{
				HideLockText(false, false, true);				
			}
			else
			{
				HideLockText(false, true, false);
			}
			lockedText.transform.localPosition = new Vector3(lockedText.transform.localPosition.x, lockedText.transform.localPosition.y, zDepthTweak);
		}
		else
		{
			// tempunlocked shows icon state 2, and fully unlocked shows state 1. Either way the
			// text is cleared, play is enabled and the hilt becomes the saber's current hilt, so a
			// locked hilt never reaches LightSaber.Instance.CurrentHilt.
			if(hiltObject.ItemStatus == ItemStatus.tempunlocked)
			{
				unlockIcon.SetState(2);
			}
			else
			{
				unlockIcon.SetState(1);
			}
			
			moreInfo = string.Empty;
			
			playDisabled = false;
			playButton.transform.localPosition = new Vector3(playButton.transform.localPosition.x, playButton.transform.localPosition.y, zDepthTweak);
			HideLockText(true, true, true);
			lockedText.transform.localPosition = new Vector3(lockedText.transform.localPosition.x, lockedText.transform.localPosition.y, -farDepthTweak);
			LightSaber.Instance.CurrentHilt = hiltObject.name;
		}
		
		// One specially named hilt uses blade state 1 and all others state 0; below, another
		// specially named hilt gets a black core instead of white.
		if(hiltObject.name == "Brisk_Hilt")
		{
			saberBlade.SetState(1);
		}
		else
		{
			saberBlade.SetState(0);
		}
		
		saberBlade.SetColor(hiltObject.BladeColor);
		if(hiltObject.name == "Dark_Hilt")
		{
			saberBladeCore.SetColor(Color.black);
		}
		else
		{
			saberBladeCore.SetColor(Color.white);
		}
		
		// The display name is upper-cased before its underscores are removed.
		hiltText.Text = ChangeString.Instance.RemoveUnderScores(hiltObject.HiltName.ToUpper());
		
		// Without promotions this runs after the status branch and overrides it for every hilt,
		// showing the lock text. The special dark hilt keeps its message with only the second link
		// and a wider text box, while the others show their unlock time with both links parked at
		// z = -40.
		if(!AppSettings.Instance().AppHasPromotions())
		{
			if(hiltObject.name == "Count_Dooku_Hilt")
			{				
				HideLockText(false, false, true);				
				lockedText.maxWidth = 14.2f;
			}
			else
			{				
				HideLockText(false, false, false);
				lockedText.maxWidth = 0.0f;	
				
				moreInfo = "This item will be available on " + hiltObject.UnlockRawTime;
			}
		}
		
		// Set last, so every branch above can replace moreInfo.
		lockedText.Text = moreInfo;
		lockedText.UpdateMesh();
	}
	
	/// <summary>
	/// Ignored while the selected hilt blocks play. Analytics go out before the switch to the GAME
	/// state: an event plus a geo event for the side, then one for the mode, where anything not
	/// TimeTrial is logged as survival.
	/// </summary>
	private void PlayButtonPressed() 
	{ 
		if(playDisabled)
		{
			return;	
		}
		
		IsOpen = false;
		
		if(BriskGame.Instance.Allegiance)
		{
			AudioManager.Play("Yoda_Intro");
		
			Analytics.LogPlayerEvent(AnalyticKeys.EventID.PLAY_GAME, 
				                     "alignment", "lightside");
			GeoLocationRun.SendFlurryGeoEvent(AnalyticKeys.EventID.LOCATION_LIGHTSIDE ,
				                              "alignment", "lightside");
		}
		else
		{
			AudioManager.Play("Darth_maul_Intro");
		
			Analytics.LogPlayerEvent(AnalyticKeys.EventID.PLAY_GAME, 
				                     "alignment", "darkside");
			GeoLocationRun.SendFlurryGeoEvent(AnalyticKeys.EventID.LOCATION_DARKSIDE ,
				                                  "alignment", "darkside");
		}
		
		// Flurry Game Mode
		if(BriskGame.Instance.TimeTrial)
		{
			Analytics.LogPlayerEvent(AnalyticKeys.EventID.PLAY_GAME, 
				                     "game_mode", "time_trial");	
		}
		else
		{
			Analytics.LogPlayerEvent(AnalyticKeys.EventID.PLAY_GAME, 
				                     "game_mode", "survival");
		}
		
		StateMachine.MainInstance().SwitchState("GAME");
	} 
	
	private void BackButtonPressed() 
	{ 
		BackOutOfPanel();
	} 
	
	/// <summary>
	/// Shared by the back button handler; IsOpen is cleared after the main panel is brought in.
	/// </summary>
	public void BackOutOfPanel() 
	{ 
		AudioManager.Play("Button_tap");
		MenuSystem.Instance.BringInPanel("MainPanel");
		IsOpen = false;
	}
	
	/// <summary>
	/// A true Allegiance means light side: the toggle and avatar states are set, that side's avatar
	/// is shown, and the other side's selected hilt is parked at z = -40. The flag is set before
	/// UpdateSaberInfo(false), which reads and clears it, so the current side's hilt is shown
	/// without advancing. Menu pieces are then found again and recolored.
	/// </summary>
	public void UpdateAllegiance()
	{
		if(allegianceButton == null || peekingYoda == null || peekingMaul == null)
		{
			return;	
		}
		
		if(BriskGame.Instance.Allegiance)
		{
			allegianceButton.SetState(0);
			peekingYoda.SetState(0);
			peekingMaul.SetState(1);
			HideAvatarImage(true, peekingMaul);
			HideAvatarImage(false, peekingYoda);
			
			// The count check keeps an empty list from being indexed.
			if(darkSideHilts.Count > 0)
			{
				darkSideHilts[currentHiltDark].transform.localPosition = new Vector3(0.0f,0.0f,-farDepthTweak);	
			}
		}
		else
		{
			allegianceButton.SetState(1);
			peekingYoda.SetState(1);
			peekingMaul.SetState(0);	
			HideAvatarImage(false, peekingMaul);
			HideAvatarImage(true, peekingYoda);
			
			if(lightSideHilts.Count > 0)
			{
				lightSideHilts[currentHiltLight].transform.localPosition = new Vector3(0.0f,0.0f,-farDepthTweak);
			}
		}
		
		allegianceSwitched = true;
		
		UpdateSaberInfo(false);
		
		InterfaceManager.Instance.FindAllMenuPieces();
		InterfaceManager.Instance.ColorAllMenuPieces();
	}
	
	/// <summary>
	/// Button state 0 means time trial and 1 means the other mode.
	/// </summary>
	public void UpdateMode()
	{
		if(BriskGame.Instance.TimeTrial)
		{
			gameModeButton.SetState(0);
		}
		else
		{
			gameModeButton.SetState(1);
		}
	}
	
	/// <summary>
	/// Sets the status of the first hilt whose PrefabName matches, searching the light list first;
	/// no match does nothing. The display is not refreshed here, so the change shows on the next
	/// UpdateSaberInfo.
	/// </summary>
	public void UpdateHiltLockStatus(string prefabName, ItemStatus status)
	{
		int lightSideCount = lightSideHilts.Count;
		for(int i = 0; i < lightSideCount; i++)
		{
			GameObject hiltObject = lightSideHilts[i];
			HiltObject hilt = hiltObject.GetComponent<HiltObject>();
			if(hilt.PrefabName == prefabName)
			{
				hilt.ItemStatus = status;
				return;
			}
		}
		
		int darkSideCount = darkSideHilts.Count;
		for(int i = 0; i < darkSideCount; i++)
		{
			GameObject hiltObject = darkSideHilts[i];
			HiltObject hilt = hiltObject.GetComponent<HiltObject>();
			if(hilt.PrefabName == prefabName)
			{
				hilt.ItemStatus = status;
				return;
			}
		}
	}
	
	/// <summary>
	/// Builds a GameObject named inName with a HiltObject component, parents it under hilts and
	/// parks it at z = -40 until it is selected. The name matters because UpdateSaberInfo compares
	/// hiltObject.name against special names.
	/// </summary>
	public void CreateHiltObject(string inName, string inDisplayName, string inUnlockRawTime, string inAllegiance, string inColorName, ItemStatus inItemStatus)
	{
		GameObject newObject = new GameObject(inName);
		HiltObject hiltObject = newObject.AddComponent<HiltObject>();
		hiltObject.SetHiltObject(inName, inDisplayName, inUnlockRawTime, inColorName, inItemStatus);
		newObject.transform.parent = hilts.transform;
		newObject.transform.localPosition = new Vector3(0.0f, 0.0f, -farDepthTweak);
		
		// Allegiance strings are compared exactly; anything other than light or dark puts the same
		// object in both lists, so either side can select it.
		if(inAllegiance == "light")
		{
			lightSideHilts.Add(newObject);	
		}
		else if(inAllegiance == "dark")
		{
			darkSideHilts.Add(newObject);	
		}
		else
		{
			lightSideHilts.Add(newObject);	
			darkSideHilts.Add(newObject);	
		}
	}
}
