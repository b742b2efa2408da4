using System.IO;
using UnityEngine;
using Xunit;

// J1 through the example's own scenes: the boot scene draws and registers, the splash images play
// (one skipped by a tap), the loading screen opens and "Brisk" loads under it.
public class BootTests
{
	static bool Drawn(string texture, float x, float y, float w, float h)
	{
		foreach (EngineHost.Draw d in EngineHost.draws)
		{
			if (d.content == texture && d.rect.x == x && d.rect.y == y && d.rect.width == w && d.rect.height == h)
			{
				return true;
			}
		}
		return false;
	}

	static void Boot()
	{
		EngineHost.Reset();
		TestSetup.ResetGame();
		string persistent = Path.Combine(Path.GetTempPath(), "brisk-boot-test");
		Directory.CreateDirectory(persistent);
		EngineHost.SetPaths(Program.FindRepoRoot(), persistent);
		Program.RegisterScenes();
		EngineHost.LoadScene(BootScene.Name);
		EngineHost.RunFrames(1);
	}

	[Fact]
	public void BootPlaysTheSplashesAndLoadsBriskUnderTheLoadingScreen()
	{
		Boot();
		Assert.True(Drawn("BootBackground", 0, 0, 960, 640));
		Assert.True(Drawn("GameLogo", 224, 192, 512, 256));
		Assert.Contains("ODT_Tools: InitWithToken ODT_TOKEN_PLACEHOLDER", EngineHost.log);
		Assert.Contains("ODT_Tools: AddCustomEnvironmentInformation unique_id = " + SystemInfo.deviceUniqueIdentifier, EngineHost.log);
		Assert.Equal(SplashScene.Name, Application.loadedLevelName);

		// The publisher's image (3 s) has faded into the studio's, which a tap skips.
		EngineHost.RunFrames(105);
		Assert.True(Drawn("Splash_Studio", 0, 0, 960, 640));
		Program.Click(480, 320);

		// The legal image's 5 s, its fade-out and the loading screen's 1 s opening: "Brisk" loads near
		// 10 s, where without the skip the legal image would still show.
		EngineHost.RunFrames(160);
		Assert.Equal(SplashScene.Name, Application.loadedLevelName);
		Assert.True(LoadingScreen.IsLoadingScreenUp());
		EngineHost.RunFrames(45);
		Assert.Equal(BriskScene.Name, Application.loadedLevelName);
		Assert.True(LoadingScreen.IsLoadingScreenUp());
		Assert.NotNull(Camera.main);
	}

	[Fact]
	public void BootWithNoSplashImagesOpensTheLoadingScreenAndLoadsBrisk()
	{
		Boot();
		BootLoaderSplash splash = (BootLoaderSplash)Object.FindObjectOfType(typeof(BootLoaderSplash));
		splash.splashScreenArray = new SplashScreenData[0];

		EngineHost.RunFrames(60);
		Assert.Equal(BriskScene.Name, Application.loadedLevelName);
		Assert.True(LoadingScreen.IsLoadingScreenUp());
	}
}
