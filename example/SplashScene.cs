// The splash scene: a main camera and BootLoaderSplash with three blank placeholder splash images and the
// loading screen's art; at the end it opens the loading screen and loads "Brisk".
using UnityEngine;

public static class SplashScene
{
	public const string Name = "Splash";

	public static void Build()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();

		BootLoaderSplash splash = new GameObject("BootLoaderSplash").AddComponent<BootLoaderSplash>();
		splash.splashScreenArray = new SplashScreenData[]
		{
			Splash("Splash_Publisher", 3f, false, false),
			Splash("Splash_Studio", 3f, true, false),
			Splash("Splash_Legal", 5f, false, true)
		};
		// The background is left to SharedTextures.MenuBackgroundTexture, which the boot scene published.
		splash.loadingBarTexture = Placeholder.Texture("LoadingBar", 600, 40);
		splash.loadingBarForgroundTexture = Placeholder.Texture("LoadingBarForeground", 600, 40);
		splash.loadingScreenTitle = Placeholder.Texture("LoadingTitle", 512, 128);
		splash.loadingScreenLeft = Placeholder.Texture("LoadingLeft", 256, 640);
		splash.loadingScreenRight = Placeholder.Texture("LoadingRight", 256, 640);
		Font font = new Font();
		font.name = "LoadingFont";
		splash.loadingScreenFont = font;
	}

	// Full-screen image (the default rect), shown for displayTime seconds including its fade-in.
	static SplashScreenData Splash(string name, float displayTime, bool tapPast, bool tapEnd)
	{
		SplashScreenData data = new SplashScreenData();
		data.texture = Placeholder.Texture(name, 960, 640);
		data.displayTime = displayTime;
		data.tapPast = tapPast;
		data.tapEnd = tapEnd;
		return data;
	}
}
