using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

// One run of the game as the example starts it: a fresh persistent folder, the server stand-in in-process on a
// free port (the shipped settings copied into the persistent folder and pointed at it), then the boot scene.
public sealed class GameRun : IDisposable
{
	public readonly string Root = Program.FindRepoRoot();
	public readonly string Persistent = Path.Combine(Path.GetTempPath(), "brisk-test-" + Guid.NewGuid().ToString("N"));
	StandInServer server;

	public GameRun(bool withServer = true)
	{
		Directory.CreateDirectory(Path.Combine(Persistent, "System"));
		if (withServer)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			File.WriteAllText(Path.Combine(Persistent, "System/system.bytes"), File.ReadAllText(Path.Combine(Root, "Resources/System/system.bytes")).Replace("127.0.0.1:18080", "127.0.0.1:" + port));
			server = StandInServer.Start(port, Path.Combine(Root, "stubs/Server/Site"));
		}
		Boot();
	}

	void Boot()
	{
		EngineHost.Reset();
		TestSetup.ResetGame();
		EngineHost.SetPaths(Root, Persistent);
		Program.RegisterScenes();
		EngineHost.LoadScene(BootScene.Name);
	}

	// Quits as the example's `quit` does, then starts again on the same persistent folder into the main menu.
	public void Restart()
	{
		EngineHost.Quit();
		Boot();
		ToMainMenu();
	}

	// About 11 s of boot and splash screens, then INIT and the menu's fade-in and fade-out.
	public void ToMainMenu()
	{
		EngineHost.RunFrames(600);
		Assert.IsType<SMMenuState>(State);
	}

	public static object State
	{
		get { return typeof(StateMachine).GetField("mCurrentState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(StateMachine.MainInstance()); }
	}

	// A press as the example's `press NAME` makes it; the handler runs in the next frames.
	public void Press(string name, int frames = 10)
	{
		Assert.True(UIHostInput.Press(name), "no control " + name);
		EngineHost.RunFrames(frames);
	}

	// Side and mode chosen on the game-mode panel, then Play: the round (and its first-round tutorial) is up.
	public void Play(bool light, bool timeTrial)
	{
		Press("GameModeButton");
		if (BriskGame.Instance.Allegiance != light)
		{
			Press("AllegianceButton");
		}
		if (BriskGame.Instance.TimeTrial != timeTrial)
		{
			Press("GameModeButton");
		}
		Press("PlayButton", 200);
		Assert.IsType<SMGameState>(State);
	}

	public void Dispose()
	{
		if (server != null)
		{
			server.Stop();
		}
		Directory.Delete(Persistent, true);
	}
}
