/*
 * Parents the menu, generic, game and pause systems under its own transform, keeps the sound and
 * music toggle buttons in step with the audio settings, and tints tagged menu pieces. Start calls
 * SetupCommon. SetupMenuState and SetupGameState are the public entry points that add the other
 * systems. Each of these resets the scale, instantiates a prefab and then reparents the system
 * singletons found by tag. Toggle presses flip AudioManager, save the choice for the user and
 * raise a dirty flag, which Update consumes once to set both matching buttons.
 */
using UnityEngine;

public class InterfaceManager : MonoBehaviour 	// singleton
{
	[HideInInspector] public MenuSystem						menuSystem;
	[HideInInspector] public GenericSystem					genericSystem;
	[HideInInspector] public GameSystem						gameSystem;
	[HideInInspector] public PauseSystem					pauseSystem;
	
	public UIStateToggleBtn									menuMusicButton;
	public UIStateToggleBtn									pauseMusicButton;
	
	public UIStateToggleBtn									menuSFXButton;
	public UIStateToggleBtn									pauseSFXButton;
	
	public GameObject										menuStatePrefab;
	public GameObject										gameStatePrefab;
	public GameObject										commonPrefab;
	
	private GameObject										bgImage;

	/// <summary>
	/// Lets ScaleGUI scale the background only on its first call. The flag is cleared afterwards,
	/// so repeated calls do not multiply the background again.
	/// </summary>
	private bool											updateBgScale = true; // stand-in for the awake of properly scaled. e.g., kindle
	
	/// <summary>
	/// Dirty flags that toggle presses or UpdateSFXMusicButtons set, and that Update reads and
	/// clears.
	/// </summary>
	private bool											updateSFX;
	private bool											updateMusic;
	
	/// <summary>
	/// Only FindAllMenuPieces fills this array and ColorAllMenuPieces reads it, so the find call
	/// must come first.
	/// </summary>
	private GameObject[]									menuPieces;
	
	
	private static InterfaceManager mInstance;
	
	/// <summary>
	/// Uses the same lazy tag lookup as the other systems and returns null while no object is
	/// tagged InterfaceManager.
	/// </summary>
	public static InterfaceManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = GameObject.FindWithTag( "InterfaceManager" );
                if ( go != null )
                {
                    mInstance = go.GetComponent<InterfaceManager>();
                }
            }
            return mInstance;
        }
    }

	
	
	public void	Awake()
	{
		GameObject gameGUI = GameObject.FindWithTag("GUICamera");
		
		if (gameGUI != null)
		{
			// When a GUICamera-tagged object exists, this object moves to that camera's x, with y
			// at 0 and z at 10.
			gameObject.transform.position = new Vector3(gameGUI.transform.position.x,
														0,
														10);
		}
		
		bgImage = GameObject.FindWithTag("BGImage");
		if (bgImage != null)
		{
			// The background is placed at the main camera's x and y, at z 50.
			bgImage.gameObject.transform.position = new Vector3(Camera.mainCamera.transform.position.x,
																Camera.mainCamera.transform.position.y,
																50);
		}
		
		
		
	}
	
	public		void	Start()
	{
		SetupCommon();
	}


	
	public		void	ScaleGUI()
	{
		// Check if height or width is the limiting factor
		
		float	newScale = 1.0f;
		float	heightTarget = 640.0f;
		float	widthTarget = 960.0f;
		
		// The scale stays 1 unless the screen is relatively taller than 960 by 640. For 1024 by
		// 768, 768/640 = 1.2 is at least 1024/960 ≈ 1.067, so newScale = 1024 / (768 / 0.6666667)
		// ≈ 0.889. For 960 by 640, both sides equal 1 and the result is 1. For 1136 by 640, the
		// test fails and 1 is kept.
		if ((float)Screen.height / heightTarget >= (float)Screen.width / widthTarget)
		{
			newScale = (float)Screen.width / ((float)Screen.height / 0.6666667f);
		}
		
		this.gameObject.transform.localScale = new Vector3(newScale, newScale, 1);
		
	
		// Something is wrong with physical screen size calculation on iPhone4s, so this is a backup/fix
		if (updateBgScale)
		{
			if (bgImage != null)
			{
				// Multiplies the current background scale instead of setting it, which is why this
				// runs only once.
				bgImage.gameObject.transform.localScale = new Vector3(bgImage.gameObject.transform.localScale.x * newScale,
			                                                      bgImage.gameObject.transform.localScale.y * newScale,
			                                                      bgImage.gameObject.transform.localScale.z * newScale);
			}

			updateBgScale = false;
		}
		
		



	}	
	
	
	public	void	SetupMenuState()
	{
		// Each Setup method resets this object's scale to one, which discards any factor set by
		// ScaleGUI.
		transform.localScale = Vector3.one;
		Instantiate(menuStatePrefab);
		
		// Runs after the prefab is instantiated, since it reparents whatever MenuSystem.Instance
		// finds.
		SetupMenuSystem();
	}
	
	public	void	SetupGameState()
	{
		transform.localScale = Vector3.one;
		Instantiate(gameStatePrefab);
		
		SetupGameSystem();
		SetupPauseSystem();
	}
	
	public	void	SetupCommon()
	{
		transform.localScale = Vector3.one;
		Instantiate(commonPrefab);
		
		SetupGenericSystem();
	}
	
	public	void	RemoveMenuState()
	{
		// Does nothing unless both the menu system and the generic system are set, although only
		// the menu system's object is destroyed.
		if (menuSystem == null || genericSystem == null)
		{
			return;
		}
		
		// Remove the menu system
		Destroy(menuSystem.gameObject);
		
		
	}

	public	void	RemoveGameState()
	{
		if (gameSystem == null || pauseSystem == null)
		{
			return;
		}
		
		Destroy(gameSystem.gameObject);
		Destroy(pauseSystem.gameObject);
	}
	
	
	
	//Private
	private MenuSystem SetupMenuSystem()
	{
		// Menu and game systems sit at local z 20, and the generic and pause systems sit at z 0.
		menuSystem = MenuSystem.Instance;
		menuSystem.transform.parent = this.gameObject.transform;
		menuSystem.transform.localPosition = new Vector3(0, 0, 20);
		
		return	MenuSystem.Instance;
	}
	
	public	GenericSystem	SetupGenericSystem()
	{
		genericSystem = GenericSystem.Instance;
		genericSystem.transform.parent = this.gameObject.transform;
		genericSystem.transform.localPosition = new Vector3(0, 0, 0);
		
		return	GenericSystem.Instance;
	}

	private GameSystem SetupGameSystem()
	{
		gameSystem = GameSystem.Instance;
		gameSystem.transform.parent = this.gameObject.transform;
		gameSystem.transform.localPosition = new Vector3(0, 0, 20);
		
		return GameSystem.Instance;
	}

	private PauseSystem SetupPauseSystem()
	{
		pauseSystem = PauseSystem.Instance;
		pauseSystem.transform.parent = this.gameObject.transform;
		pauseSystem.transform.localPosition = new Vector3(0, 0, 0);
		
		return PauseSystem.Instance;
	}

	
	
	public	void	SetupMenuSFXButton(UIStateToggleBtn inToggleButton)
	{
		// A null button is ignored, so any button registered earlier is kept. The three setters
		// below follow the same rule.
		if (inToggleButton == null)
		{
			return;
		}
		menuSFXButton = inToggleButton;
	}
	
	public	void	SetupMenuMusicButton(UIStateToggleBtn inToggleButton)
	{
		if (inToggleButton == null)
		{
			return;
		}
		menuMusicButton = inToggleButton;
	}
	
	public	void	SetupGameSFXButton(UIStateToggleBtn inToggleButton)
	{
		if (inToggleButton == null)
		{
			return;
		}
		pauseSFXButton = inToggleButton;
	}
	
	public	void	SetupGameMusicButton(UIStateToggleBtn inToggleButton)
	{
		if (inToggleButton == null)
		{
			return;
		}
		pauseMusicButton = inToggleButton;
	}
	
	
	public	void	SfxToggleButtonPressed(UIStateToggleBtn inToggleButton)
    {
		// Flips the current SFX state, then saves the state read back from AudioManager for the
		// user.
		AudioManager.Instance.EnableSFX(!AudioManager.IsSFXEnabled);
		User.MainUser().SetSFXEnabled(AudioManager.IsSFXEnabled);
		
		// The buttons are not touched here; Update sets both of them on its next run.
		updateSFX = true;
		
		AudioManager.Play("Button_tap");

    }


    public		void	MusicToggleButtonPressed(UIStateToggleBtn inToggleButton)
    {
		AudioManager.Instance.EnableMusic(!AudioManager.IsMusicEnabled);
		User.MainUser().SetMusicEnabled(AudioManager.IsMusicEnabled);
		
		updateMusic = true;
		
		AudioManager.Play("Button_tap");
    }
	
	public		void	UpdateSFXMusicButtons()
	{
		// Makes the next Update set all four buttons to match the audio settings.
		updateSFX = true;
		updateMusic = true;
	}
	
	
	public	void	Update()
	{
		if (updateSFX == true)
		{
			// State 0 means enabled and state 1 means disabled, applied to the menu and pause
			// buttons alike. Buttons that have not been registered are skipped, and the flag is
			// cleared once the buttons are synced.
			if (AudioManager.IsSFXEnabled == true)
			{
				if (menuSFXButton != null)
				{
					menuSFXButton.SetState(0);
				}
				if (pauseSFXButton != null)
				{
					pauseSFXButton.SetState(0);
				}
			}
			else
			{
				if (menuSFXButton != null)
				{
					menuSFXButton.SetState(1);
				}
				if (pauseSFXButton != null)
				{
					pauseSFXButton.SetState(1);
				}
			}
			
			updateSFX = false;
		}
		
		
		if (updateMusic == true)
		{
			if (AudioManager.IsMusicEnabled == true)
			{
				if (menuMusicButton != null)
				{
					menuMusicButton.SetState(0);
				}
				if (pauseMusicButton != null)
				{
					pauseMusicButton.SetState(0);
				}
			}
			else
			{
				if (menuMusicButton != null)
				{
					menuMusicButton.SetState(1);
				}
				if (pauseMusicButton != null)
				{
					pauseMusicButton.SetState(1);
				}
			}
			
			updateMusic = false;
		}
		
	}

	
	public		void	FindAllMenuPieces() //needed to call to color all menu pieces.
	{
		menuPieces = GameObject.FindGameObjectsWithTag( "MenuPiece" );
	}

	
	
	
	public		void	ColorAllMenuPieces()
	{
		Color color;
		
		// Allegiance true selects the blue menu color, and false selects red.
		if(BriskGame.Instance.Allegiance) {
			color = SaberColor.menuBlue;
		} else {
			color = SaberColor.menuRed;
		}
		
		// With no pieces found, the method returns without coloring anything.
		if (menuPieces.Length <= 0)
		{
			return;
		}
		
		
		int piecesLength = menuPieces.Length;
		
		for (int i = 0; i < piecesLength; i++)
		{
			// A PackedSprite is colored directly. Only when there is none is a UIButton tried, and
			// pieces with neither are left as they are.
			PackedSprite packedSprite = menuPieces[i].gameObject.GetComponent<PackedSprite>();
			
			if (packedSprite == null)
			{
				UIButton menuButton = menuPieces[i].gameObject.GetComponent<UIButton>();
			
				if (menuButton != null)
				{
					menuButton.SetColor(color);
				}
			} else {
				packedSprite.SetColor(color);
			}
			
			
		}
	}
	
}
