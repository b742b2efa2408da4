using System.IO;
using UnityEngine;
using Xunit;

// J28 through the example's developer scene: PrintTotalObjectInfo's overlay counts what its scene holds
// (a camera, the monitor and three loaded textures), keeps the peaks, and its texture log lists the textures.
public class DevScreensTests
{
	static bool Shown(string label)
	{
		foreach (EngineHost.Draw d in EngineHost.draws)
		{
			if (d.kind == "label" && d.content == label)
			{
				return true;
			}
		}
		return false;
	}

	[Fact]
	public void ObjectInfoOverlayCountsTheSceneAndKeepsThePeaks()
	{
		EngineHost.Reset();
		TestSetup.ResetGame();
		string persistent = Path.Combine(Path.GetTempPath(), "brisk-devscreens-test");
		Directory.CreateDirectory(persistent);
		EngineHost.SetPaths(Program.FindRepoRoot(), persistent);
		Program.RegisterScenes();
		EngineHost.LoadScene("PrintTotalObjectInfoTextures");

		// The first sample comes just after 0.5 s: two objects, each with a Transform, plus the Camera and
		// the monitor itself.
		EngineHost.RunFrames(16);
		Assert.True(Shown("All: 9 : High: 9"));
		Assert.True(Shown("Texture: 3 : High: 3"));
		Assert.True(Shown("GameObjects: 2 : High: 2"));
		Assert.True(Shown("Components: 4 : High: 4"));

		GameObject extra = new GameObject("Extra");
		EngineHost.RunFrames(16);
		Assert.True(Shown("GameObjects: 3 : High: 3"));
		Object.Destroy(extra);
		EngineHost.RunFrames(16);
		Assert.True(Shown("GameObjects: 2 : High: 3"));
		Assert.True(Shown("Components: 4 : High: 5"));

		EngineHost.Quit();
		string log;
		// Read as another process would.
		using (StreamReader reader = new StreamReader(new FileStream(Path.Combine(persistent, "TextureNames.txt"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
		{
			log = reader.ReadToEnd();
		}
		Assert.StartsWith("Frame 1\n", log);
		Assert.Contains("Added: Name: DevLogo\nType: Texture2D\n", log);
	}
}
