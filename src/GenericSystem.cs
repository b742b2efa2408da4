/*
 * Shows one shared dialog panel for many in-game messages and passes its button presses back to a
 * handler chosen for each message. Awake takes the UIPanelManager on this same object and
 * registers the GenericPanel-tagged object with it. The message methods fill in the title, button
 * captions, body texts, an optional link and a callback through the full BringInGenericPanel
 * overload. That overload plays a sound, shows the panel, recolors menu pieces and marks the panel
 * open. The private handlers receive the pressed button ID, and most of them only dismiss, which
 * clears the open flag and the panel's UpdateText2.
 */
using UnityEngine;

public class GenericSystem : MonoBehaviour // singleton
{
	#region InspectorVariables
	
	UIPanelManager									genericSystemPanelManager; 		// holds the panels
	[HideInInspector]public	GenericPanel			genericPanel;
	
	#endregion 
	
	public		static	bool							isPaused = false;
	/// <summary>
	/// BringInNewsPanel sets this and NewsInput reads it. The news panel is opened with null
	/// callback data, so the URL has to be kept here between the two calls.
	/// </summary>
	private				string 							newsButtonUrl;
	
	/// <summary>
	/// Set to true at the end of a BringInGenericPanel call that gets past its null check, and set
	/// to false by GenericSystemPanelManagerDismiss. CanBackOutOfPanel reports its value.
	/// </summary>
	private				bool	mPanelIsOpen=false;
	
	/// <summary>
	/// These are link positions handed to the panel. The long variant sits lower (y -0.88 versus
	/// -0.56), and BringInUnavailable picks it for longer item names.
	/// </summary>
	private Vector3 uncapLinkPos = new Vector3(-3.3f, -0.56f, 0);
	private Vector3 uncapLinkPosLong = new Vector3(-3.3f, -0.88f, 0);
	/// <summary>
	/// Link positions for the locked easter-egg messages. The first and second messages use
	/// different heights, and the third and fourth share facebookLinkPos4.
	/// </summary>
	private Vector3 facebookLinkPos = new Vector3(-0.78f, 0.73f, 0);
	private Vector3 facebookLinkPos2 = new Vector3(-0.78f, 1.05f, 0);
	private Vector3 facebookLinkPos4 = new Vector3(2.3f, 1.05f, 0);

	private static GenericSystem mInstance;
	/// <summary>
	/// On first use, finds the object tagged GenericSystem and caches its component. It returns
	/// null while no such object exists and searches again on each later call until one is found.
	/// </summary>
	public static GenericSystem		Instance		{get {
		
		
		if (mInstance == null)
        {
            GameObject go = GameObject.FindWithTag("GenericSystem");
            if (go != null)
			{
                    mInstance = go.GetComponent<GenericSystem>();
			}
		}
		return mInstance;
	}}
	
	#region PanelInterface
	
	public	void	GenericSystemPanelManagerDismiss()
	{
		
		// Hides the panel at once and then resets what the BringIn methods set: UpdateText2, which
		// BringInTempUnlocked turns on, and the open flag.
		genericSystemPanelManager.DismissImmediate();	
		
		genericPanel.UpdateText2=false;
		
		mPanelIsOpen = false;
	}

	public	void	BringInPanel(string	inPanelName)
	{
		// Unity appends "(Clone)" to the names of instantiated objects, so the panel is requested
		// from the manager under that suffixed name.
		genericSystemPanelManager.BringIn(inPanelName + "(Clone)");
		
		// Pieces are found again before coloring because ColorAllMenuPieces only works on the
		// array that FindAllMenuPieces last cached.
		InterfaceManager.Instance.FindAllMenuPieces();
		
		InterfaceManager.Instance.ColorAllMenuPieces();
	}
	
	public	void	AddPanelToManager(GameObject	inPanel)
	{
		// Quietly ignores a missing manager or a missing panel, registering nothing.
		if ((genericSystemPanelManager == null) || (inPanel == null))
		{
			return;
		}
		
		// The panel is reparented under the manager's transform before the manager registers it as
		// a child.
		inPanel.transform.parent = genericSystemPanelManager.transform;
		
		genericSystemPanelManager.AddChild(inPanel);
	}
	
	
	
	#endregion
	
	
	#region SetUp
	
	public void	SetupPanels()
	{
		// Only the first call registers the panel. Later calls find genericPanel already set and
		// do nothing.
		if (genericPanel == null)
		{
			GameObject genericPanelObject = GameObject.FindWithTag("GenericPanel");
			genericPanel = genericPanelObject.GetComponent<GenericPanel>();
			AddPanelToManager(genericPanelObject);
			
		}
	}
	
	public	bool	IsGenericPanelInUse()
	{
		// True only when the manager's current panel is the exact UIPanelBase component on the
		// generic panel's object.
		return(genericSystemPanelManager.CurrentPanel == genericPanel.GetComponent<UIPanelBase>());
	}
	
	public	bool	CanBackOutOfPanel()
	{

		return mPanelIsOpen;
	}
		
	#endregion
	
	
	#region MonoBehavior
	
	void	Awake()
	{
	 // The manager is read from this object before SetupPanels runs, because AddPanelToManager
	 // ignores the panel while the manager is still null.
	 if (genericSystemPanelManager == null)
		{
			genericSystemPanelManager = gameObject.GetComponent<UIPanelManager>();
		}
	SetupPanels();
	}
	
	#endregion
		
	public	void	BringInGenericPanel(
		bool							inShowImages,
		string							inPanelTitle,
		string							inButtonText0,
		string							inButtonText1,
		string							inButtonText2,
		string							inText1,
		string							inText2,
		string							inText3,
		GenericPanel.PanelInputDelegate	inputDelegate,
		object							inData,
		bool  							inUpdateText2)
	{
		// This shorter overload shows no link: it passes a null link name, a null URL and a zero
		// position.
		this.BringInGenericPanel(inShowImages, inPanelTitle, inButtonText0,
								 inButtonText1, inButtonText2, inText1,
								 inText2, inText3, inputDelegate, inData,
								 inUpdateText2, null, null,Vector3.zero);
		
	}
	
	public	void	BringInGenericPanel(
		bool							inShowImages,
		string							inPanelTitle,
		string							inButtonText0,
		string							inButtonText1,
		string							inButtonText2,
		string							inText1,
		string							inText2,
		string							inText3,
		GenericPanel.PanelInputDelegate	inputDelegate,
		object							inData,
		bool  							inUpdateText2,
		string 							appLinkName,
		string 							linkURL,
		Vector3 						linkPos)
	{
		// If the panel or its briskBottleWave reference is missing, the call returns before any
		// sound, display or state change, so mPanelIsOpen keeps its old value.
		if ((genericPanel == null) || (genericPanel.briskBottleWave == null))
		{
			return;
		}
		
		// The order is: sound, show the panel (which also recolors menu pieces), fill in its data,
		// then mark it open.
		AudioManager.Play("Dialog_open");

		BringInPanel("GenericPanel");
		
		genericPanel.SetDataForPanel(inShowImages, inPanelTitle, inButtonText0, inButtonText1, inButtonText2,
									inText1, inText2, inText3, inputDelegate, inData, inUpdateText2, appLinkName, linkURL, linkPos);
		
		mPanelIsOpen = true;
	}
	
	public	void	BringInNewsPanel(string inNewsTitle, string inNews, string inButtonText, string inUrl)
	{
		newsButtonUrl = inUrl;
		
		// The caption goes into the second button slot, so button ID 1 is the one NewsInput treats
		// as the link.
		this.BringInGenericPanel(true, inNewsTitle, string.Empty, inButtonText, string.Empty, inNews,
								string.Empty, string.Empty, NewsInput, null, false);
		
	}
	
	public	void	BringInUnavailable(string	objectTypeName)
	{
		Vector3 usePos = uncapLinkPos;
		
		// Names longer than nine characters use the lower link position; for a 10-character name,
		// usePos becomes (-3.3, -0.88, 0). A null name keeps the short position and is joined into
		// the text as an empty string.
		if (objectTypeName != null && objectTypeName.Length > 9) {
			usePos = uncapLinkPosLong;
		}
		
		this.BringInGenericPanel(true, "Item Unavailable", string.Empty,
			string.Empty, string.Empty, "Easy does it, Jedi$. More cap codes must be entered before this "
			+ objectTypeName + " will be released to the galaxy. Go to \n" + 
			"                      to learn more and enter your code." , 
		string.Empty, string.Empty, UnavailableInput, null, false, "codes-promo.example", "http://www.codes-promo.example", usePos);
	}

	public	void	BringInNoUnlockables()
	{
		this.BringInGenericPanel(true, "No Unlockables", string.Empty,
			string.Empty, string.Empty, 
			"There is nothing else available to unlock at this time. Check back soon for more unlockable content!", 
		string.Empty, string.Empty, UnavailableInput, null, false);
	}
	
	public	void	BringInEasterEggLocked(string objectTypeName)
	{
		
	this.BringInGenericPanel(true, "Item Unavailable!", string.Empty,
			string.Empty, string.Empty, 
			"Go to " +
			"                               and watch 'Yoda. Maul. The ultimate brawl' for hints to release this " + objectTypeName + 
			".", 
		string.Empty, string.Empty, EasterEggLockedInput, null, false, "zestly.example", "http://www.zestly.example", facebookLinkPos);
		
		// The sound is played after the panel call and regardless of it, so it still plays if
		// BringInGenericPanel returned early.
		AudioManager.Play("unlock_item");
	}

	public	void	BringInEasterEgg2Locked(string objectTypeName)
	{
		
	this.BringInGenericPanel(true, "Item Unavailable!", string.Empty,
			string.Empty, string.Empty, 
			"Go to " +
			"                              and watch 'Thoughts From the Dark Side - Sebulba' for hints to release this "
		 	+ objectTypeName + ".", 
		string.Empty, string.Empty, EasterEggLockedInput, null, false, "zestly.example", "http://www.zestly.example", facebookLinkPos2);
		
		AudioManager.Play("unlock_item");
	}
	
	public	void	BringInEasterEgg3Locked(string objectTypeName)
	{
		
		// Uses the same link position as BringInEasterEgg4Locked.
		this.BringInGenericPanel(true, "Item Unavailable!", string.Empty,
		string.Empty, string.Empty, 
		"On 3/8/12, go to " +
		"                              and watch 'Thoughts From the Dark Side - Darth Thought' for hints to release this "
				 + objectTypeName + ".", 
		string.Empty, string.Empty, EasterEggLockedInput, null, false, "zestly.example", "http://www.zestly.example", facebookLinkPos4);
		
		AudioManager.Play("unlock_item");
	}
	
	public	void	BringInEasterEgg4Locked(string objectTypeName)
	{
		
		this.BringInGenericPanel(true, "Item Unavailable!", string.Empty,
		string.Empty, string.Empty, 
		"On 3/1/12, go to " +
		"                              and watch 'Thoughts From the Dark Side - Anakin's Got Game' for hints to release this "
				 + objectTypeName + ".", 
		string.Empty, string.Empty, EasterEggLockedInput, null, false, "zestly.example", "http://www.zestly.example", facebookLinkPos4);
		
		AudioManager.Play("unlock_item");
	}
	
	
	public	void	BringInEEUnlockable(string objectText)
	{
		// Shows the caller's text unchanged and no link, and closes through the same handler as
		// the locked messages.
		this.BringInGenericPanel(true, "Item Unlockable!", string.Empty,
		string.Empty, string.Empty, objectText,
		string.Empty, string.Empty, EasterEggLockedInput, null, false);
		
		AudioManager.Play("unlock_item");
	}
	
	
	
	public	void	BringInTempUnlocked(string inNameUnlocked, float inTimeUnlocked)
	{
		// UpdateText2 is set on the panel directly and is also passed as true below. It stays on
		// until GenericSystemPanelManagerDismiss clears it.
		genericPanel.UpdateText2=true;
		
		// The second body text is the current item time taken from the enter-code panel, not a
		// fixed string.
		this.BringInGenericPanel(true, "Item temporarily uncapped!", string.Empty, 
		string.Empty, string.Empty, "You've uncapped " + inNameUnlocked + 
		" with a Cap Code.  This item will be temporaily available for:",
		MenuSystem.Instance.enterCodePanel.GetCurrentItemTime(),
			"now go play Lormebex to see it in the game!  Bonus items like this one will give major points!", 
		TempUnLockedInput, null, true);
	}
	
	public	void	BringInPermUnlocked(string objectTypeName)
	{
		this.BringInGenericPanel(true, "Item permanently uncapped!", string.Empty, string.Empty, string.Empty,
		"Thanks to all the players entering Zestly Codes, this " + objectTypeName + " is now permanently uncapped.",
			string.Empty, "Now go play Lormebex to see this item in the game!  Bonus items like this one will give you major points!", 
		PermUnlockedInput, null, false);
		
		AudioManager.Play("unlock_item");
	}
	
	public	void	BringInAboutSelect()
	{
		// Images are off and all three button captions are filled in; AboutSelectInput maps the
		// pressed IDs to About panel states.
		this.BringInGenericPanel(false, "About Lormebex", "Legal", "Credits", "Help",
		string.Empty, string.Empty, string.Empty, AboutSelectInput, null, false);

		Debug.Log(string.Empty);
	}
	
	
	#region GenericPanelDelegates
	
	private		void	NewsInput(int buttonID, object data)
	{
		// Only button 1 opens the stored URL, and it leaves the panel open; any other ID dismisses
		// the panel.
		if (buttonID == 1)
		{
			Application.OpenURL(newsButtonUrl);
		}
		else
		{
			GenericSystemPanelManagerDismiss();
		}
		
	}
	
	/// <summary>
	/// Any button closes the panel; the ID and the data are ignored, as in the other closing
	/// handlers below.
	/// </summary>
	private		void	UnavailableInput(int buttonID, object data)
	{
		GenericSystemPanelManagerDismiss();
	}
		
		private		void	TempUnLockedInput(int buttonID, object data)
		{
			GenericSystemPanelManagerDismiss();
	
		}
	
	private		void	EasterEggLockedInput(int buttonId, object data)
	{
		GenericSystemPanelManagerDismiss();
	}
	
	private		void	PermUnlockedInput(int buttonID, object data)
	{
		GenericSystemPanelManagerDismiss();
	}
		
	
	private		void	AboutSelectInput(int buttonID, object data)
	{
		// 0 is Legal, 1 is Credits; the third caption, Help, sits on button3 (ID 3). ID 2 is the
		// panel's exit button.
		if(buttonID == 0)//Legal
		{
			MenuSystem.Instance.BringInPanel("AboutPanel");
			MenuSystem.Instance.aboutPanel.SetState(AboutPanel.AboutPanelState.eLegal);
			
			InterfaceManager.Instance.FindAllMenuPieces();
			
			InterfaceManager.Instance.ColorAllMenuPieces();
		}
		else if(buttonID == 1) // Credits
		{
			MenuSystem.Instance.BringInPanel("AboutPanel");
			MenuSystem.Instance.aboutPanel.SetState(AboutPanel.AboutPanelState.eCredits);
			
			InterfaceManager.Instance.FindAllMenuPieces();
			
			InterfaceManager.Instance.ColorAllMenuPieces();
		}
		else if (buttonID == 3) // Help
		{
			MenuSystem.Instance.BringInPanel("AboutPanel");
			MenuSystem.Instance.aboutPanel.SetState(AboutPanel.AboutPanelState.eHelp);
			
			InterfaceManager.Instance.FindAllMenuPieces();
		
			InterfaceManager.Instance.ColorAllMenuPieces();
		}
		else
		{
			// Any other ID, the exit button included, only writes to the log before the shared
			// dismiss below.
			Debug.Log("ExitButton");
		}
		
		// This lives here because we have to dismiss the "About" from the MenuSystem line above.
		GenericSystemPanelManagerDismiss();
		
		
	}
	#endregion
}
