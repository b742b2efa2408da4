/*
 * Pause menu panel: Start wires resume, restart, quit and the sound and music toggles, handing the
 * toggles to InterfaceManager to track. Restart asks for confirmation through the generic panel
 * before resetting, and quit returns to the menu state.
 */
using UnityEngine;

public class PausePanel : BaseLvlPanel
{
    public UIButton playButton;
    public UIButton restartButton;
    public UIButton quitButton;
    public UIStateToggleBtn sfxToggleButton = null;
    public UIStateToggleBtn musicToggleButton = null;

    new public void Start()
    {
        base.Start();

        if (this.playButton != null)
        {
            // Each button is registered under a name that matches one of the ...Pressed methods
            // below.
            this.SetupButtonPressed(this, this.playButton, "PlayButton");
        }

        if (this.restartButton != null)
        {
            this.SetupButtonPressed(this, this.restartButton, "RestartButton");
        }

        if (this.quitButton != null)
        {
            this.SetupButtonPressed(this, this.quitButton, "QuitButton");
        }

        if (this.sfxToggleButton != null)
        {
            SetupToggleBtnPressed(this, this.sfxToggleButton, "SfxToggleButton");
            InterfaceManager.Instance.SetupGameSFXButton(sfxToggleButton);
        }

        if (this.musicToggleButton != null)
        {
            SetupToggleBtnPressed(this, this.musicToggleButton, "MusicToggleButton");
            InterfaceManager.Instance.SetupGameMusicButton(musicToggleButton);
        }

        // Called after both toggles are registered so their shown states reflect the current
        // settings.
        InterfaceManager.Instance.UpdateSFXMusicButtons();
    }

    private void PlayButtonPressed()
    {
        AudioManager.Play("Button_tap");
        BriskGame.Instance.UnPauseTheGame(BriskGame.ResumeState.eResume);
    }

    private void RestartButtonPressed()
    {
        AudioManager.Play("Button_tap");

        // The pause panel is dismissed first so the confirmation panel is the only one shown;
        // RestartCheckDelegate brings the pause panel back if the restart is declined.
        PauseSystem.Instance.PauseSystemPanelManagerDismiss();
        GenericSystem.Instance.BringInGenericPanel(false,
            string.Empty,
            "YES",
            "NO",
            string.Empty,
            "Are you sure you want to restart the game?",
            string.Empty,
            string.Empty,
            new GenericPanel.PanelInputDelegate(RestartCheckDelegate),
            null,
            false);
    }

    private void RestartCheckDelegate(int buttonID, object data)
    {
        GenericSystem.Instance.GenericSystemPanelManagerDismiss();

        // Button ID 0 resets the HUD and resumes with the restart state; any other ID returns to
        // the pause panel.
        if (buttonID == 0)
        {
            GameSystem.Instance.hudPanel.ResetGame();
            BriskGame.Instance.UnPauseTheGame(BriskGame.ResumeState.eRestart);
        }
        else
        {
            PauseSystem.Instance.BringInPanel("PausePanel");
        }
    }

    private void QuitButtonPressed()
    {
        // Quitting is ignored when IsMenuForClient is set, and then no tap sound plays.
        if (UIPreferences.IsMenuForClient)
        {
            return;
        }

        AudioManager.Play("Button_tap");

        // The game is marked not started before unpausing, so the HUD's Update stays idle while
        // the session ends and the menu state is entered.
        BriskGame.Instance.GameStarted = false;
        BriskGame.Instance.UnPauseTheGame(BriskGame.ResumeState.eQuit);
        BriskGame.Instance.EndGameSession();

        GameSystem.Instance.GameSystemPanelManagerDismiss();
        StateMachine.MainInstance().SwitchState("MENU");
    }

    private void SfxToggleButtonPressed()
    {
        InterfaceManager.Instance.SfxToggleButtonPressed(this.sfxToggleButton);
    }

    private void MusicToggleButtonPressed()
    {
        InterfaceManager.Instance.MusicToggleButtonPressed(this.musicToggleButton);
    }
    
}
