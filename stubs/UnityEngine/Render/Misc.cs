// Stand-in for the Unity engine (UnityEngine): audio, asset bundles (there are none: loads give an empty bundle), cursor, system info, immediate-mode GUI (keeping the text drawn in the last frame) and namespaces the scripts import; nothing plays or draws.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		[field: SerializeField] public float length { get; set; }
		[field: SerializeField] public int frequency { get; set; } = 44100;
		[field: SerializeField] public int channels { get; set; } = 2;
		public int samples => (int)(length * frequency);
	}

	public class AudioSource : Behaviour
	{
		[field: SerializeField] public AudioClip clip { get; set; }
		[field: SerializeField] public float volume { get; set; } = 1;
		[field: SerializeField] public float pitch { get; set; } = 1;
		[field: SerializeField] public bool loop { get; set; }
		[field: SerializeField] public bool mute { get; set; }
		[field: SerializeField] public bool playOnAwake { get; set; } = true;
		[field: SerializeField] public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
		public bool isPlaying { get; private set; }
		public float time { get; set; }
		public void Play() { isPlaying = clip != null; time = 0; }
		public void Stop() { isPlaying = false; time = 0; }
		public void Pause() => isPlaying = false;
		public void UnPause() => isPlaying = clip != null;
		public void PlayOneShot(AudioClip clip, float volumeScale = 1) { }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
		public static bool pause { get; set; }
	}

	public class AssetBundle : Object
	{
		static AssetBundle Empty(string name) => new AssetBundle { name = name ?? "" };
		public static AssetBundle LoadFromFile(string path) => Empty(System.IO.Path.GetFileName(path));
		public static AssetBundle LoadFromMemory(byte[] binary) => Empty(null);
		public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(LoadFromFile(path));
		public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(LoadFromMemory(binary));
		public Object LoadAsset(string name) => null;
		public T LoadAsset<T>(string name) where T : Object => null;
		public Object[] LoadAllAssets() => Array.Empty<Object>();
		public T[] LoadAllAssets<T>() where T : Object => Array.Empty<T>();
		public AssetBundleRequest LoadAssetAsync(string name) => new AssetBundleRequest(null, Array.Empty<Object>());
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => LoadAssetAsync(name);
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
		public static Color backgroundColor { get; set; } = Color.white;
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
	public class AudioMixer : Object
	{
		readonly System.Collections.Generic.Dictionary<string, float> _values = new System.Collections.Generic.Dictionary<string, float>();
		public bool SetFloat(string name, float value) { _values[name] = value; return true; }
		public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
	}
}

namespace UnityEngine.Timeline
{
	public class TimelineAsset : ScriptableObject { }
}

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception { public AssertionException(string message) : base(message) { } }
	public static class Assert
	{
		public static void IsTrue(bool condition, string message = null) { if (!condition) throw new AssertionException(message ?? "Assertion failed: expected true"); }
		public static void IsFalse(bool condition, string message = null) => IsTrue(!condition, message);
		public static void IsNotNull(object value, string message = null) => IsTrue(value != null && !(value is Object o && o == null), message ?? "Assertion failed: value is null");
		public static void AreEqual<T>(T expected, T actual, string message = null) => IsTrue(Equals(expected, actual), message ?? $"Assertion failed: expected {expected}, got {actual}");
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
		public static int SizeOf<T>() where T : struct => System.Runtime.InteropServices.Marshal.SizeOf<T>();
	}
}
