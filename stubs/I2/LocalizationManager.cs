// Stand-in for the I2 Localization runtime (I2.Loc.LocalizationManager): languages and terms come from src/Resources/I2Languages.json; a missing term comes back as itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		public const string DataFileName = "I2Languages.json";
		static readonly string[] RTLCodes = { "ar", "he", "fa", "ur" };
		static List<string> _languages;
		static List<string> _codes;
		static Dictionary<string, TermData> _terms;
		static string _currentLanguage;

		public delegate void OnLocalizeCallback();
		public static event OnLocalizeCallback OnLocalizeEvent;

		public static string CurrentLanguage
		{
			get { Load(); return _currentLanguage; }
			set
			{
				Load();
				int index = _languages.FindIndex(l => string.Equals(l, value, StringComparison.OrdinalIgnoreCase));
				if (index < 0) index = _codes.FindIndex(c => string.Equals(c, value, StringComparison.OrdinalIgnoreCase));
				if (index < 0 || _languages[index] == _currentLanguage) return;
				_currentLanguage = _languages[index];
				LocalizeAll(true);
			}
		}

		public static string CurrentLanguageCode
		{
			get { return GetLanguageCode(CurrentLanguage); }
			set { CurrentLanguage = value; }
		}

		public static bool IsRight2Left => IsRTL(CurrentLanguageCode);

		/// <summary>
		/// SkipDisabled is ignored and every language in the file is listed, where I2 leaves out
		/// disabled languages when it is true.
		/// </summary>
		public static List<string> GetAllLanguages(bool SkipDisabled = true)
		{
			Load();
			return new List<string>(_languages);
		}

		public static bool HasLanguage(string Language)
		{
			Load();
			return _languages.Contains(Language);
		}

		public static string GetLanguageCode(string Language)
		{
			Load();
			int index = _languages.IndexOf(Language);
			return index < 0 ? "" : _codes[index];
		}

		public static bool IsRTL(string Code) => Code != null && Array.IndexOf(RTLCodes, Code.Split('-')[0].ToLowerInvariant()) >= 0;

		public static TermData GetTermData(string term)
		{
			Load();
			return term != null && _terms.TryGetValue(term, out TermData data) ? data : null;
		}

		// Terms whose category (the part before the last '/') is the one given; all terms when it is null.
		public static List<string> GetTermsList(string Category = null)
		{
			Load();
			List<string> list = new List<string>();
			foreach (string term in _terms.Keys)
			{
				int slash = term.LastIndexOf('/');
				if (Category == null || (slash < 0 ? "" : term.Substring(0, slash)) == Category) list.Add(term);
			}
			return list;
		}

		public static string GetTranslation(string Term, bool FixForRTL = true) => GetTermTranslation(Term, FixForRTL);

		public static string GetTermTranslation(string Term, bool FixForRTL = true)
		{
			TermData data = GetTermData(Term);
			int index = _languages.IndexOf(_currentLanguage);
			string text = data == null || index < 0 ? null : data.GetTranslation(index);
			if (string.IsNullOrEmpty(text)) return Term;
			return FixForRTL ? FixRTL_IfNeeded(text) : text;
		}

		// Nothing is drawn, so no glyph shaping is needed: text is returned as it is.
		public static string ApplyRTLfix(string line) => line;

		public static string FixRTL_IfNeeded(string text) => IsRight2Left ? ApplyRTLfix(text) : text;

		// The stand-in ships no asset list; callers fall back to ResourceManager.
		public static UnityEngine.Object FindAsset(string value) => null;

		public static void LocalizeAll(bool Force = false)
		{
			foreach (Localize localize in new List<Localize>(Localize.Active))
			{
				localize.OnLocalize(Force);
			}
			OnLocalizeEvent?.Invoke();
		}

		/// <summary>
		/// The file is read once, on first use, so later edits to it are not seen; I2 takes its
		/// languages and terms from its language source assets instead.
		/// </summary>
		static void Load()
		{
			if (_languages != null) return;
			_languages = new List<string>();
			_codes = new List<string>();
			_terms = new Dictionary<string, TermData>();
			string path = FindDataFile();
			if (path == null)
			{
				UnityEngine.Debug.LogWarning("[I2.Loc] " + DataFileName + " not found: no languages, terms translate to themselves.");
				_currentLanguage = "";
				return;
			}
			using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
			foreach (JsonElement language in doc.RootElement.GetProperty("languages").EnumerateArray())
			{
				_languages.Add(language.GetProperty("name").GetString());
				_codes.Add(language.GetProperty("code").GetString());
			}
			foreach (JsonProperty term in doc.RootElement.GetProperty("terms").EnumerateObject())
			{
				List<string> translations = new List<string>();
				foreach (JsonElement text in term.Value.EnumerateArray()) translations.Add(text.GetString());
				_terms[term.Name] = new TermData { Term = term.Name, Languages = translations.ToArray() };
			}
			_currentLanguage = _languages.Count > 0 ? _languages[0] : "";
		}

		// In the engine stand-in's data folder (Resources/ beside the app), or src/Resources/ found walking up from the app or the working folder.
		static string FindDataFile()
		{
			string path = Path.Combine(UnityEngine.Resources.DataFolder, DataFileName);
			if (File.Exists(path)) return path;
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					path = Path.Combine(dir.FullName, "src", "Resources", DataFileName);
					if (File.Exists(path)) return path;
				}
			}
			return null;
		}
	}
}
