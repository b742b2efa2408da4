// The round's placeholders: the target models the Targets bundles hold, the friendly
// glow, the combo texts and gauge orbs of ComboTexts, and the particle effects the code asks for by name.
// Blank art: named objects with a size, nothing to draw.
using System.Collections.Generic;
using UnityEngine;

public static class BriskRound
{
	// The voice lines the combo texts name; the music bundles hold a blank clip for each.
	public static readonly string[] ComboVoices = { "combo_impressive", "combo_powerful", "combo_unstoppable" };

	// One-shot effects go once their particles are gone; the others are kept and destroyed by their users.
	static readonly string[] OneShotEffects = { "ImpactFlash", "friendly", "Boss_Attack", "gauge_full", "gauge_full_sith" };
	static readonly string[] KeptEffects = { "pflash", "pflash_bottom", "gauge", "gauge_sith", "gauge_full_pulse", "gauge_full_pulse_sith" };

	static Mesh sCube;

	// The characters come in both sides' rounds (an enemy in one is a friendly in the other), with the
	// friendly glow; each drone only in the bundle its enemies' side loads.
	public static Object[] Targets()
	{
		return Bundle("Targets", AssetBundleBase.BundleType.eNormal, Model("Battle_Droid"), Model("JarJar"), Glow());
	}

	public static Object[] TargetsLight()
	{
		return Bundle("TargetsLight", AssetBundleBase.BundleType.eHotSwap, Model("Light_Drone"), Boss("Light_Boss"));
	}

	public static Object[] TargetsDark()
	{
		return Bundle("TargetsDark", AssetBundleBase.BundleType.eHotSwap, Model("Dark_Drone"));
	}

	// The main object lists the assets the factories look up by name; the bundle holds them too.
	static Object[] Bundle(string name, AssetBundleBase.BundleType type, params GameObject[] assets)
	{
		GameObject main = EngineHost.CreatePrefab(name);
		AssetBundleBase bundle = main.AddComponent<AssetBundleBase>();
		bundle.bundleName = name;
		bundle.bundleType = type;
		Object[] objects = new Object[assets.Length + 1];
		objects[0] = main;
		for (int i = 0; i < assets.Length; i++)
		{
			bundle.assets.Add(assets[i]);
			objects[i + 1] = assets[i];
		}
		return objects;
	}

	// A target model: one animation over two cube parts, head above torso, 1.2 units wide and 2.4 tall. The
	// model gives each part its trigger box, which the saber cuts through; a cut flashes at a part's spark
	// joint ("<part>_spark").
	static GameObject Model(string name)
	{
		GameObject model = EngineHost.CreatePrefab(name);
		Material material = new Material(Shader.Find("Diffuse"));
		material.name = name;
		Part("head", model.transform, 0.6f, material);
		Part("torso", model.transform, -0.6f, material);
		model.AddComponent<Animation>();
		model.AddComponent<TargetModel>();
		return model;
	}

	// The boss: a target model with a hit box in its middle. While it lives, a cut counts only with the saber
	// in that box (TargetModel.AddCut).
	static GameObject Boss(string name)
	{
		GameObject model = Model(name);
		GameObject box = new GameObject("bossHitBox");
		box.transform.parent = model.transform;
		BoxCollider hitBox = box.AddComponent<BoxCollider>();
		hitBox.size = new Vector3(0.8f, 0.8f, 1.2f);
		model.GetComponent<TargetModel>().bossHitBox = hitBox;
		return model;
	}

	static void Part(string name, Transform model, float y, Material material)
	{
		GameObject part = new GameObject(name);
		part.transform.parent = model;
		part.transform.localPosition = new Vector3(0f, y, 0f);
		part.transform.localScale = Vector3.one * 1.2f;
		part.AddComponent<MeshFilter>().mesh = Cube();
		part.AddComponent<MeshRenderer>().sharedMaterial = material;
		new GameObject(name + "_spark").transform.parent = part.transform;
	}

	// A unit cube's corners (bounds are all that is read).
	static Mesh Cube()
	{
		if (sCube == null)
		{
			sCube = new Mesh();
			sCube.name = "cube";
			Vector3[] corners = new Vector3[8];
			for (int i = 0; i < 8; i++)
			{
				corners[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
			}
			sCube.vertices = corners;
		}
		return sCube;
	}

	static GameObject Glow()
	{
		GameObject glow = EngineHost.CreatePrefab(GameFactoryTargetGlowImgObj.prefabName);
		TargetGlowImg script = glow.AddComponent<TargetGlowImg>();
		script.rotSpeed = 1f;
		script.lightSprite = Child<PackedSprite>("lightSprite", glow.transform);
		script.darkSprite = Child<PackedSprite>("darkSprite", glow.transform);
		return glow;
	}

	// The texts a combo shows (with the voice line of each), the text prefab and the orbs that fly to the
	// gauge.
	public static GameObject ComboTexts()
	{
		GameObject main = EngineHost.CreatePrefab("ComboTexts");
		ComboTextList list = main.AddComponent<ComboTextList>();
		string[] texts = { "Impressive", "Powerful", "Unstoppable" };
		list.comboInfos = new ComboTextList.ComboTextAudioVisual[texts.Length];
		for (int i = 0; i < texts.Length; i++)
		{
			list.comboInfos[i] = new ComboTextList.ComboTextAudioVisual();
			list.comboInfos[i].text = texts[i];
			list.comboInfos[i].audioFile = ComboVoices[i];
		}

		// Grows in over 0.2 s, holds 0.6 s, then shrinks and fades over 0.4 s on its way to the gauge or score.
		GameObject text = EngineHost.CreatePrefab("ComboText");
		SpriteText multiplierText = Child<SpriteText>("multiplierText", text.transform);
		SpriteText comboText = Child<SpriteText>("comboText", text.transform);
		ComboText script = text.AddComponent<ComboText>();
		script.multiplierText = multiplierText;
		script.comboText = comboText;
		script.alphaTransInStart = 0f;
		script.alphaTransInEnd = 1f;
		script.alphaTransOutEnd = 0f;
		script.scaleTransInStart = 0.2f;
		script.scaleTransInEnd = 1f;
		script.scaleTransOutEnd = 0.5f;
		script.transInLifeTime = 0.2f;
		script.waitForTransOutLifeTime = 0.6f;
		script.transOutLifeTime = 0.4f;
		list.ComboTextPrefab = text;

		list.OrbToGaugePrefabLight = Orb("OrbToGaugeLight");
		list.OrbToGaugePrefabDark = Orb("OrbToGaugeDark");
		return main;
	}

	static GameObject Orb(string name)
	{
		GameObject orb = EngineHost.CreatePrefab(name);
		orb.AddComponent<ParticleEmitter>();
		orb.AddComponent<OrbToGaugeData>();
		return orb;
	}

	// The ParticleEffectFactoryInterface's prefabs: the names the code passes to InstantiatePfx.
	public static GameObject[] Effects()
	{
		List<GameObject> effects = new List<GameObject>();
		foreach (string name in OneShotEffects)
		{
			GameObject effect = EngineHost.CreatePrefab(name);
			effect.AddComponent<ParticleEmitter>().emit = false;
			effect.AddComponent<ParticleAnimator>().autodestruct = true;
			effects.Add(effect);
		}
		foreach (string name in KeptEffects)
		{
			GameObject effect = EngineHost.CreatePrefab(name);
			effect.AddComponent<ParticleEmitter>();
			effect.AddComponent<ParticleAnimator>();
			effects.Add(effect);
		}
		return effects.ToArray();
	}

	static T Child<T>(string name, Transform parent) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		return child.AddComponent<T>();
	}
}
