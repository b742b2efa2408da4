using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

// J2 and J3 through the example's scenes, with the game server stand-in in-process: INIT downloads what
// the manifest lists, loads the bundles and switches to MENU, which brings the main panel in.
public class StartTests
{
	[Fact]
	public void StartDownloadsTheContentAndBringsInTheMainMenu()
	{
		string root = Program.FindRepoRoot();
		string persistent = Path.Combine(Path.GetTempPath(), "brisk-start-test-" + Guid.NewGuid().ToString("N"));
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		// The shipped settings pointed at this test's server; a copy in persistentDataPath is read first.
		Directory.CreateDirectory(Path.Combine(persistent, "System"));
		File.WriteAllText(Path.Combine(persistent, "System/system.bytes"), File.ReadAllText(Path.Combine(root, "Resources/System/system.bytes")).Replace("127.0.0.1:18080", "127.0.0.1:" + port));
		StandInServer server = StandInServer.Start(port, Path.Combine(root, "stubs/Server/Site"));
		try
		{
			EngineHost.Reset();
			TestSetup.ResetGame();
			EngineHost.SetPaths(root, persistent);
			Program.RegisterScenes();
			EngineHost.LoadScene(BootScene.Name);

			// About 11 s of boot and splash screens, then INIT and the menu's fade-in and fade-out.
			EngineHost.RunFrames(600);

			Assert.Equal(File.ReadAllBytes(Path.Combine(root, "stubs/Server/Site/content/Properties/Brisk-Saber-Unlock-Properties.tsv")),
				File.ReadAllBytes(Path.Combine(persistent, "Properties/Brisk-Saber-Unlock-Properties.tsv")));
			Assert.NotNull(AssetManager.Instance.FindPrefab("ComboTexts"));
			Assert.True(StateMachine.GameWasInited);
			object state = typeof(StateMachine).GetField("mCurrentState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(StateMachine.MainInstance());
			Assert.IsType<SMMenuState>(state);
			Assert.False(LoadingScreen.IsLoadingScreenUp());
			Assert.Equal("MainPanel(Clone)", MenuSystem.Instance.GetComponent<UIPanelManager>().CurrentPanel.name);
			Assert.Equal("Menu_loop", AudioManager.Instance.musicSource.clip.name);
			Assert.True(AudioManager.Instance.musicSource.isPlaying);
		}
		finally
		{
			server.Stop();
			Directory.Delete(persistent, true);
		}
	}
}
