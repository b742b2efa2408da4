// The boot scene (scene 0): a main camera and the BootLoader with blank placeholder art; it hands on to the splash scene.
using UnityEngine;

public static class BootScene
{
	public const string Name = "Boot";

	public static void Build()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		BootLoader boot = new GameObject("BootLoader").AddComponent<BootLoader>();
		boot.bootBackground = Placeholder.Texture("BootBackground", 960, 640);
		boot.bootLogoTexture = Placeholder.Texture("GameLogo", 512, 256);
		// -1: centred; 0: the texture's size, scaled with the background.
		boot.relativeLogoRect = new Rect(-1f, -1f, 0f, 0f);
		boot.bootSceneName = SplashScene.Name;
	}
}
