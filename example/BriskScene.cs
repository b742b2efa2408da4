// The game scene "Brisk" (jobs.md §2): the cameras, the start of the state machine, the managers the code
// finds by tag or type, the background, the saber and the spawn points, with blank placeholder art.
using System.Collections.Generic;
using UnityEngine;

public static class BriskScene
{
	public const string Name = "Brisk";

	// The spawn points the shipped waves name (example/LevelData.cs).
	static readonly string[] SpawnPointNames = { "SpawnLeft", "SpawnCenter", "SpawnRight" };

	public static void Build()
	{
		// Project settings: layer 8 holds the store icons (StoreItemContainer sets it by number), so the
		// named layers follow it.
		EngineHost.SetLayerName(9, "Targets");
		EngineHost.SetLayerName(10, "LightSaber");
		EngineHost.SetLayerName(11, "Friendly");
		BriskBundles.Register();

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0f, -10f);
		camera.AddComponent<Camera>().orthographic = true;

		// The menus sit in front of the GUI camera, away from the game world; the About panel is brought
		// in at its x (AboutPanel.BringInPosition).
		GameObject guiCamera = new GameObject("GUI Camera");
		guiCamera.tag = "GUICamera";
		guiCamera.transform.position = new Vector3(-2000f, 0f, 0f);
		Camera gui = guiCamera.AddComponent<Camera>();
		gui.orthographic = true;

		new GameObject("Instantiate_Loading").AddComponent<Instantiate_Loading>();
		new GameObject("AssetManager").AddComponent<AssetManager>();

		// The clips the menu can play before (or without) the music bundle; its Awake keeps it over loads.
		AudioManager audio = new GameObject("AudioManager").AddComponent<AudioManager>();
		AudioManager.Music menuMusic = new AudioManager.Music();
		menuMusic.clip = AudioClip.CreateBlank("Menu_loop", 60f);
		audio.builtinMusicClips = new List<AudioManager.Music>();
		audio.builtinMusicClips.Add(menuMusic);

		GameObject interfaceObject = new GameObject("InterfaceManager");
		interfaceObject.tag = "InterfaceManager";
		InterfaceManager interfaceManager = interfaceObject.AddComponent<InterfaceManager>();
		interfaceManager.menuStatePrefab = BriskPanels.MenuStatePrefab();
		interfaceManager.gameStatePrefab = BriskPanels.GameStatePrefab();
		interfaceManager.commonPrefab = BriskPanels.CommonPrefab();

		BriskGame game = new GameObject("BriskGame").AddComponent<BriskGame>();
		game.totalTime = 61.0f;
		game.totalHealth = 3;

		// The mode files of the shipped level data.
		SpawnPointManager spawns = new GameObject("SpawnPointManager").AddComponent<SpawnPointManager>();
		spawns.SurvivalLight = "SurvivalLight";
		spawns.TimeModeLight = "TimeModeLight";
		spawns.SurvivalDark = "SurvivalDark";
		spawns.TimeModeDark = "TimeModeDark";
		// Below the view, launching upwards (a spawn point's forward axis is the launch direction).
		spawns.spawnPoints = new SpawnPointManager.SpawnPoint[SpawnPointNames.Length];
		for (int i = 0; i < SpawnPointNames.Length; i++)
		{
			GameObject point = new GameObject(SpawnPointNames[i]);
			point.transform.parent = spawns.transform;
			point.transform.position = new Vector3(-4f + 4f * i, -6f, 0f);
			point.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
			spawns.spawnPoints[i] = new SpawnPointManager.SpawnPoint();
			spawns.spawnPoints[i].transform = point.transform;
		}

		// The effect prefabs come with the gameplay.
		new GameObject("ParticleEffectFactory").AddComponent<ParticleEffectFactoryInterface>().particleEffectPrefabs = new GameObject[0];

		GameObject background = new GameObject("Background");
		background.tag = "BGImage";
		background.transform.localScale = new Vector3(19.2f, 12.8f, 1f);
		background.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture"));
		background.AddComponent<BGSwapper>();

		GameObject saber = new GameObject("LightSaber");
		saber.layer = LayerMask.NameToLayer("LightSaber");
		saber.AddComponent<LightSaber>();
	}
}
