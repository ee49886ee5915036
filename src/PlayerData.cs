/*
 * Holds the player's progress as a lazily loaded singleton stored as JSON. The first read of Data
 * loads the prefs store and prefers cloud save data. It falls back to the local "player_data" key,
 * or else creates and saves a fresh instance. A failed local deserialize makes Data return null
 * with the singleton still unset, so the next read tries again. Most setters and mutators call
 * Save, which writes the JSON locally and, when available, to the cloud. The playtime and date
 * setters do not save, so those values persist only with the next Save.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerData : ISerializable
{
	private const string KEY = "player_data";

	private static bool LOG;

	/// <summary>
	/// Null until the first read of Data or a call to ResetData.
	/// </summary>
	private static PlayerData _data;

	[SerializeField]
	private int _gamePlaythroughCount;

	[SerializeField]
	private int _totalSessions;

	[SerializeField]
	private int _totalSessionsThisPlaythrough;

	[SerializeField]
	private float _totalPlaytime;

	[SerializeField]
	private float _totalPlaytimeThisPlaythrough;

	/// <summary>
	/// Dates are kept as DateTime.ToBinary longs so they serialize as plain numbers, and the
	/// properties convert them back with FromBinary.
	/// </summary>
	[SerializeField]
	private long _playthroughStartDate;

	[SerializeField]
	private long _playthroughCompleteDate;

	[SerializeField]
	private bool _exhibitionModeActive;

	[SerializeField]
	private PlayerLevelData _levelData = new PlayerLevelData();

	/// <summary>
	/// Starts as an empty array rather than null for fresh data.
	/// </summary>
	[SerializeField]
	private PlayerMovingPanelData[] _movingPanelData = new PlayerMovingPanelData[0];

	public static PlayerData Data
	{
		get
		{
			if (_data == null)
			{
				PunkPlayerPrefs.Load();
				if (CloudSaveManager.IsCloudSaveAvailable)
				{
					// Cloud data wins over local data, and a null or undeserializable cloud copy
					// falls through to the local key.
					string saveData = CloudSaveManager.GetSaveData(CloudSaveManager.DataType.PlayerData);
					if (saveData != null)
					{
						_data = Serialization.Json.Deserialize<PlayerData>(saveData);
						if (_data != null)
						{
							return _data;
						}
					}
				}
				if (PunkPlayerPrefs.HasKey("player_data"))
				{
					_data = Serialization.Json.Deserialize<PlayerData>(PunkPlayerPrefs.GetString("player_data", ""));
				}
				else
				{
					_data = new PlayerData();
					_data.Save();
				}
				if (_data != null)
				{
					if (LOG)
					{
						Debug.Log("[PlayerData] Data loaded: \n" + Serialization.Json.Serialize(_data));
					}
				}
				else
				{
					if (LOG)
					{
						Debug.LogWarning("[PlayerData] Data could not be loaded!");
					}
					// Returns null without caching, leaving the next access to retry the whole
					// load.
					return null;
				}
			}
			return _data;
		}
	}

	public int GamePlaythroughCount
	{
		get
		{
			return _gamePlaythroughCount;
		}
		set
		{
			_gamePlaythroughCount = value;
			Save();
		}
	}

	public int TotalSessions
	{
		get
		{
			return _totalSessions;
		}
		set
		{
			_totalSessions = value;
			Save();
		}
	}

	public int TotalSessionsThisPlaythrough
	{
		get
		{
			return _totalSessionsThisPlaythrough;
		}
		set
		{
			_totalSessionsThisPlaythrough = value;
			Save();
		}
	}

	/// <summary>
	/// No Save here, so playtime reaches storage only when some other change calls Save.
	/// </summary>
	public float TotalPlaytime
	{
		get
		{
			return _totalPlaytime;
		}
		set
		{
			_totalPlaytime = value;
		}
	}

	public float TotalPlaytimeThisPlaythrough
	{
		get
		{
			return _totalPlaytimeThisPlaythrough;
		}
		set
		{
			_totalPlaytimeThisPlaythrough = value;
		}
	}

	public DateTime PlaythroughStartDate
	{
		get
		{
			return DateTime.FromBinary(_playthroughStartDate);
		}
		set
		{
			_playthroughStartDate = value.ToBinary();
		}
	}

	public DateTime PlaythroughCompleteDate
	{
		get
		{
			return DateTime.FromBinary(_playthroughCompleteDate);
		}
		set
		{
			_playthroughCompleteDate = value.ToBinary();
		}
	}

	public bool ExhibitionModeActive
	{
		get
		{
			return _exhibitionModeActive;
		}
		set
		{
			_exhibitionModeActive = value;
			Save();
		}
	}

	public void Save()
	{
		// Serializes the shared instance in _data, and the same text goes to both the local store
		// and the cloud.
		string text = Serialization.Json.Serialize(_data);
		PunkPlayerPrefs.SetString("player_data", text);
		if (CloudSaveManager.IsCloudSaveAvailable)
		{
			CloudSaveManager.SetSaveData(CloudSaveManager.DataType.PlayerData, text);
		}
		if (LOG)
		{
			Debug.Log("[PlayerData] Data Saved: \n" + text);
		}
	}

	/// <summary>
	/// Replaces the singleton with defaults and overwrites both stores at once.
	/// </summary>
	public static void ResetData()
	{
		Debug.LogWarning("[PlayerData] " + "Resetting PlayerData\r\n".Colored(MoreColors.OrangeRed));
		_data = new PlayerData();
		_data.Save();
	}

	public void Init()
	{
	}

	public void OnSerialize()
	{
	}

	public void OnDeserialize()
	{
	}

	public void OnDestroy()
	{
	}

	public bool IsLevelComplete(string id)
	{
		return _levelData.GetLevel(id).IsComplete;
	}

	/// <summary>
	/// GetLevel creates the record on first use, so completing an unknown id adds it with a count
	/// of 1.
	/// </summary>
	public void SetLevelComplete(string id)
	{
		_levelData.GetLevel(id).SetComplete();
		Save();
	}

	/// <summary>
	/// An unknown id returns 0 but still adds an empty entry, which is written only by a later
	/// Save.
	/// </summary>
	public int GetLevelCompleteCount(string id)
	{
		return _levelData.GetLevel(id).CompleteCount;
	}

	public void ResetLevelData()
	{
		_levelData = new PlayerLevelData();
		Save();
	}

	public PlayerMovingPanelData[] GetMovingPanelsData()
	{
		return _movingPanelData;
	}

	/// <summary>
	/// Stores the given array reference as is, without copying.
	/// </summary>
	public void SetMovingPanelsData(PlayerMovingPanelData[] data)
	{
		_movingPanelData = data;
		Save();
	}
}
