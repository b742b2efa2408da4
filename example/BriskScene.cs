// The game scene "Brisk" (jobs.md §2). For now only its main camera.
using UnityEngine;

public static class BriskScene
{
	public const string Name = "Brisk";

	public static void Build()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		Camera cam = camera.AddComponent<Camera>();
		cam.orthographic = true;
	}
}
