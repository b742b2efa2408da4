// The asset bundles the game loads (AssetManager, by the names in BundlesList), as blank placeholder objects.
// A bundle file's UTF-8 text names the bundle; WriteFiles writes the shipped files and the BundlesList that
// orders them.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class BriskBundles
{
	// The backgrounds are no-load bundles, one texture each, indexed at start and loaded when shown.
	static readonly string[] Backgrounds = { "Background01", "Background02", "Background03", "Background04" };

	// The saber hilts of the props table (its hilt rows), no-load bundles too: LightSaber loads the chosen one.
	static readonly string[] Hilts = { "Brisk_Hilt", "Dark_Hilt", "Green_Hilt", "Purple_Hilt" };

	static readonly string[] SoundNames = { "Button_tap", "unlock_item", "dialog_close", "player_hurt", "Tap_switch", "Gear_click",
		"Bonus_count_up_loop", "npc_fire_blaster", "game_last_seconds", "fast_attack", "bottle_kill", "Yoda_Outtro", "Yoda_Intro",
		"Maul_Outtro", "Darth_maul_Intro", "LSwall", "Dialog_open", "DarkSaberCombo", "force_slow_loop", "force_slow_activate",
		"force_meter_full", "force_deactivate", "Hum", "friendly_kill" };

	// Every bundle name, in the order BundlesList gives them (system.bytes "bundles" puts its names first).
	static string[] Names()
	{
		string[] names = new string[7 + Backgrounds.Length + Hilts.Length];
		names[0] = "Targets";
		names[1] = "ComboTexts";
		names[2] = "TargetsLight";
		names[3] = "TargetsDark";
		names[4] = AudioBundle.kMusicMenu;
		names[5] = AudioBundle.kMusicDark;
		for (int i = 0; i < Backgrounds.Length; i++)
		{
			names[6 + i] = "Backgrounds" + AssetBundleBase.kNoLoadTag + Backgrounds[i];
		}
		for (int i = 0; i < Hilts.Length; i++)
		{
			names[6 + Backgrounds.Length + i] = "Hilts" + AssetBundleBase.kNoLoadTag + Hilts[i];
		}
		names[names.Length - 1] = "Background";
		return names;
	}

	public static void Register()
	{
		// The target models and the combo texts' prefabs (example/BriskRound.cs).
		EngineHost.RegisterBundle("Targets", BriskRound.Targets);
		EngineHost.RegisterBundle("ComboTexts", () => new Object[] { BriskRound.ComboTexts() });
		// Loaded again when a round starts (LoadBundle), so the start-up pass lets them go.
		EngineHost.RegisterBundle("TargetsLight", BriskRound.TargetsLight);
		EngineHost.RegisterBundle("TargetsDark", BriskRound.TargetsDark);
		EngineHost.RegisterBundle(AudioBundle.kMusicMenu, () => new Object[] { Music(AudioBundle.kMusicMenu, BriskGame.MenuMusicName) });
		EngineHost.RegisterBundle(AudioBundle.kMusicDark, () => new Object[] { Music(AudioBundle.kMusicDark, BriskGame.DarkSideMusicName) });
		foreach (string texture in Backgrounds)
		{
			string name = texture;
			EngineHost.RegisterBundle("Backgrounds" + AssetBundleBase.kNoLoadTag + name, () => new Object[] { Placeholder.Texture(name, 960, 640) });
		}
		EngineHost.RegisterBundle("Background", () => new Object[] { Background() });
		foreach (string hilt in Hilts)
		{
			string name = hilt;
			EngineHost.RegisterBundle("Hilts" + AssetBundleBase.kNoLoadTag + name, () => new Object[] { Hilt(name) });
		}
	}

	// Writes <dataPath>/Resources/Data/Bundles/: a file per bundle and BundlesList (a count, then the names).
	public static void WriteFiles()
	{
		string folder = Application.dataPath + "/Resources/Data/Bundles/";
		Directory.CreateDirectory(folder);
		string[] names = Names();
		MTools.MBinaryWriter list = new MTools.MBinaryWriter(folder + "BundlesList");
		list.Write(names.Length);
		foreach (string name in names)
		{
			File.WriteAllText(folder + name + ".bytes", name);
			list.WriteCharArrayAsString(name);
		}
		list.Close();
	}

	// The background quad, made when the start-up pass reaches this bundle (eInstantiate): BGSwapper lists the
	// background textures in its Start, so it must start after the pass has indexed them (earlier in the list).
	// InterfaceManager would put it at the main camera, 50 units on.
	static GameObject Background()
	{
		GameObject background = EngineHost.CreatePrefab("Background");
		background.tag = "BGImage";
		background.transform.position = new Vector3(0f, 0f, 50f);
		background.transform.localScale = new Vector3(19.2f, 12.8f, 1f);
		background.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
		background.AddComponent<BGSwapper>();
		AssetBundleBase bundle = background.AddComponent<AssetBundleBase>();
		bundle.bundleName = "Background";
		bundle.bundleType = AssetBundleBase.BundleType.eInstantiate;
		return background;
	}

	// A hilt model with its blade and trail art; the hum is the one in the music bundles.
	static GameObject Hilt(string name)
	{
		GameObject main = EngineHost.CreatePrefab(name);
		LightSaberHilt hilt = main.AddComponent<LightSaberHilt>();
		hilt.bladeTexture = Placeholder.Texture(name + "_blade", 32, 256);
		hilt.tipTexture = Placeholder.Texture(name + "_tip", 32, 32);
		hilt.trailTexture = Placeholder.Texture(name + "_trail", 64, 64);
		hilt.flareTexture = Placeholder.Texture(name + "_flare", 64, 64);
		return main;
	}

	// A music bundle: the instance registers the music and the game's sounds, then goes (AudioBundle.Awake).
	static GameObject Music(string name, string music)
	{
		GameObject main = EngineHost.CreatePrefab(name);
		AudioBundle bundle = main.AddComponent<AudioBundle>();
		bundle.bundleName = name;
		bundle.bundleType = AssetBundleBase.BundleType.eHotSwap;
		bundle.music = new AudioManager.Music[] { new AudioManager.Music() };
		bundle.music[0].clip = AudioClip.CreateBlank(music, 60f);
		List<string> names = new List<string>(SoundNames);
		names.AddRange(BriskRound.ComboVoices);
		bundle.sounds = new AudioManager.Sound[names.Count];
		for (int i = 0; i < names.Count; i++)
		{
			bundle.sounds[i] = new AudioManager.Sound();
			bundle.sounds[i].soundName = names[i];
			bundle.sounds[i].clips = new AudioClip[] { AudioClip.CreateBlank(names[i], 0.5f) };
		}
		return main;
	}
}
