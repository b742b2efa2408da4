using System.IO;
using Xunit;

// J2 and J3 through the example's scenes, with the game server stand-in in-process: INIT downloads what
// the manifest lists, loads the bundles and switches to MENU, which brings the main panel in.
public class StartTests
{
	[Fact]
	public void StartDownloadsTheContentAndBringsInTheMainMenu()
	{
		using (GameRun run = new GameRun())
		{
			run.ToMainMenu();

			Assert.Equal(File.ReadAllBytes(Path.Combine(run.Root, "stubs/Server/Site/content/Properties/Brisk-Saber-Unlock-Properties.tsv")),
				File.ReadAllBytes(Path.Combine(run.Persistent, "Properties/Brisk-Saber-Unlock-Properties.tsv")));
			Assert.NotNull(AssetManager.Instance.FindPrefab("ComboTexts"));
			Assert.True(StateMachine.GameWasInited);
			Assert.False(LoadingScreen.IsLoadingScreenUp());
			Assert.Equal("MainPanel(Clone)", MenuSystem.Instance.GetComponent<UIPanelManager>().CurrentPanel.name);
			Assert.Equal("Menu_loop", AudioManager.Instance.musicSource.clip.name);
			Assert.True(AudioManager.Instance.musicSource.isPlaying);
		}
	}
}
