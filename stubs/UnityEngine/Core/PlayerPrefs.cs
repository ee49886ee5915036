// Stand-in for the Unity engine (PlayerPrefs): kept in a file in the stand-in's data folder.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		private static Dictionary<string, JsonElement> _values;
		private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
		private static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (_values == null)
					_values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
				return _values;
			}
		}
		private static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
		/// <summary>Forgets what is in memory, so the next read comes from the file (as a new run would).</summary>
		public static void Reload() { _values = null; }
	}
}
