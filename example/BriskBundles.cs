// The asset bundles the game loads (data.md §9), as blank placeholder objects. A bundle file's UTF-8 text
// names the bundle; WriteFiles writes the shipped files and the BundlesList that orders them.
using System.IO;
using UnityEngine;

public static class BriskBundles
{
	// The backgrounds are no-load bundles, one texture each, indexed at start and loaded when shown.
	static readonly string[] Backgrounds = { "Background01", "Background02", "Background03", "Background04" };

	static readonly string[] SoundNames = { "Button_tap", "unlock_item", "dialog_close", "player_hurt", "Tap_switch", "Gear_click",
		"Bonus_count_up_loop", "npc_fire_blaster", "game_last_seconds", "fast_attack", "bottle_kill", "Yoda_Outtro", "Yoda_Intro",
		"Maul_Outtro", "Darth_maul_Intro", "LSwall", "Dialog_open", "DarkSaberCombo", "force_slow_loop", "force_slow_activate",
		"force_meter_full", "force_deactivate" };

	// Every bundle name, in the order BundlesList gives them (system.bytes "bundles" puts its names first).
	static string[] Names()
	{
		string[] names = new string[6 + Backgrounds.Length];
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
		return names;
	}

	public static void Register()
	{
		// The target models and the combo texts' prefabs come with the gameplay.
		EngineHost.RegisterBundle("Targets", () => Bundle("Targets", AssetBundleBase.BundleType.eNormal));
		EngineHost.RegisterBundle("ComboTexts", () => new Object[] { ComboTexts() });
		// Loaded again when a round starts (LoadBundle), so the start-up pass lets them go.
		EngineHost.RegisterBundle("TargetsLight", () => Bundle("TargetsLight", AssetBundleBase.BundleType.eHotSwap));
		EngineHost.RegisterBundle("TargetsDark", () => Bundle("TargetsDark", AssetBundleBase.BundleType.eHotSwap));
		EngineHost.RegisterBundle(AudioBundle.kMusicMenu, () => new Object[] { Music(AudioBundle.kMusicMenu, BriskGame.MenuMusicName) });
		EngineHost.RegisterBundle(AudioBundle.kMusicDark, () => new Object[] { Music(AudioBundle.kMusicDark, BriskGame.DarkSideMusicName) });
		foreach (string texture in Backgrounds)
		{
			string name = texture;
			EngineHost.RegisterBundle("Backgrounds" + AssetBundleBase.kNoLoadTag + name, () => new Object[] { Placeholder.Texture(name, 960, 640) });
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

	static Object[] Bundle(string name, AssetBundleBase.BundleType type)
	{
		GameObject main = EngineHost.CreatePrefab(name);
		AssetBundleBase bundle = main.AddComponent<AssetBundleBase>();
		bundle.bundleName = name;
		bundle.bundleType = type;
		return new Object[] { main };
	}

	static GameObject ComboTexts()
	{
		GameObject main = EngineHost.CreatePrefab("ComboTexts");
		main.AddComponent<ComboTextList>().comboInfos = new ComboTextList.ComboTextAudioVisual[0];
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
		bundle.sounds = new AudioManager.Sound[SoundNames.Length];
		for (int i = 0; i < SoundNames.Length; i++)
		{
			bundle.sounds[i] = new AudioManager.Sound();
			bundle.sounds[i].soundName = SoundNames[i];
			bundle.sounds[i].clips = new AudioClip[] { AudioClip.CreateBlank(SoundNames[i], 0.5f) };
		}
		return main;
	}
}
