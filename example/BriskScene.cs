// The game scene "Brisk", which the splash loads: the cameras, the start of the state machine, the managers
// the code finds by tag or type, the background, the saber and the spawn points, with blank placeholder art.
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
		// Below the view, so a waiting target is out of sight, launching upwards (a spawn point's forward axis is
		// the launch direction).
		spawns.spawnPoints = new SpawnPointManager.SpawnPoint[SpawnPointNames.Length];
		for (int i = 0; i < SpawnPointNames.Length; i++)
		{
			GameObject point = new GameObject(SpawnPointNames[i]);
			point.transform.parent = spawns.transform;
			point.transform.position = new Vector3(-4f + 4f * i, -6.5f, 0f);
			point.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
			spawns.spawnPoints[i] = new SpawnPointManager.SpawnPoint();
			spawns.spawnPoints[i].transform = point.transform;
		}

		new GameObject("ParticleEffectFactory").AddComponent<ParticleEffectFactoryInterface>().particleEffectPrefabs = BriskRound.Effects();

		// The background (BGSwapper, tag BGImage) comes with the bundles: see BriskBundles.Background.

		LightSaberObject();
	}

	// The saber at the origin (its trail is built in world positions): the hilt the pointer moves, the blade
	// along the hilt's z axis, the trigger box "collision" and the cut decal. Awake puts it away.
	static void LightSaberObject()
	{
		int layer = LayerMask.NameToLayer("LightSaber");
		GameObject saber = new GameObject("LightSaber");
		saber.layer = layer;
		GameObject hilt = Child("hilt", saber.transform);
		GameObject blade = Child("blade", hilt.transform);
		blade.transform.localScale = new Vector3(1f, 1f, 10f);
		blade.AddComponent<MeshFilter>().mesh = BladeMesh();
		blade.AddComponent<MeshRenderer>();
		GameObject collision = Child("collision", saber.transform);
		collision.layer = layer;
		BoxCollider box = collision.AddComponent<BoxCollider>();
		GameObject decal = Child("cutDecal", saber.transform);
		decal.AddComponent<MeshRenderer>();
		saber.AddComponent<WeaponTrail>();
		LightSaber script = saber.AddComponent<LightSaber>();
		script.hilt = hilt.transform;
		script.blade = blade.transform;
		script.collision = box;
		script.cutDecal = decal.GetComponent<MeshRenderer>();
		script.hiltDepth = 5f;
		script.kBladeLength = 10;
	}

	static GameObject Child(string name, Transform parent)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		return child;
	}

	// A thin quad from z 0 to 1; the blade's z scale is its length.
	static Mesh BladeMesh()
	{
		Mesh mesh = new Mesh();
		mesh.name = "blade";
		mesh.vertices = new Vector3[] { new Vector3(-0.05f, 0f, 0f), new Vector3(0.05f, 0f, 0f), new Vector3(-0.05f, 0f, 1f), new Vector3(0.05f, 0f, 1f) };
		mesh.triangles = new int[] { 0, 2, 1, 1, 2, 3 };
		return mesh;
	}
}
