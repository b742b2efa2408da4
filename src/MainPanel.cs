/*
 * Runs the main menu, wiring its buttons to handlers that open the game-mode, social, enter-code,
 * news and help screens and passing the sound and music toggles to InterfaceManager. Each press
 * handler first ignores the press while the about panel sits at its brought-in position. Opening
 * the game-mode screen also picks a random allegiance and refreshes that panel. When the app has
 * no promotions, the code-related pieces are destroyed at start and the title and button group are
 * moved. Other code can feed in news text, the bottle progress percentage and whether news is new.
 */
using System;
using UnityEngine;

public class MainPanel : BaseLvlPanel
{
	public PackedSprite titleImage;	
	public PackedSprite uncapLogo;	
	public UIButton gameModeButton;
	public UIButton socialButton;
	public UIButton gearButton;
	public UnityEngine.GameObject buttons;
	
	public UIButton enterCodeButtton;
	public UIButton newsButton;
	public UIButton newsButtonNew;
	public UIButton helpButton;
	public UIStateToggleBtn sfxToggleButton;
	public UIStateToggleBtn musicToggleButton;
	public SpriteText percentText;
	public UIProgressBar bottleProgressBar;
	
	private string newsTitleText;
	private string newsMessageText;
	private string newsButtonText;
	private string newsButtonUrl;
	
	/// <summary>
	/// UpdateNewsButton places the two news buttons at opposite depths of +40 and -40.
	/// </summary>
	private float farDepthTweak = 40.0f;
	
	// Use this for initialization
	public new void Start () 
	{
		base.Start();
		
		if(gameModeButton != null)
		{
			SetupButtonPressed(this, gameModeButton, "GameModeButton");	
		}
		
		if(socialButton != null)
		{
			SetupButtonPressed(this, socialButton, "SocialButton");	
		}
		
		if(gearButton != null)
		{
			SetupButtonPressed(this, gearButton, "GearButton");	
		}
		
		if(enterCodeButtton != null)
		{
			// The enter-code button is wired to the same handler as the gear button, so both open
			// the enter-code panel.
			SetupButtonPressed(this, enterCodeButtton, "GearButton");	
		}
		
		if(newsButton != null)
		{
			SetupButtonPressed(this, newsButton, "NewsButton");	
		}
		
		if(newsButtonNew != null)
		{
			SetupButtonPressed(this, newsButtonNew, "NewsButtonNew");	
		}
		
		if(helpButton != null)
		{
			SetupButtonPressed(this, helpButton, "HelpButton");	
		}
		
		if(sfxToggleButton != null)
		{
			SetupToggleBtnPressed(this, sfxToggleButton, "SfxToggleButton");	
			InterfaceManager.Instance.SetupMenuSFXButton(sfxToggleButton);
		}
		
		if(musicToggleButton != null)
		{
			SetupToggleBtnPressed(this, musicToggleButton, "MusicToggleButton");		
			InterfaceManager.Instance.SetupMenuMusicButton(musicToggleButton);
		}
		
		// Called once after both toggles have been handed to InterfaceManager.
		InterfaceManager.Instance.UpdateSFXMusicButtons();
		
		// Default news content until SetNewsText is called again; the URL starts empty.
		SetNewsText("NEWS", "Drink Zestra!", "Drink Zestra", string.Empty);
		
		// Without promotions, the logo and enter-code button are destroyed and the title (y =
		// 2.75) and button group (y = 0.74) are moved, keeping their x and z.
		if(!AppSettings.Instance().AppHasPromotions())
		{
			if(uncapLogo != null)
			{
				Destroy(uncapLogo.gameObject);
			}
			
			if(enterCodeButtton != null)
			{
				Destroy(enterCodeButtton.gameObject);
			}
			
			if(titleImage != null)
			{
				titleImage.transform.localPosition = 
					new Vector3(titleImage.transform.localPosition.x, 2.75f, titleImage.transform.localPosition.z);
			}
			if(buttons != null)
			{
				buttons.transform.localPosition = 
					new Vector3(buttons.transform.localPosition.x, 0.74f, buttons.transform.localPosition.z);
			}
		}
	}
	
	private void GameModeButtonPressed() 
	{ 
		// if the About panel is up, don't allow input through
		if(MenuSystem.Instance.aboutPanel.transform.position == AboutPanel.BringInPosition)
		{
			return;	
		}
		AudioManager.Play("Button_tap");
		MenuSystem.Instance.BringInPanel("GameModePanel");
		
		// set random alliance
		int randomInt = UnityEngine.Random.Range(0,99);
		if(randomInt < 49)
		{
			BriskGame.Instance.Allegiance = true;
		}
		else
		{
			BriskGame.Instance.Allegiance = false;	
		}
		// The panel is refreshed after the side is set so its avatar, hilt and colors match, and
		// UpdateMode syncs the mode button with the current TimeTrial value.
		MenuSystem.Instance.gameModePanel.UpdateAllegiance();
		MenuSystem.Instance.gameModePanel.UpdateMode();
		
		GameModePanel.IsOpen = true;
	} 
	
	private void SocialButtonPressed() 
	{ 
		// if the About panel is up, don't allow input through
		if(MenuSystem.Instance.aboutPanel.transform.position == AboutPanel.BringInPosition)
		{
			return;	
		}
		AudioManager.Play("Button_tap");
		
		MenuSystem.Instance.BringInPanel("SocialPanel");
		// Menu pieces are found again and recolored after the panel comes in. The Twitter update
		// created here is destroyed when SocialPanel backs out.
		InterfaceManager.Instance.FindAllMenuPieces();
		InterfaceManager.Instance.ColorAllMenuPieces();
		
		BriskGame.Instance.CreateSocialTwitterUpdate();
		SocialPanel.IsOpen = true;
	} 
	
	private void GearButtonPressed() 
	{ 
		// if the About panel is up, don't allow input through
		if(MenuSystem.Instance.aboutPanel.transform.position == AboutPanel.BringInPosition)
		{
			return;	
		}
		AudioManager.Play("Button_tap");
		
		// The enter-code panel is refreshed before it is brought in, and its IsOpen is set only
		// when the panel exists.
		if(MenuSystem.Instance.enterCodePanel != null)
		{
			MenuSystem.Instance.enterCodePanel.RefreshPanel();

			EnterCodePanel.IsOpen = true;
		}
		
		MenuSystem.Instance.BringInPanel("EnterCodePanel");
		
		InterfaceManager.Instance.FindAllMenuPieces();
		InterfaceManager.Instance.ColorAllMenuPieces();
	}
	
	private void NewsButtonPressed() 
	{ 
		// if the About panel is up, don't allow input through
		if(MenuSystem.Instance.aboutPanel.transform.position == AboutPanel.BringInPosition)
		{
			return;	
		}
		AudioManager.Play("Button_tap");
		
		// Shows whatever SetNewsText last stored.
		GenericSystem.Instance.BringInNewsPanel(newsTitleText, newsMessageText, newsButtonText, newsButtonUrl);
	} 
	
	private void NewsButtonNewPressed() 
	{ 
		// if the About panel is up, don't allow input through
		if(MenuSystem.Instance.aboutPanel.transform.position == AboutPanel.BringInPosition)
		{
			return;	
		}
		// Swaps back to the plain news button; NewsButtonPressed repeats the about-panel check and
		// plays the tap sound.
		UpdateNewsButton(false);
		NewsButtonPressed();
	} 
	
	private void HelpButtonPressed() 
	{ 
		// if the About panel is up, don't allow input through
		if(MenuSystem.Instance.aboutPanel.transform.position == AboutPanel.BringInPosition)
		{
			return;	
		}
		AudioManager.Play("Button_tap");
		
		GenericSystem.Instance.BringInAboutSelect();
	}
	
	private void SfxToggleButtonPressed()
	{
		// if the About panel is up, don't allow input through; the toggle has already stepped
		// its own state, so it is set back from AudioManager
		if(MenuSystem.Instance.aboutPanel.transform.position == AboutPanel.BringInPosition)
		{
			InterfaceManager.Instance.UpdateSFXMusicButtons();
			return;	
		}
		InterfaceManager.Instance.SfxToggleButtonPressed(sfxToggleButton);
	}
	
	private void MusicToggleButtonPressed()
	{
		// if the About panel is up, don't allow input through; the toggle has already stepped
		// its own state, so it is set back from AudioManager
		if(MenuSystem.Instance.aboutPanel.transform.position == AboutPanel.BringInPosition)
		{
			InterfaceManager.Instance.UpdateSFXMusicButtons();
			return;	
		}
		InterfaceManager.Instance.MusicToggleButtonPressed(musicToggleButton);
	}
	
	public void SetNewsText(string inTitle, string inNews, string inButtonText, string inNewsButtonUrl)
	{
		// Text is stored only when a news button exists; otherwise the previous values stay.
		if(newsButton == null)
		{
			return;	
		}
		
		newsTitleText = inTitle;
		newsMessageText = inNews;
		newsButtonText = inButtonText;
		newsButtonUrl = inNewsButtonUrl;
	}
	
	/// <summary>
	/// inPercent is on a 0–100 scale: 37.8 shows "37%" because the cast truncates, and sets the bar
	/// to 0.378.
	/// </summary>
	public void SetMainBottlePercent(float inPercent)
	{
		if(bottleProgressBar == null || percentText == null)
		{
			return;	
		}
		
		percentText.Text = ((int)inPercent).ToString() + "%";
		bottleProgressBar.Value = inPercent / 100.0f;
	}
	
	/// <summary>
	/// The two news buttons always get opposite depths, so they swap places; true puts
	/// newsButtonNew at +40 and newsButton at -40.
	/// </summary>
	public void UpdateNewsButton(bool inNewsIsNew)
	{
		if(inNewsIsNew)
		{
			newsButton.transform.localPosition = new Vector3(newsButton.transform.localPosition.x, newsButton.transform.localPosition.y, -farDepthTweak);
			newsButtonNew.transform.localPosition = new Vector3(newsButtonNew.transform.localPosition.x, newsButtonNew.transform.localPosition.y, farDepthTweak);
		}
		else
		{
			newsButton.transform.localPosition = new Vector3(newsButton.transform.localPosition.x, newsButton.transform.localPosition.y, farDepthTweak);
			newsButtonNew.transform.localPosition = new Vector3(newsButtonNew.transform.localPosition.x, newsButtonNew.transform.localPosition.y, -farDepthTweak);
		}
	}
}
