/*
 * Fills three scrolling text lists (legal terms, credits and help tips) once at startup, then
 * shows one at a time under a shared title. Start puts the text into fields, choosing between two
 * legal texts with AppSettings.Instance().IsCanada(). It then passes each text through
 * ChangeString.Instance.GetBrokenString and turns every returned piece into one CreditsContainer
 * row. SetState chooses the visible content by changing only the local z of the lists and the
 * legal image, then sets the title. BackOutOfPanel rewinds the credits and help lists, moves the
 * panel away, brings in "MainPanel" and clears the static IsOpen flag that SetState sets.
 */
using UnityEngine;

/// <summary>
/// Builds on BaseLvlPanel: Start calls base.Start() first and registers the back button through the
/// inherited SetupButtonPressed.
/// </summary>
public class AboutPanel : BaseLvlPanel
{
	#region public vars
	public SpriteText screenTitle;
	public UIButton backButton;
	public PackedSprite legalImage;
	/// <summary>
	/// Holds one row per piece of the legal text; SetState moves it together with legalImage.
	/// </summary>
	public UIScrollList legalList;
	/// <summary>
	/// Row prefab for legalList only; the credits and help lists both build from creditsPrefab.
	/// </summary>
	public GameObject legalPrefab;
	/// <summary>
	/// Set in Start to one of two texts before SetupLegal reads it; if SetupLegal ran earlier, it
	/// would get null.
	/// </summary>
	string legal;
	public UIScrollList creditsList;
	public GameObject creditsPrefab;
	/// <summary>
	/// Set in Start just before SetupCredits runs.
	/// </summary>
	string credits;
	/// <summary>
	/// Has no prefab of its own: UpdateHelpList fills it from creditsPrefab.
	/// </summary>
	public UIScrollList helpList;
	#endregion
	
	#region private vars
	/// <summary>
	/// Picks which content SetState brings forward; each value pushes the other three elements back
	/// in depth.
	/// </summary>
	public enum AboutPanelState
	{
		eLegal,
		eCredits,
		eHelp
	};
	
	/// <summary>
	/// Static, so every AboutPanel shares it: SetState sets it to true only after its null checks
	/// pass, and BackOutOfPanel sets it to false.
	/// </summary>
	public static bool IsOpen = false;
	public static Vector3 BringInPosition = new Vector3(-2000f, 0f, 10f);
	private string helpText;
	
	public float textSpeed = 2f;
	/// <summary>
	/// Local z given to the chosen content in SetState.
	/// </summary>
	private float zDepthTweak = -2f;
	/// <summary>
	/// Negated in SetState, so the contents not chosen sit at local z -40, versus -2 for the chosen
	/// one.
	/// </summary>
	private float farDepthTweak = 40f;
	#endregion
	
	#region startup
	/// <summary>
	/// Order matters: all three text fields must be assigned before the Setup calls at the end read
	/// them.
	/// </summary>
	public void Start()
	{
		base.Start();
		// With no back button assigned, the panel gets no back handler from here, but
		// BackOutOfPanel can still be called directly.
		if( backButton != null ) {
			// Registers the button with the base class under the name "BackButton".
			SetupButtonPressed (this, backButton, "BackButton");
		}
		// Only the legal text depends on this check; the credits and help text are the same on
		// both branches.
		if (AppSettings.Instance().IsCanada())
		{
		legal = "| |Brisk@ Saber! Game |Application (the 'Game')||Terms of Use January 23, 2012||To download and play the Game, you must |have an iPhone (3GS and up), |iTouch (3rd Generation), |iPad (iOS 4.2.1 and up). To download the |game, go to www.promo-game.example|(the 'Website') using one of these devices|or to www.facebook.com/ExamplePromoPage|(the 'Lormebex Tab'). |The Game is sponsored by |Lorvivel-Drateza Partnership (the 'Sponsor').|ELIGIBILITY: To download and play the |Game, you must be 13 years or older||GENERAL CONDITIONS:|At the end of the game users will be shown|their score and given the option to post |their score to Facebook or Twitter. If a |user is logged into Open Feint (optional -|the Sponsor is not associated in any way|with Open Feint), his/her scores will be|tracked and the top scores on a leader|board will be displayed on Facebook.||This Game is not sponsored, endorsed or |administered by, or associated with, |Facebook, nor is Facebook associated with|the Game in any way.  Any questions, |comments or complaints regarding the Game|must be directed to the Sponsor, |and not to Facebook.||By downloading and/or playing the Game, |you agree: (a) to abide by these |Terms of Use; (b) to release, discharge |and hold harmless the Sponsor, |Facebook, Inc.,  Apple, Inc.,and each of |their respective parent companies, |affiliates (including PelbeTra Canada ULC |and Fenrevan Canada Inc.), subsidiaries, |and the respective officers, directors, |shareholders, employees, agents and |representatives of the forgoing |(collectively, 'Released Parties') |from any and all injuries, liability, |losses and damages of any kind to persons |or property resulting, in whole or |in part, directly or indirectly, |from your participation in any |play-related activity.  By downloading |and/or playing the Game, you acknowledge |that Facebook, Apple, and your mobile |service provider have their own terms |of use, policies and guidelines that |govern activities on their devices, |applications and/or services and that you |agree to abide by such terms of use, |policies and guidelines as applicable |to the technology being accessed and used.||Released Parties are not responsible for |lost, interrupted or unavailable network, |server, Internet Service Provider (ISP), |website, or other connections, |availability or accessibility or |miscommunications or failed computer, |satellite, telephone or cable |transmissions, lines, or technical failure|or jumbled, scrambled, delayed, or |misdirected transmissions or computer |hardware or software malfunctions, |failures or difficulties, or other errors|or difficulties of any kind whether |human, mechanical, electronic, computer,|network in any Game-related materials.|Released Parties are also not responsible |for any incorrect or inaccurate |information, whether caused by site users,|tampering, hacking, or by any equipment or|programming associated with or utilized |in the Game.  Released Parties are not |responsible for injury or damage to any |person's device related to or resulting|from participating in this game or|downloading materials from or use of |any website associated with the Game.|Should any portion of the game be, in the|Sponsor's sole opinion, compromised by|virus, worms, bugs, non-authorized human|intervention or other causes which, in the|sole opinion of the Sponsor, corrupt or|impair the security, fairness or proper|play of the Game, the Sponsor reserves the|right at its sole discretion to suspend or|terminate Game play. CAUTION: ANY|ATTEMPT TO DELIBERATELY DAMAGE THE|WEBSITE OR UNDERMINE THE LEGITIMATE|OPERATION OF THE GAME MAY BE IN|VIOLATION OF CRIMINAL AND CIVIL|LAWS AND SHOULD SUCH AN ATTEMPT|BE MADE, THE SPONSOR RESERVES|THE RIGHT TO SEEK DAMAGES AND|OTHER REMEDIES (INCLUDING|ATTORNEYS' FEES) FROM ANY SUCH|INDIVIDUAL TO THE FULLEST EXTENT|OF THE LAW, INCLUDING CRIMINAL|PROSECUTION.||WITHOUT LIMITING THE GENERALITY|OF THESE TERMS OF USE, THE GAME|AND ALL INFORMATION CONTAINED|ON OR ACCESSED FROM THE GAME IS|PROVIDED ON AN 'AS IS' AND|'AS AVAILABLE' BASIS, AND|WITHOUT ANY REPRESENTATIONS, |WARRANTIES OR CONDITIONS OF ANY|KIND, WHETHER EXPRESS OR IMPLIED.|ALL CONDITIONS, REPRESENTATIONS|AND WARRANTIES, WHETHER EXPRESS,|IMPLIED, STATUTORY OR OTHERWISE|ARE HEREBY ISCLAIMED TO THE|FULLEST EXTENT PERMITTED BY LAW.||WITHOUT LIMITING THE GENERALITY|OF THE FOREGOING, THE SPONSOR|MAKES NO REPRESENTATION OR|WARRANTY THAT: (I) THE GAME WILL|BE COMPATIBLE WITH YOUR MOBILE|DEVICE AND SOFTWARE; (II) THE|GAME WILL BE AVAILABLE OR WILL|FUNCTION WITHOUT INTERRUPTION|OR ERROR; (III) THE USE OF THE|GAME WILL BE FREE OF ANY VIRUSES, |TROJAN HORSES, WORMS OR OTHER|DESTRUCTIVE OR DISRUPTIVE|COMPONENTS; (IV) THE TRANSMISSION|OF INFORMATION TO AND FROM |THE GAME WILL BE SECURE; OR (V)|THE USE OF THE GAME WILL NOT|INFRINGE THE RIGHTS (INCLUDING|INTELLECTUAL PROPERTY RIGHTS) |OF ANY PERSON.||THE RELEASED PARTIES WILL NOT|UNDER ANY CIRCUMSTANCES BE LIABLE|TO YOU OR ANY OTHER PERSON FOR ANY|DAMAGES WHATSOEVER ARISING FROM,|CONNECTED WITH, OR RELATING|TO THE GAME. BY DOWNLOADING|AND/OR PLAYING THE GAME, YOU|EXPRESSLY ACKNOWLEDGE AND AGREE|THAT FENREVAN THE SPONSOR MAKES THE|GAME AVAILABLE TO YOU IN RELIANCE|UPON THE LIMITATIONS AND EXCLUSIONS|OF LIABILITY AND THE DISCLAIMERS|SET FORTH HEREIN, AND THAT THE SAME|FORM AN ESSENTIAL BASIS OF THE|BARGAIN BETWEEN YOU AND THE SPONSOR.|BY DOWNLOADING AND/OR PLAYING THE|GAME, YOU EXPRESSLY AGREE THAT|THE LIMITATIONS AND EXCLUSIONS|OF LIABILITY AND THE DISCLAIMERS|SET FORTH HEREIN WILL SURVIVE, AND|CONTINUE TO APPLY IN THE CASE OF A|FUNDAMENTAL BREACH OR BREACHES, |THE FAILURE OF ESSENTIAL PURPOSE|OF CONTRACT, THE FAILURE OF ANY|EXCLUSIVE REMEDY, OR TERMINATION|OF THE AGREEMENT CONSTITUTED|BY THESE TERMS OF USE.||The Sponsor reserves the right, in its |sole and absolute discretion, to change,|add, or delete portions of these Terms of|Use at any time without further notice or|liability to you. If we do this, we will|indicate at the top of this page the date|these Terms of Use were last revised. Your|continued use of the Game after any such|changes constitutes your acceptance of the|new Terms of Use as revised. It is your |responsibility to regularly check to |determine if there have been any changes|to these Terms of Use and to |review such changes.||By downloading and/or playing the Game,|you acknowledge and agree that the Sponsor|reserves the right at any time to modify|or discontinue the whole, or any part of,|the Game, without notice to you, and that|we will not be responsible or liable,|directly or indirectly, to you or any|other person for any loss or damage of|any kind incurred as a result of any such|modifications or discontinuance.||The Game consists of various graphics,|texts, icons, tools, images and buttons |that have been provided by the Sponsor |and/or others (e.g. Game designers, |third party intellectual property owners).|All such content is owned by the Sponsor |and/or the applicable third party.||For greater certainty, the Sponsor, and|applicable third parties, hold all right,|title, and interest in and to any and all|content provided by such parties for the|Game, including, without limitation, all|such information in text, graphical, video|and audio formats, tools, images, icons, |designs, trade-marks, brand names and |software (collectively, the 'Content'). |By downloading and/or playing the Game, |you acknowledge that the Content is |protected by copyright, trade-mark, and |other applicable intellectual property |laws.  Your use of the Game does not grant|or transfer to you any ownership or other|rights in the Content, and except as|expressly provided, nothing herein or |within the Game shall be construed as |conferring on you or any other person |any license under any of the Sponsor's or|any third party's intellectual property |rights, including, without limitation, |any right to copy, download, display, |reproduce, distribute, modify, edit, alter|or enhance any of the Content in any|manner. Any rights not expressly granted|to you in the Terms of Use are reserved by|the Sponsor or the owner of the applicable|intellectual property. Without limitation,|BRISK and other identifying marks of|Fenrevan Canada Inc. are and shall remain|the trade-marks and trade-names and|exclusive property of Fenrevan |Canada Inc., and any use of such marks,|other than use in relation to User |Content, without our prior written consent|is strictly prohibited. Other trade-marks|that may appear on or in the Game are the|property of their respective owners.||These Terms of Use, your use of the Game,|and all related matters shall be governed|solely by the laws of the Province of|Ontario, Canada and the applicable federal|laws of Canada, without regard to the |conflicts of law provisions of any |jurisdiction. By downloading and/or |playing the Game, you irrevocably submit |to the jurisdiction of the courts of the |Province of Ontario in the City of Toronto|in relation to all disputes arising from |or related to this Agreement, your use of|the Application and any related matters.||TOR LAW/ 7822947/3||En francais: promo-game.example/terms";
		}
		else
		{
		legal = "| |Brisk@ Saber! Game|Guidelines| |You must have an Android device (OS 2.2,|2.3, 3.0 and Honeycomb for Motorola Droid|X , Motorola Atrix , SE Experia Play,|Nexus One, HTC Droid Incredible 2, HTC|Inspire , Samsung Galaxy, Samsung Infuse|will be supported, however other Android|devices may be able to download and play|the game) to download and play the game.|ELIGIBILITY: Game play is open to legal|residents of the fifty (50) United States|and the District Of Columbia,|who are 13 years or older.| |HOW TO GET STARTED: During the period|January 1, 2012 to April 30, 2012 purchase|any specially-marked 1 Liter bottle|of Brisk Iced Tea and log on to|promo-codes.example from either your computer|or mobile device ('Device'). You will be|redirected to either a tab on|Facebook.com/ExamplePromoPage or to a mobile web page|based on the type of technology being used|and will be prompted to enter the unique|code found under the cap of the specially|marked bottle of Brisk. Once a Code is|entered, a dialogue box will pop up|directing you to download the Lormebex|game application. You can download the app|from the Android Marketplace.| |HOW TO PLAY: Upon the launch of the Game,|there will be certain content available|for play. The more Codes collectively|entered by all participants who have|downloaded the application|(the 'Community') on their Device,|the more content will be unlocked within|the game. The content that can be unlocked|includes new characters, objects and light|sabers. Once the minimum number of Codes|have been entered by the Community to meet|the Code milestones listed below that|piece of content will|be unlocked permanently.| |Content\t- Number of Codes|Obi Wan Kenobi# - 50,000|Sith Infiltrator# - 100,000|Qui-Gon Lightsaber# - 200,000|Multi-Troop Transport# - 300,000|Corellian Star Shuttle# - 400,000|Droid Starfighters# - 500,000|Yoda# - 600,000|Naboo Royal Cruiser# - 700,000|Mace Windu's Lightsaber# - 800,000|Lightsaber Training Ball# - 900,000|Luke Skywalker# - 1,000,000|Obi Wan# Ep. 2 Saber - 1,100,000|Anakin's# Lightsaber - 1,200,000|Darth Vader# Lightsaber - 1,400,000|Darth Vader#\t- 4,000,000| |At the end of the game users will be shown|their score and given the option to post|their score to Facebook or Twitter. If a|user is logged into Open Feint, the top|scores on a leader board will be|displayed on Facebook.| |GENERAL CONDITIONS: By playing, you agree|that your play will conform to these|official guidelines and that the|Lorvivel-Drateza Tea Partnership ('PLP')|in its sole discretion, may discontinue|your play for any reason at any time,|including if it determines, in its sole|discretion, that your play fails to|conform to these guidelines in any way.|In addition, by playing, you agree:|(a) to abide by these guidelines;|(b) to release, discharge and hold|harmless PLP, Facebook, Inc.,|Google Inc. and each of their respective|parent companies, affiliates,|subsidiaries, and the respective officers,|directors, shareholders, employees, agents|and representatives of the forgoing|(collectively, 'Released Parties')|from any and all injuries, liability,|losses and damages of any kind to|persons or property resulting, in whole|or in part, directly or indirectly, from|your participation in any play-related|activity. By playing, you acknowledge that|Facebook, and the Android Market have|their own guidelines that govern activities|on their applications and that you agree|to abide by such guidelines as applicable|to the technology being accessed and used.| |MISCELLANEOUS: Released Parties are not|responsible for lost, interrupted or|unavailable network, server, Internet|Service Provider (ISP), website, or other|connections, availability or accessibility|or miscommunications or failed computer,|satellite, telephone or cable|transmissions, lines, or technical failure|or jumbled, scrambled, delayed, or|misdirected transmissions or computer|hardware or software malfunctions,|failures or difficulties, or other errors|or difficulties of any kind whether human,|mechanical, electronic, computer, network|in any game-related materials.|Released Parties are also not responsible|for any incorrect or inaccurate|information, whether caused by site users,|tampering, hacking, or by any equipment or|programming associated with or|utilized in the game. Released Parties are|not responsible for injury or damage to|any person's Device or computer related to|or resulting from participating in this|game or downloading materials from or use|of any website associated with the game.|Should any portion of the game be,|in PLP's sole opinion, compromised by|virus, worms, bugs, non-authorized human|intervention or other causes which,|in the sole opinion of PLP, corrupt or|impair the security, fairness or proper|play, PLP reserves the right at its sole|discretion to suspend or|terminate game play.|CAUTION: ANY ATTEMPT TO DELIBERATELY|DAMAGE THE WEBSITE OR UNDERMINE THE|LEGITIMATE OPERATION OF THE GAME MAY|BE IN VIOLATION OF CRIMINAL AND|CIVIL LAWS AND SHOULD SUCH AN ATTEMPT|BE MADE, PLP RESERVES THE RIGHT TO|SEEK DAMAGES AND OTHER REMEDIES|(INCLUDING ATTORNEYS FEES) FROM ANY|SUCH INDIVIDUAL TO THE FULLEST EXTENT|OF THE LAW, INCLUDING CRIMINAL|PROSECUTION.| |This game is not sponsored, endorsed|or administered by, or associated with,|Facebook, nor is Facebook associated|with the game in any way.  Any|questions, comments or complaints|regarding the game must be directed to|PLP, and not to Facebook.| |";
		}
		// Lines that end in '~' or "~T" are passed on unchanged; their meaning is left to
		// GetBrokenString and CreditsContainer.SetData.
		credits = "|Lorvivel Drateza Partnership~T||Fenlalor LTD~T||Agency:~T|Landavio~T||Concept and Design:~T|Landavio~T| |Developed by~T|Example Game Studio~T| |Executive Producer~|Robin Ashford| |Development Director~|Lee Harmon||Creative Director~|Quinn Talbot| |Lead Programmers~|Dana Fairley|Morgan Pryce||Programmers~|Casey Holloway|Jordan Ellery|Riley Vance| |Lead Artist~|Taylor Brooke| |Lead 3D Artist~|Avery Lund| |3D Art Managers~|Cameron Dale|Jamie Okafor| |3D Artists~|Parker Stroud|Reese Moran|Skyler Bain|Drew Kessler| |Technical Artist~|Emerson Hale| |Designer~|Rowan Pike| |Audio~|Hayden Cole| |Studio Creative Director~|Sasha Merritt";
		// Kept in a private field rather than a local so that SetupHelp can read it.
		helpText = "Here's a few tips to help you |get your game on. ||- Force Gauge - that's the icon on the |bottom right of your screen. When you |perform combos, it fills up. When it's |between 1-4.5X, press it and everything |slows down for an easier kill. When you |press it at 5X, your saber will fling |out and destroy everything on screen, |even bosses! ||- Brisk Bottle- Slash the bottle to |fill your Force Meter to 5X.||- Avoid friendlies! They'll be glowing- |R2-D2# for light side and DRK-1 |Dark Eye Probe Droid# for dark side.";
		// Each Setup call creates rows without removing any first, so Start is the only place in
		// this class that fills the lists.
		SetupLegal();
		SetupCredits();
		SetupHelp();
	}
	
	#endregion
	
	#region button handlers
	/// <summary>
	/// Handler for the back button; it does the same work as a direct call to BackOutOfPanel.
	/// </summary>
	private void BackButtonPressed ()
	{
		BackOutOfPanel();
	}
	
	/// <summary>
	/// Legal is not rewound here, but credits and help are, so those two open at their start
	/// position next time. legalList is rewound only when UpdateLegalList runs.
	/// </summary>
	public void BackOutOfPanel()
	{
		AudioManager.Play("Button_tap");
		ResetCredits();
		ResetHelp();
		// Moves the whole panel to a fixed spot (-400, 0, -30). This position is separate from the
		// static BringInPosition.
		transform.position = new Vector3( -400f, 0f, -30f );
		// Hands control back to the menu system, which brings in the panel named "MainPanel".
		InterfaceManager.Instance.menuSystem.BringInPanel("MainPanel");
		// Cleared last, after the sound, rewinds, move and panel switch have been started.
		IsOpen = false;
	}
	#endregion
	
	#region Functions
	/// <summary>
	/// Shows one content at a time by depth alone. The chosen list gets local z -2 (zDepthTweak),
	/// and every other list, plus the legal image, gets -40 (-farDepthTweak). Local x and y are
	/// always kept. The title is set to "CREDITS", "LEGAL" or "HELP".
	/// </summary>
	public void SetState(AboutPanelState state)
	{
		// If any of these four references is missing, nothing moves, the title is unchanged and
		// IsOpen keeps its old value.
		if (legalList == null || creditsList == null || screenTitle == null || legalImage == null) {
			return;
		}
		// Set before the switch, so any call that passes the null checks marks the panel open.
		IsOpen = true;
		switch(state)
		{
		// Credits: only creditsList comes to -2; legal, help and the legal image all go to -40.
		case AboutPanelState.eCredits:
			legalList.transform.localPosition = new Vector3(legalList.transform.localPosition.x,
				legalList.transform.localPosition.y,
				-farDepthTweak);
			helpList.transform.localPosition = new Vector3(helpList.transform.localPosition.x, 
				helpList.transform.localPosition.y,
				-farDepthTweak);
			legalImage.transform.localPosition = new Vector3(legalImage.transform.localPosition.x,
				legalImage.transform.localPosition.y,
				-farDepthTweak);
			// Only z changes. For example, a credits list at local (0, 5, -40) becomes (0, 5, -2).
			creditsList.transform.localPosition = new Vector3(creditsList.transform.localPosition.x,
				creditsList.transform.localPosition.y,
				zDepthTweak);
			screenTitle.Text = "CREDITS";
			break;
		// Legal is the only state that brings legalImage forward, together with legalList.
		case AboutPanelState.eLegal:
			legalList.transform.localPosition = new Vector3(legalList.transform.localPosition.x,
				legalList.transform.localPosition.y,
				zDepthTweak);
			legalImage.transform.localPosition = new Vector3(legalImage.transform.localPosition.x,
				legalImage.transform.localPosition.y,
				zDepthTweak);
			creditsList.transform.localPosition = new Vector3(creditsList.transform.localPosition.x,
				creditsList.transform.localPosition.y,
				-farDepthTweak);
			helpList.transform.localPosition = new Vector3(helpList.transform.localPosition.x, 
				helpList.transform.localPosition.y,
				-farDepthTweak);
			screenTitle.Text = "LEGAL";
			break;
		// Help: helpList comes to -2, and the credits, legal and image elements go to -40.
		case AboutPanelState.eHelp:
			helpList.transform.localPosition = new Vector3(helpList.transform.localPosition.x,
				helpList.transform.localPosition.y,
				zDepthTweak);
			creditsList.transform.localPosition = new Vector3(creditsList.transform.localPosition.x,
				creditsList.transform.localPosition.y,
				-farDepthTweak);
			legalList.transform.localPosition = new Vector3(legalList.transform.localPosition.x,
				legalList.transform.localPosition.y,
				-farDepthTweak);
			legalImage.transform.localPosition = new Vector3(legalImage.transform.localPosition.x,
				legalImage.transform.localPosition.y,
				-farDepthTweak);
			screenTitle.Text = "HELP";
			break;
		}
	}
	
	#region legal stuff
	/// <summary>
	/// Adds one legalList row, built from legalPrefab, for each string that GetBrokenString
	/// returns. The list is not cleared first, so a second call would add to the rows already
	/// there. An empty result array adds no rows but still rewinds the list.
	/// </summary>
	public void UpdateLegalList( string inLegal )
	{
		// The splitting rules live in ChangeString; this method only relies on the returned array
		// and its order.
		string[] tempScrollList = ChangeString.Instance.GetBrokenString (inLegal);
		
		for	(int i = 0; i < tempScrollList.Length; i++)
		{
			// The cast needs the created item to be a CreditsContainer; if the prefab gives
			// another type, the cast throws and the rows after it are not added.
			CreditsContainer creditsContainer = (CreditsContainer) legalList.CreateItem (legalPrefab);
			// Rows are created in array order, so the text reads top to bottom in the order
			// GetBrokenString returns it.
			creditsContainer.SetData(tempScrollList [i]);
		}
		// Rewinds to position 0 after adding rows, so the list opens at its start and not where
		// the last row was added.
		legalList.ScrollPosition = 0.0f;
		// Turns on the list's clipWhenMoving setting once the rows exist.
		legalList.clipWhenMoving = true;
	}
	
	/// <summary>
	/// Reads the legal field, so it must run after Start assigns that field.
	/// </summary>
	public void SetupLegal()
	{
		UpdateLegalList(legal);
	}
	#endregion
	
	#region credits stuff
	/// <summary>
	/// Same steps as UpdateLegalList, but it targets creditsList. Each string returned for the
	/// credits text becomes one creditsPrefab row, nothing is removed first, and the list is then
	/// rewound to 0.
	/// </summary>
	public void UpdateScrollList( string inCredits )
	{
		string[] tempScrollList = ChangeString.Instance.GetBrokenString (inCredits);
		
		for	(int i = 0; i < tempScrollList.Length; i++)
		{
			// Same cast rule as the legal rows: creditsPrefab must produce a CreditsContainer.
			CreditsContainer creditsContainer = (CreditsContainer) creditsList.CreateItem (creditsPrefab);
			creditsContainer.SetData(tempScrollList [i]);
		}
		creditsList.ScrollPosition = 0.0f;
		creditsList.clipWhenMoving = true;
	}
	
	/// <summary>
	/// Builds the credits rows from the credits field, then rewinds the list through ResetCredits.
	/// </summary>
	public void SetupCredits()
	{
		UpdateScrollList(credits);
		// Sets ScrollPosition to 0 again after UpdateScrollList, so the list ends at position 0.
		ResetCredits();
	}
	
	/// <summary>
	/// Only rewinds; it does not rebuild or clear rows. BackOutOfPanel calls it so credits reopen
	/// at the start.
	/// </summary>
	public void ResetCredits()
	{
		creditsList.ScrollPosition = 0.0f;
	}
	#endregion
	
	#region help stuff
	/// <summary>
	/// Builds help rows from helpText, then rewinds them; needs helpText to be assigned in Start
	/// first.
	/// </summary>
	public void SetupHelp()
	{
		UpdateHelpList(helpText);
		ResetHelp();
	}
	
	/// <summary>
	/// Same pattern as the other two lists, applied to helpList. Each string from GetBrokenString
	/// becomes a row built from creditsPrefab, since helpList has no prefab of its own, and the
	/// list is then rewound to 0.
	/// </summary>
	public void UpdateHelpList( string inHelp )
	{
		string[] tempScrollList = ChangeString.Instance.GetBrokenString (inHelp);
		
		for	(int i = 0; i < tempScrollList.Length; i++)
		{
			// Rows come from creditsPrefab, so changing that prefab changes both the credits and
			// the help rows.
			CreditsContainer creditsContainer = (CreditsContainer) helpList.CreateItem (creditsPrefab);
			creditsContainer.SetData(tempScrollList [i]);
		}
		// Rewinds after filling; SetupHelp then calls ResetHelp, which sets the same value again.
		helpList.ScrollPosition = 0.0f;
		helpList.clipWhenMoving = true;
	}
	
	/// <summary>
	/// Only rewinds helpList to 0; BackOutOfPanel calls it so help reopens at the start.
	/// </summary>
	public void ResetHelp()
	{
		helpList.ScrollPosition = 0.0f;
	}
	#endregion
	#endregion
}
