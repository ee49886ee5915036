// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are loaded by the stand-in's player loop from the builders the example and tests register.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal Scene(int handle, string name, int buildIndex) { this.handle = handle; this.name = name; this.buildIndex = buildIndex; isLoaded = false; }
		public int handle { get; }
		public string name { get; }
		public int buildIndex { get; }
		public bool isLoaded { get; internal set; }
		public bool IsValid() { return handle != 0; }
		public GameObject[] GetRootGameObjects() { int h = handle; return Engine.AllObjects(true).Where(g => g.transform.parent == null && g.scene.handle == h).ToArray(); }
		public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
		public override int GetHashCode() { return handle; }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		internal static void RaiseLoaded(Scene old, Scene scene)
		{
			if (old.IsValid() && old.name != "") sceneUnloaded?.Invoke(old);
			activeSceneChanged?.Invoke(old, scene);
			sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
		}

		public static Scene GetActiveScene() { return Engine.ActiveScene; }
		private static string NameOf(int index) { return Engine.BuildScenes[index]; }

		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		/// <summary>
		/// The mode is dropped here, unlike Unity, where Additive keeps the scenes already loaded;
		/// sceneLoaded always reports Single.
		/// </summary>
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.RequestLoad(sceneName, op);
			return op;
		}
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex)); }
	}
}
