// The start: does the engine's part and no more. It loads the first scene, scene_start, and runs
// frames until the menu scene is active, printing the log and each scene change.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
	const int FrameLimit = 60 * 120;

	public static int Main()
	{
		// The build settings: scene names in build-index order.
		for (int i = 0; i < Enum.GetValues(typeof(Scenes)).Length - 1; i++)
			Engine.BuildScenes.Add(SceneUtility.GetStringName(SceneUtility.GetSceneID(i)));

		// scene_start holds StartScene and the BundleManager that it waits for; there are no asset
		// bundles on the stand-in, so the scene's bundle settings have them disabled.
		Engine.SceneBuilders["scene_start"] = () =>
		{
			new GameObject("StartScene").AddComponent<StartScene>();
			BundleManager bundles = new GameObject("BundleManager").AddComponent<BundleManager>();
			bundles.BundleData = ScriptableObject.CreateInstance<AssetBundleData>();
			bundles.BundleData.AssetBundlesDisabled = true;
		};
		SceneManager.activeSceneChanged += (from, to) => Console.WriteLine("[scene] " + (from.name == "" ? "(none)" : from.name) + " -> " + to.name);

		Engine.LoadScene("scene_start");
		if (Engine.RunUntil(() => SceneManager.GetActiveScene().name == "scene_menu", FrameLimit))
		{
			Console.WriteLine("[example] scene_menu reached after " + Time.frameCount + " frames (" + Time.time.ToString("0.0") + " s)");
			return 0;
		}
		Console.WriteLine("[example] scene_menu not reached within " + FrameLimit + " frames; active scene: " + SceneManager.GetActiveScene().name);
		return 1;
	}
}
