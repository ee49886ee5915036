// Stand-in for the Unity engine (UnityEngine): asset bundles (there are none: loads give an empty bundle), cursor, system info, immediate-mode GUI (keeping the text drawn in the last frame) and namespaces the scripts import; nothing is drawn.
using System;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		static AssetBundle Empty(string name) => new AssetBundle { name = name ?? "" };
		/// <summary>
		/// Every load succeeds with an empty bundle named after the file, even for a path that does
		/// not exist, where Unity returns null; this bundle's LoadAsset always gives null and
		/// LoadAllAssets an empty array.
		/// </summary>
		public static AssetBundle LoadFromFile(string path) => Empty(System.IO.Path.GetFileName(path));
		public static AssetBundle LoadFromMemory(byte[] binary) => Empty(null);
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(LoadFromMemory(binary));
		public Object LoadAsset(string name) => null;
		public T LoadAsset<T>(string name) where T : Object => null;
		public Object[] LoadAllAssets() => Array.Empty<Object>();
		public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest(null, Array.Empty<Object>());
		public AssetBundleRequest LoadAllAssetsAsync() => new AssetBundleRequest(null, Array.Empty<Object>());
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; }
		internal AssetBundleCreateRequest(AssetBundle bundle) { assetBundle = bundle; Complete(); }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; }
		public Object[] allAssets { get; }
		internal AssetBundleRequest(Object asset, Object[] all) { this.asset = asset; allAssets = all; Complete(); }
	}

	public enum CursorLockMode { None, Locked, Confined }
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
		public static CursorLockMode lockState { get; set; }
	}

	public static class SystemInfo
	{
		public static string deviceName { get; set; } = Environment.MachineName;
		public static bool supportsGyroscope { get; set; }
	}

	public sealed class GUILayoutOption { }

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
	}

	public static class GUILayout
	{
		/// <summary>The text of the labels and boxes drawn in the last frame's OnGUI, in order, so that it can be read.</summary>
		public static readonly System.Collections.Generic.List<string> Drawn = new System.Collections.Generic.List<string>();

		public static void Label(string text, params GUILayoutOption[] options) { Drawn.Add(text); }
		public static void Box(string text, params GUILayoutOption[] options) { Drawn.Add(text); }
		public static void Space(float pixels) { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static GUILayoutOption Height(float h) => new GUILayoutOption();
		public static GUILayoutOption MinWidth(float w) => new GUILayoutOption();
		public static GUILayoutOption MaxWidth(float w) => new GUILayoutOption();
		public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
		public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption();
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}

namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}

namespace UnityEngine.PlayerLoop
{
	public struct Initialization { }
}

namespace Unity.Collections.LowLevel.Unsafe
{
	public static class UnsafeUtility
	{
	}
}
