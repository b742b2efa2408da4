// The interface prefabs InterfaceManager instantiates: the menu, game and common state prefabs. Each one
// spawns its panels and systems as separate clones (InstantiateAll), since the systems bring panels in by
// "<Name>(Clone)". Panels are tagged with their class name and hold blank placeholder widgets.
using System.Collections;
using System.Reflection;
using UnityEngine;

public static class BriskPanels
{
	// The store and hilt icons, one per props table row (Resources/Properties/), and the fallback.
	static readonly string[] StoreIconNames = { "A_Default", "Battle_Droid", "Dark_Drone", "JarJar", "Light_Drone", "Brisk_Hilt", "Dark_Hilt", "Green_Hilt", "Purple_Hilt", "Light_Boss" };

	public static GameObject MenuStatePrefab()
	{
		GameObject codePanel = EngineHost.CreatePrefab("EnterCodePanelSpawner");
		InstantiateCodePanel spawner = codePanel.AddComponent<InstantiateCodePanel>();
		spawner.EnterCodePanel = EnterCodePanelPrefab("EnterCodePanel");
		spawner.EnterCodePanelAndroid = EnterCodePanelPrefab("EnterCodePanelAndroid");

		// Not one of the manager's panels: MenuSystem shows it by moving it into view, so it stays active, out
		// of view where BackOutOfPanel parks it.
		GameObject about = EngineHost.CreatePrefab("AboutPanel");
		about.tag = "AboutPanel";
		about.transform.position = new Vector3(-400f, 0f, -30f);
		AboutPanel aboutScript = about.AddComponent<AboutPanel>();
		Fill(aboutScript);
		aboutScript.legalPrefab = CreditsRowPrefab("LegalRow");
		aboutScript.creditsPrefab = CreditsRowPrefab("CreditsRow");

		return StatePrefab("MenuState", MenuPiece(Panel<MainPanel>("MainPanel")), MenuPiece(Panel<GameModePanel>("GameModePanel")), about,
			Panel<SocialPanel>("SocialPanel"), codePanel, PanelSystem<MenuSystem>("MenuSystem"));
	}

	// A frame sprite that InterfaceManager colours by side (it colours what is tagged MenuPiece).
	static GameObject MenuPiece(GameObject panel)
	{
		GameObject frame = new GameObject("Frame");
		frame.tag = "MenuPiece";
		frame.transform.parent = panel.transform;
		frame.AddComponent<PackedSprite>();
		return panel;
	}

	// In GUI-camera space (the GUI camera at x -2000, orthographic size 5): screen pixel (864, 544) from the top left.
	static readonly Vector3 GaugeButtonPosition = new Vector3(-1994f, -3.5f, 10f);

	public static GameObject GameStatePrefab()
	{
		GameObject hud = Panel<HudPanel>("HudPanel");
		GameObject healthIcon = EngineHost.CreatePrefab("HealthIcon");
		healthIcon.AddComponent<UIStateToggleBtn>();
		hud.GetComponent<HudPanel>().healthIconPrefab = healthIcon;
		// The gauge button at the bottom right of the GUI camera's view (a press there is not a swipe), with
		// the multiplier text the orbs fly to on it.
		HudPanel hudScript = hud.GetComponent<HudPanel>();
		hudScript.gaugeButton.transform.position = GaugeButtonPosition;
		hudScript.gaugeButton.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.5f, 1f);
		hudScript.gaugeMultiplierText.transform.position = GaugeButtonPosition;

		return StatePrefab("GameState", hud, Panel<BonusBoardPanel>("BonusBoardPanel"), Panel<PausePanel>("PausePanel"),
			PanelSystem<GameSystem>("GameSystem"), PanelSystem<PauseSystem>("PauseSystem"));
	}

	// The panel comes first: GenericSystem looks for it in its Awake.
	public static GameObject CommonPrefab()
	{
		GameObject generic = Panel<GenericPanel>("GenericPanel");
		// The link line is a button (UncapTheAppLink drives the UIButton beside it).
		generic.GetComponent<GenericPanel>().appLinkPrefab.gameObject.AddComponent<UIButton>();
		return StatePrefab("Common", generic, PanelSystem<GenericSystem>("GenericSystem"));
	}

	// Clones the prefabs in order, then goes.
	static GameObject StatePrefab(string name, params GameObject[] prefabs)
	{
		GameObject state = EngineHost.CreatePrefab(name);
		state.AddComponent<InstantiateAll>().prefabsToLoad.AddRange(prefabs);
		return state;
	}

	// A system: its script on the object its UIPanelManager is on, tagged with its class name.
	static GameObject PanelSystem<T>(string name) where T : MonoBehaviour
	{
		GameObject system = EngineHost.CreatePrefab(name);
		system.tag = name;
		system.AddComponent<UIPanelManager>();
		system.AddComponent<T>();
		return system;
	}

	// A panel of the kit's panel manager with its script, tagged with its class name.
	static GameObject Panel<T>(string name) where T : MonoBehaviour
	{
		GameObject panel = EngineHost.CreatePrefab(name);
		panel.tag = typeof(T).Name;
		panel.AddComponent<UIPanelBase>();
		T script = panel.AddComponent<T>();
		Fill(script);
		return panel;
	}

	// Both code panel layouts use the one script; the store list rows and icons are placeholders.
	static GameObject EnterCodePanelPrefab(string name)
	{
		GameObject panel = Panel<EnterCodePanel>(name);
		EnterCodePanel script = panel.GetComponent<EnterCodePanel>();
		script.storeItemPrefab = EngineHost.CreatePrefab("StoreItem");
		Fill(script.storeItemPrefab.AddComponent<StoreItemContainer>());
		foreach (string icon in StoreIconNames)
		{
			GameObject child = new GameObject(icon);
			child.transform.parent = script.storeItemsHolder.transform;
			child.AddComponent<PackedSprite>();
		}
		return panel;
	}

	static GameObject CreditsRowPrefab(string name)
	{
		GameObject row = EngineHost.CreatePrefab(name);
		Fill(row.AddComponent<CreditsContainer>());
		return row;
	}

	// Gives each null widget field (a GameObject, a Transform or a component) a child object of that type,
	// named after the field, and each null list or array an empty one, as the inspector leaves them. The
	// game's own small scripts made this way are filled in turn; the kit's widgets are left as they come.
	static void Fill(MonoBehaviour script)
	{
		foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			System.Type type = field.FieldType;
			if (field.GetValue(script) != null)
			{
				continue;
			}
			if (type.IsArray)
			{
				field.SetValue(script, System.Array.CreateInstance(type.GetElementType(), 0));
				continue;
			}
			if (typeof(IList).IsAssignableFrom(type))
			{
				field.SetValue(script, System.Activator.CreateInstance(type));
				continue;
			}
			// A prefab to clone (legalPrefab, storeItemPrefab, ...) is not a child; the caller sets it.
			if ((type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) || (type == typeof(GameObject) && field.Name.EndsWith("Prefab")))
			{
				continue;
			}
			GameObject child = new GameObject(field.Name);
			child.transform.parent = script.transform;
			if (type == typeof(GameObject))
			{
				field.SetValue(script, child);
			}
			else if (type == typeof(Transform))
			{
				field.SetValue(script, child.transform);
			}
			else
			{
				Component widget = child.AddComponent(type);
				field.SetValue(script, widget);
				if (widget is MonoBehaviour && type.Assembly == typeof(BriskGame).Assembly)
				{
					Fill((MonoBehaviour)widget);
				}
			}
		}
	}
}
