// The developer scenes, each a main camera and one test script; the start option --scene NAME loads one
// instead of the boot scene. Their IMGUI buttons are pressed with `click X Y` at the places `screen` prints.
using System.Text;
using UnityEngine;

public static class DevScenes
{
	public static readonly string[] Names = { "OpenFeintTestInterface", "OpenFeintTest", "PrintTotalObjectInfo", "PrintTotalObjectInfoTextures", "DatabaseTestInterface" };

	const string TexturesBundle = "DevSceneTextures";

	public static void Register()
	{
		EngineHost.RegisterScene("OpenFeintTestInterface", delegate { Build().AddComponent<OpenFeintTestInterface>(); });
		EngineHost.RegisterScene("OpenFeintTest", delegate { Build().AddComponent<OpenFeintTest>(); });
		EngineHost.RegisterScene("PrintTotalObjectInfo", delegate { BuildObjectInfo(false); });
		EngineHost.RegisterScene("PrintTotalObjectInfoTextures", delegate { BuildObjectInfo(true); });
		EngineHost.RegisterScene("DatabaseTestInterface", delegate { Build().AddComponent<DatabaseTestInterface>(); });
	}

	// The main camera, and the object that gets the scene's script.
	static GameObject Build()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		return new GameObject("DevScreen");
	}

	// The object-count overlay (drawn only with LetDestroy off). With the texture log, TextureNames.txt in the
	// user folder lists the textures the scene has loaded: three placeholder textures, kept in a bundle because
	// that is where the engine stand-in's object census finds textures.
	static void BuildObjectInfo(bool textureLog)
	{
		if (textureLog)
		{
			EngineHost.RegisterBundle(TexturesBundle, delegate
			{
				return new Object[] { Placeholder.Texture("DevBackground", 960, 640), Placeholder.Texture("DevLogo", 512, 256), Placeholder.Texture("DevButton", 128, 64) };
			});
			AssetBundle.CreateFromMemory(Encoding.UTF8.GetBytes(TexturesBundle));
		}
		PrintTotalObjectInfo info = Build().AddComponent<PrintTotalObjectInfo>();
		info.LetDestroy = false;
		info.DeltaSaveTextures = textureLog;
	}
}
