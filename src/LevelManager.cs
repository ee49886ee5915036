/*
 * Holds the ordered list of level entries and the act-opening scenes in an asset loaded lazily
 * from Resources, and answers lookups over them by scene, ID, position and act. Static hooks
 * called by levels and the level select track the level in play and the last completed one.
 * CompletedLevel is set on completion and cleared whenever a level or the level select awakes.
 * Neighbor lookups walk the list from the scene's position and skip disabled entries and entries
 * with no scene, so list order is play order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static LevelManagerLevel;

public class LevelManager : ScriptableObject
{
	/// <summary>
	/// Resources path, so the asset must sit under a Resources folder at
	/// LevelManager/level_manager_data.
	/// </summary>
	public const string PATH = "LevelManager/level_manager_data";

	#region Members

	private static LevelManager _instance;


	/// <summary>
	/// Order matters: the first and last playable level, neighbors and act numbers are all found by
	/// position in this list.
	/// </summary>
	[SerializeField]
	private List<LevelManagerLevel> _levels = new List<LevelManagerLevel>();

	/// <summary>
	/// Scenes that open an act; a scene's position in this array is the act number that
	/// GetActNumberByScene returns.
	/// </summary>
	[SerializeField]
	private Scenes[] _actBeginnings;

	/// <summary>
	/// Static, so it survives scene loads; the first level to awake sets it, and only that same
	/// level clears it when destroyed.
	/// </summary>
	private static AbstractLevel _currentLevel;

	#endregion

	#region Properties

	public static LevelManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Resources.Load<LevelManager>(PATH);
			}
			return _instance;
		}
	}

	public static AbstractLevel CurrentLevel { get { return _currentLevel; } }
	public static Scenes CurrentScene { get { return SceneUtility.GetActiveSceneID(); } }
	/// <summary>
	/// Previous and next skip disabled entries and give Scenes.None when the active scene is not
	/// listed or has no playable neighbor.
	/// </summary>
	public static Scenes PreviousScene { get { return Instance.GetPreviousLevelScene(CurrentScene); } }
	public static Scenes NextScene { get { return Instance.GetNextLevelScene(CurrentScene); } }

	public static bool HasNextLevel { get { return Instance.GetNextLevelScene(CurrentScene) != Scenes.None; } }
	public static bool HasPreviousLevel { get { return Instance.GetPreviousLevelScene(CurrentScene) != Scenes.None; } }

	public static LevelCompleteData CompletedLevel { get; private set; }

	#endregion
	#region Event Handlers

	public static void OnLevelAwake(AbstractLevel level)
	{
		// A second level that awakes while another is registered does not replace it.
		if (_currentLevel == null)
		{
			_currentLevel = level;
		}
		// Drops the previous completion record, so a new level starts without one.
		CompletedLevel = null;
	}

	public static void OnLevelComplete(AbstractLevel level)
	{
		CompletedLevel = new LevelCompleteData(level.LevelInfo.LevelID);
	}

	public static void OnLevelSelectAwake()
	{
		CompletedLevel = null;
	}

	public static void OnLevelDestroyed(AbstractLevel level)
	{
		// Destroying a level that never became current leaves the current one in place.
		if (_currentLevel == level)
		{
			_currentLevel = null;
		}
	}

	#endregion

	public class LevelCompleteData
	{
		public readonly string id;
		public readonly LevelManagerLevel levelInfo;

		public LevelCompleteData(string id)
		{
			this.id = id;
			// Looked up by ID when the level completes; levelInfo is null if no entry has that ID.
			this.levelInfo = LevelManager.Instance.GetLevelInfoByID(id);
		}
	}


	// ================= legacy

	public const string TOUCH_INPUT_MANAGER_PATH = "Input/TouchInputManager";

	public static void InitInput()
	{
		if (TouchInputManager.Instance == null)
		{
			Instantiate(Resources.Load<TouchInputManager>(TOUCH_INPUT_MANAGER_PATH));
		}
	}

	#region Properties

	public List<LevelManagerLevel> Levels
	{
		get
		{
			if (_levels == null)
			{
				_levels = new List<LevelManagerLevel>();
			}
			return _levels;
		}
	}

	#endregion

	public bool ContainsLevel(Scenes scene)
	{
		foreach (var info in Levels)
		{
			if (info.SceneID == scene)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>Enabled playable level with lowest act.</summary>
	public LevelManagerLevel GetFirstPlayableLevel()
	{
		// Scans from the front, so "lowest act" holds only while the list is kept in act order;
		// logs an error and returns null when the list is empty or every entry is disabled.
		for (int i = 0; i < _levels.Count; i++)
		{
			var level = _levels[i];
			if (level.Enabled)
			{
				Debug.Log($"[LevelManager] Getting first playable level: {level.DisplayName}");
				return level;
			}
		}
		Debug.LogError($"[LevelManager] {"No playable level found".Colored(MoreColors.OrangeRed)}");
		return null;
	}

	/// <summary>Enabled playable level with highest act.</summary>
	public LevelManagerLevel GetLastPlayableLevel()
	{
		for (int i = _levels.Count - 1; i >= 0; i--)
		{
			var level = _levels[i];
			if (level.Enabled)
			{
				Debug.Log($"[LevelManager] Getting last playable level: {level.DisplayName}");
				return level;
			}
		}
		Debug.LogError($"[LevelManager] {"No playable level found".Colored(MoreColors.OrangeRed)}");
		return null;
	}

	public LevelManagerLevel GetLevelInfoByScene(Scenes scene)
	{
		foreach (var info in Levels)
		{
			if (info.SceneID == scene)
			{
				return info;
			}
		}
		return null;
	}

	public LevelManagerLevel GetLevelInfoByID(string id)
	{
		foreach (var info in Levels)
		{
			if (info.LevelID == id)
			{
				return info;
			}
		}
		return null;
	}

	public int GetActNumberByScene(Scenes scene)
	{
		// Stays -1 until an act beginning is seen, so entries listed before the first act
		// beginning report act -1.
		var actNumber = -1;
		for (int i = 0; i < _levels.Count; i++)
		{
			// Walks the levels in order, carrying the act of the latest act beginning. Example:
			// with actBeginnings [A, D] and levels [A, B, C, D, E], scene C gives 0 and scene E
			// gives 1.
			for (int j = 0; j < _actBeginnings.Length; j++)
			{
				if (_actBeginnings[j] == _levels[i].SceneID)
				{
					actNumber = j;
					break;
				}
			}
			// Checked after the act update, so a scene that opens an act reports its own act and
			// not the previous one.
			if (_levels[i].SceneID == scene)
			{
				return actNumber;
			}
		}
		Debug.LogWarning($"[LevelManager] No act found for Scenes.{scene}");
		return -1;
	}

	public bool IsSceneAnActBeginning(Scenes scene)
	{
		for (int i = 0; i < _actBeginnings.Length; i++)
		{
			if (_actBeginnings[i] == scene)
			{
				return true;
			}
		}
		return false;
	}

	public bool IsSceneALevel(Scenes scene)
	{
		foreach (var level in Levels)
		{
			if (scene == level.SceneID)
			{
				return true;
			}
		}
		return false;
	}

	public Scenes GetNextLevelScene(Scenes scene)
	{
		return GetLevelNeightbor(scene, 1);
	}

	public Scenes GetPreviousLevelScene(Scenes scene)
	{
		return GetLevelNeightbor(scene, -1);
	}

	public int GetLevelIndex(Scenes scene)
	{
		for (int i = 0; i < this.Levels.Count; i++)
		{
			if (this.Levels[i].SceneID == scene)
			{
				return i;
			}
		}
		return -1;
	}

	private Scenes GetLevelNeightbor(Scenes scene, int direction)
	{
		var index = GetLevelIndex(scene);
		if (index < 0) // if it's not a level...
		{
			return Scenes.None;
		}
		if (direction < 0) // clamp direction to +/- 1
		{
			direction = -1;
		}
		else
		{
			direction = 1;
		}
		// Walks outward until either end of the list. Example: with [A, B disabled, C], the next
		// level after A is C and the previous one is None. Entries that repeat the starting scene
		// are skipped, so a duplicate never counts as a neighbor.
		for (int i = index + direction; i < this.Levels.Count && i >= 0; i += direction)
		{
			if (this.Levels[i].SceneID != scene // skip current scene
				&& this.Levels[i].SceneID != Scenes.None // skip cutscenes set as None
				&& this.Levels[i].Enabled) // look for enabled levels
			{
				return this.Levels[i].SceneID;
			}
		}
		return Scenes.None;
	}
}

/// <summary>
/// One serialized level entry; its act and act-beginning status are not stored but are asked of
/// LevelManager on every read.
/// </summary>
[Serializable]
public class LevelManagerLevel
{
	public const string DEFAULT_DISPLAY_NAME = "NEW LEVEL";
	private const string ICON_PATH_ROOT = "LevelIcons/";

	public enum ScreenOrientation
	{
		/// <summary>
		/// These explicit values are what gets serialized, so renumbering them changes the
		/// orientation of stored levels.
		/// </summary>
		Portrait = 1,
		Landscape = 3
	}

	[SerializeField]
	private string _levelID;
	/// <summary>
	/// Keeps data that was serialized under the old field name.
	/// </summary>
	[SerializeField]
	[UnityEngine.Serialization.FormerlySerializedAs("_displayName")]
	private string _name = DEFAULT_DISPLAY_NAME;
	[HideInInspector][SerializeField]
	private Scenes _sceneID;
	[SerializeField]
	private int _index = -1;
	[SerializeField]
	private Color _titleTextColor = Color.black;
	[SerializeField]
	[UnityEngine.Serialization.FormerlySerializedAs("_numberTextColor")]
	private Color _chapterTextColor = Color.black;
	[SerializeField]
	private bool _showInMenu = true;
	[SerializeField]
	private bool _enabled = true;
	[SerializeField]
	private ScreenOrientation _screenOrientation = ScreenOrientation.Portrait;
	[SerializeField]
	private OverridableFloat _fadeTimeStart = DEFAULT_FADE_TIME_START;
	[SerializeField]
	private OverridableFloat _fadeTimeEnd = DEFAULT_FADE_TIME_END;
	[SerializeField]
	private OverridableColor _fadeColorStart = DEFAULT_FADE_COLOR;
	[SerializeField]
	private OverridableColor _fadeColorEnd = DEFAULT_FADE_COLOR;

	#region Properties

	public Scenes SceneID { get { return _sceneID; } }
	public string LevelID { get { return _levelID; } }
	public ScreenOrientation Orientation { get { return _screenOrientation; } }
	/// <summary>
	/// The name is a localization key, not shown text: a _name of "forest" gives the term
	/// level/forest/title.
	/// </summary>
	public string DisplayNameLocalizationTerm { get { return $"level/{ _name }/title"; } }
	public string DisplayName { get { return I2.Loc.LocalizationManager.GetTermTranslation(DisplayNameLocalizationTerm); } }
	public int Index { get { return _index; } }
	public int DisplayIndex { get { return _index + 1; } }
	public string IndexedDisplayName
	{
		// Index 0 with the name Forest gives "1. Forest", or "Forest .1" in right-to-left
		// languages.
		get { return I2.Loc.LocalizationManager.IsRight2Left ? $"{DisplayName} .{DisplayIndex}" : $"{DisplayIndex}. {DisplayName}"; }
	}
	public Color TitleTextColor { get { return _titleTextColor; } }
	public Color ChapterTextColor { get { return _chapterTextColor; } }
	public bool Enabled { get { return _enabled; } }
	public bool ShowInMenu { get { return _showInMenu; } }
	public int Act { get { return LevelManager.Instance.GetActNumberByScene(this.SceneID); } }
	public bool IsAnActBeginning { get { return LevelManager.Instance.IsSceneAnActBeginning(this.SceneID); } }
	public float FadeTimeStart { get { return _fadeTimeStart.Value; } }
	public float FadeTimeEnd { get { return _fadeTimeEnd.Value; } }
	public OverridableColor FadeColorStart { get { return _fadeColorStart; } }
	public OverridableColor FadeColorEnd { get { return _fadeColorEnd; } }

	#endregion

	private static float DEFAULT_FADE_TIME_START = 2.0f;
	private static float DEFAULT_FADE_TIME_END = 2.0f;
	private static readonly Color DEFAULT_FADE_COLOR = Color.black;

	/// <summary>
	/// New entries get a fresh unique ID; for stored entries, Unity's deserialization then
	/// overwrites it with the saved one.
	/// </summary>
	public LevelManagerLevel()
	{
		_levelID = Guid.NewGuid().ToString();
	}

}
