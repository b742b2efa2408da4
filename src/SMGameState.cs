/*
 * Sets up and tears down the gameplay state around the loading screen. OnLoadingBegin loads the
 * background, the allegiance-specific target and music bundles and the game interface, and
 * OnLoadingState keeps loading while the saber has work pending. OnLoadingEnd brings in the HUD
 * and shows the saber. GameStarted stays false through both loading steps and becomes true only in
 * LoadingScreenRemoved. OnExit and OnUnloadingEnd remove the interface, fade the music and unload
 * all four bundles.
 */
using System;
using UnityEngine;

public class SMGameState : SMBaseState
{
	public SMGameState() : base()
	{
	}


	public override void OnLoadingBegin()
	{
		BGSwapper.UpdateGameBackground();
		LightSaber.Instance.OnLoadGameState();

		// The gameInterfaceLoaded flag makes the interface setup run once, until OnExit clears it.
		if(!BriskGame.Instance.gameInterfaceLoaded)
		{
			if(InterfaceManager.Instance != null)
			{
				InterfaceManager.Instance.SetupGameState();
			}
			BriskGame.Instance.gameInterfaceLoaded = true;
		}

		AssetManager.Instance.LoadBundle(BriskGame.Instance.Allegiance ? GameFactoryTargetObj.TargetsDark : GameFactoryTargetObj.TargetsLight);
		// Allegiance true picks the menu music bundle and false the dark one; OnEnter pairs these
		// with Menu_loop and Empire_loop.
		var lBundleString = BriskGame.Instance.Allegiance ? "AudioBundleMusicMenu" : "AudioBundleMusicDark";
		UnityEngine.Object lObject = AssetManager.Instance.LoadAsset(lBundleString, lBundleString, AudioBundle.OnMusicLoaded);
		// A non-null result means the asset is already available, so the music callback is invoked
		// directly.
		if( lObject != null )
		{
			AudioBundle.OnMusicLoaded(lObject);
		}

		BriskGame.Instance.GameStarted = false;
		LoadingScreen.SetPercentLoaded(0.5f);
	}

	public override bool OnLoadingState()
	{
	    // Loading continues while either the base state or the saber reports pending work.
	    return base.OnLoadingState() || LightSaber.IsLoadPending;
	}


	public override void OnLoadingEnd()
	{
		if(GameSystem.Instance != null)
		{
			GameSystem.Instance.BringInPanel("HudPanel");
			GameSystem.Instance.hudPanel.UpdateGauge();
			GameSystem.Instance.hudPanel.ResetGame();
			
			InterfaceManager.Instance.FindAllMenuPieces();
			InterfaceManager.Instance.ColorAllMenuPieces();
		}

		if(InterfaceManager.Instance != null)
		{
			InterfaceManager.Instance.UpdateSFXMusicButtons();
			InterfaceManager.Instance.ScaleGUI();
		}
		LightSaber.Show(true);

		BriskGame.Instance.GameStarted = false;
		LoadingScreen.SetPercentLoaded(1.0f);
	}

	public override void LoadingScreenRemoved()
	{
		BriskGame.Instance.GameStarted = true;
	}

	public override StateMachine.SMLoadAnimation EnterLoadingScreenWithAnimation()
	{
		return StateMachine.SMLoadAnimation.FADE_IN;
	}

	public override StateMachine.SMLoadAnimation ExitLoadingScreenWithAnimation()
	{
		return StateMachine.SMLoadAnimation.FADE_OUT;
	}

	public override void OnEnter()
	{
		string lMusicClip = BriskGame.Instance.Allegiance ? "Menu_loop" : "Empire_loop";
		AudioManager.Instance.FadeInMusic( lMusicClip );

    }

	public override void OnExit()
	{
		if(InterfaceManager.Instance != null)
		{
			InterfaceManager.Instance.RemoveGameState();
		}

		BriskGame.Instance.gameInterfaceLoaded = false;
		AudioManager.Instance.FadeOutMusic();
	}

	public override void OnUnloadingEnd()
	{
		LoadingScreen.SetPercentLoaded(0.5f);
	    
		BriskGame.Instance.Shutdown();

	    // Both allegiances' bundles are unloaded, since OnLoadingBegin may have loaded either one.
	    AssetManager.Instance.UnloadBundle(GameFactoryTargetObj.TargetsLight);
    	AssetManager.Instance.UnloadBundle(GameFactoryTargetObj.TargetsDark);
    	AssetManager.Instance.UnloadBundle("AudioBundleMusicMenu");
    	AssetManager.Instance.UnloadBundle("AudioBundleMusicDark");
	}
}
