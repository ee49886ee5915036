// Stand-in for the Unity engine (Resources, ScriptableObject): blank placeholder assets, prefabs carrying the asked component (or the one their data file names), ScriptableObjects filled from the data files the project ships.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject o = (ScriptableObject)Activator.CreateInstance(type, true);
			o.name = type.Name;
			SerializedFields.ApplyDefaults(o);
			return o;
		}
		internal static void Enable(ScriptableObject o)
		{
			foreach (string m in new[] { "Awake", "OnEnable" })
				o.GetType().GetMethod(m, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(o, null);
		}
	}

	public class TextAsset : Object
	{
		public TextAsset() : this("") { }
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public static class Resources
	{
		private static readonly Dictionary<(string, Type), Object> _loaded = new Dictionary<(string, Type), Object>();
		/// <summary>Where the shipped data files lie: Resources/ beside the program.</summary>
		public static string DataFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void Clear() { _loaded.Clear(); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// Unity's Resources.Load(path) takes the first asset of any type at the path; this stub
		/// always asks for a GameObject.
		/// </summary>
		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
		/// <summary>
		/// Unlike Unity's Resources.Load, which gives null when no asset lies at the path, this
		/// stub never comes back empty for a missing file: it builds a blank asset, or a prefab
		/// holding the asked component, and keeps it per path and type.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			if (_loaded.TryGetValue((path, type), out Object o) && o) return o;
			return _loaded[(path, type)] = Make(path, type);
		}

		private static string DataFile(string path, params string[] extensions)
		{
			foreach (string e in extensions)
			{
				string f = Path.Combine(DataFolder, path + e);
				if (File.Exists(f)) return f;
			}
			return null;
		}

		private static Object Make(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = null;
				string f = DataFile(path, ".json");
				JsonDocument doc = f == null ? null : JsonDocument.Parse(File.ReadAllText(f));
				Type made = type;
				if (doc != null && doc.RootElement.TryGetProperty("component", out JsonElement c))
					made = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(c.GetString())).First(t => t != null);
				Engine.CreatingAsset = true;
				try
				{
					Engine.Build(() =>
					{
						prefab = new GameObject(name);
						if (made != typeof(GameObject) && prefab.GetComponent(made) == null) prefab.AddComponent(made);
						if (doc != null && made != typeof(GameObject)) SerializedFields.FromJson(prefab.GetComponent(made), doc.RootElement);
					});
				}
				finally { Engine.CreatingAsset = false; }
				foreach (Transform t in prefab.GetComponentsInChildren<Transform>(true)) t.gameObject._isAsset = true;
				return type == typeof(GameObject) ? prefab : (Object)prefab.GetComponent(type);
			}
			if (type == typeof(TextAsset))
			{
				string f = DataFile(path, ".txt", ".json", ".bytes", ".csv");
				return new TextAsset(f == null ? "" : File.ReadAllText(f)) { name = name };
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				ScriptableObject so = ScriptableObject.CreateInstance(type);
				so.name = name;
				string f = DataFile(path, ".json");
				if (f != null)
				{
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(f), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
						SerializedFields.FromJson(so, doc.RootElement);
				}
				ScriptableObject.Enable(so);
				return so;
			}
			if (type.IsAbstract) return null;
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}
	}
}
