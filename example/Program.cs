// The host example: does Unity's part for the game. It builds the scenes in code with blank placeholder art,
// runs frames (1/30 s each) and reads typed commands from standard input; the engine log prints as it goes.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	const string Usage = "commands: frames N | click X Y | swipe X1 Y1 X2 Y2 | press NAME [N] | scroll NAME INDEX | type NAME TEXT | popup TITLE TEXT | key Escape | suspend | resume | screen | quit";

	public static int Main(string[] args)
	{
		string dataPath = FindRepoRoot();
		string persistentPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".saber-example");
		string scene = BootScene.Name;
		bool writeLevelData = false;
		bool noServer = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length)
			{
				dataPath = Path.GetFullPath(args[++i]);
			}
			else if (args[i] == "--persistent" && i + 1 < args.Length)
			{
				persistentPath = Path.GetFullPath(args[++i]);
			}
			else if (args[i] == "--scene" && i + 1 < args.Length && Array.IndexOf(DevScenes.Names, args[i + 1]) >= 0)
			{
				scene = args[++i];
			}
			else if (args[i] == "--write-level-data")
			{
				writeLevelData = true;
			}
			else if (args[i] == "--no-server")
			{
				noServer = true;
			}
			else if (args[i] == "--no-menu")
			{
				// The build with no menu: INIT goes straight into a round.
				UIPreferences.IsMenuEnabled = false;
			}
			else if (args[i] == "--client")
			{
				// The client build of a two-player match (with --no-menu): a round the player can't quit.
				UIPreferences.IsMenuForClient = true;
			}
			else if (args[i] == "--memory" && i + 1 < args.Length)
			{
				// The device's memory in MB, as SystemInfo.systemMemorySize reports it (default: this machine's).
				SystemInfo.systemMemorySize = int.Parse(args[++i]);
			}
			else
			{
				Console.WriteLine("options: --data PATH (default: the repository) | --persistent PATH (default: ~/.saber-example) | --scene NAME (a developer scene instead of the game: " + string.Join(", ", DevScenes.Names) + ") | --write-level-data (writes Resources/Data/ with the game's Save() methods, then exits) | --no-server (the game server stand-in is not started) | --no-menu (the build with no menu) | --client (the client build; with --no-menu) | --memory MB (the device memory the game is told, default: this machine's)");
				return 2;
			}
		}
		Directory.CreateDirectory(persistentPath);
		EngineHost.SetPaths(dataPath, persistentPath);
		if (writeLevelData)
		{
			LevelData.Write();
			BriskBundles.WriteFiles();
			return 0;
		}
		// The game server stand-in, where Resources/System/system.bytes points the game.
		StandInServer server = noServer ? null : StandInServer.Start(18080, Path.Combine(FindRepoRoot(), "stubs/Server/Site"));
		RegisterScenes();
		EngineHost.LoadScene(scene);

		string line;
		while (!EngineHost.hasQuit && (line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				continue;
			}
			if (words[0] == "quit")
			{
				break;
			}
			if (!Command(words, line.Trim()))
			{
				Console.WriteLine(Usage);
			}
		}
		EngineHost.Quit();
		if (server != null)
		{
			server.Stop();
		}
		return 0;
	}

	// The levels the game can load, as the build settings list them, and the device the game runs on.
	public static void RegisterScenes()
	{
		EngineHost.RegisterScene(BootScene.Name, BootScene.Build);
		EngineHost.RegisterScene(SplashScene.Name, SplashScene.Build);
		EngineHost.RegisterScene(BriskScene.Name, BriskScene.Build);
		DevScenes.Register();
		// The Java geolocation plug-in: location allowed and found at once, a placeholder place (other plug-ins answer default values).
		EngineHost.AnswerJava(GeoLocationClass, "GetCanGetLocation", true);
		EngineHost.AnswerJava(GeoLocationClass, "CheckGeolocationComplete", true);
		EngineHost.AnswerJava(GeoLocationClass, "GetCountry", "Country");
		EngineHost.AnswerJava(GeoLocationClass, "GetAdminArea", "AdminArea");
		EngineHost.AnswerJava(GeoLocationClass, "GetLocality", "City");
	}

	const string GeoLocationClass = "com.ralvovia.geolocation.GeoLocation";

	// Runs one typed command; false when it isn't one.
	static bool Command(string[] w, string line)
	{
		switch (w[0])
		{
			case "frames":
				if (w.Length != 2)
				{
					return false;
				}
				EngineHost.RunFrames(int.Parse(w[1]));
				return true;
			case "click":
				if (w.Length != 3)
				{
					return false;
				}
				Click(float.Parse(w[1]), float.Parse(w[2]));
				return true;
			case "swipe":
				if (w.Length != 5)
				{
					return false;
				}
				Swipe(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3]), float.Parse(w[4]));
				return true;
			case "press":
				if (w.Length != 2 && w.Length != 3)
				{
					return false;
				}
				if (!UIHostInput.Press(w[1], w.Length == 3 ? int.Parse(w[2]) : 0))
				{
					Console.WriteLine("no control named " + w[1] + " is on screen");
				}
				EngineHost.RunFrames(1);
				return true;
			case "scroll":
				if (w.Length != 3)
				{
					return false;
				}
				if (!UIHostInput.Scroll(w[1], int.Parse(w[2])))
				{
					Console.WriteLine("no list named " + w[1] + " is on screen");
				}
				EngineHost.RunFrames(1);
				return true;
			case "type":
				if (w.Length < 3)
				{
					return false;
				}
				// The text is the rest of the line after the name.
				string text = line.Substring(line.IndexOf(w[1], line.IndexOf(' ')) + w[1].Length).Trim();
				if (!UIHostInput.Type(w[1], text))
				{
					Console.WriteLine("no text field named " + w[1] + " is on screen");
				}
				EngineHost.RunFrames(1);
				return true;
			case "popup":
				if (w.Length < 3)
				{
					return false;
				}
				// The game's pop-up queue, which nothing in the game fills: one "Ok" button, shown in the menu.
				StateMachine.MainInstance().AddGenericPanel(w[1], string.Empty, "Ok", line.Substring(line.IndexOf(w[1], line.IndexOf(' ')) + w[1].Length).Trim(), true);
				EngineHost.RunFrames(1);
				return true;
			case "key":
				KeyCode key;
				if (w.Length != 2 || !Enum.TryParse<KeyCode>(w[1], out key))
				{
					return false;
				}
				EngineHost.KeyDown(key);
				EngineHost.RunFrames(1);
				return true;
			case "suspend":
				EngineHost.Pause(true);
				return true;
			case "resume":
				EngineHost.Pause(false);
				EngineHost.RunFrames(1);
				return true;
			case "screen":
				PrintScreen();
				return true;
		}
		return false;
	}

	// A tap: the finger lands in one frame and lifts in the next.
	public static void Click(float x, float y)
	{
		EngineHost.Touch(x, y, TouchPhase.Began);
		EngineHost.RunFrames(1);
		EngineHost.Touch(x, y, TouchPhase.Ended);
		EngineHost.RunFrames(1);
	}

	// The finger lands, moves in even steps over four frames and lifts at the end point.
	static void Swipe(float x1, float y1, float x2, float y2)
	{
		const int steps = 4;
		EngineHost.Touch(x1, y1, TouchPhase.Began);
		EngineHost.RunFrames(1);
		for (int i = 1; i <= steps; i++)
		{
			float t = (float)i / steps;
			EngineHost.Touch(x1 + (x2 - x1) * t, y1 + (y2 - y1) * t, TouchPhase.Moved);
			EngineHost.RunFrames(1);
		}
		EngineHost.Touch(x2, y2, TouchPhase.Ended);
		EngineHost.RunFrames(1);
	}

	// What is on screen after the last frame.
	static void PrintScreen()
	{
		Console.WriteLine("== screen: level " + Application.loadedLevelName + ", time " + Time.realtimeSinceStartup.ToString("F2") + " s, loading screen " + (LoadingScreen.IsLoadingScreenUp() ? "up" : "down"));
		BriskScreen.Print();
		// IMGUI draws that can be seen (alpha above zero); rects in pixels from the top left.
		foreach (EngineHost.Draw d in EngineHost.draws)
		{
			string content = d.content;
			if (content == string.Empty && d.kind == "texture")
			{
				content = "(unnamed)";
			}
			if (d.color.a > 0f && content != string.Empty)
			{
				Console.WriteLine("  " + d.kind + " " + content + " at " + d.rect.x.ToString("F0") + "," + d.rect.y.ToString("F0") + " " + d.rect.width.ToString("F0") + "x" + d.rect.height.ToString("F0") + " alpha " + d.color.a.ToString("F2"));
			}
		}
		Console.WriteLine("==");
	}

	// The folder holding Game.slnx, looked for above the program, then above the working directory.
	public static string FindRepoRoot()
	{
		foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
		{
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
			{
				if (File.Exists(Path.Combine(d.FullName, "Game.slnx")))
				{
					return d.FullName;
				}
			}
		}
		return Directory.GetCurrentDirectory();
	}
}
