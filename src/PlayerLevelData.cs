/*
 * Tracks per-level completion counts in a serialized list keyed by id string. GetLevel searches
 * the list linearly and appends a new zero-count record when the id is missing, so callers always
 * receive a record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerLevelData : ISerializationCallbackReceiver
{
	[Serializable]
	public class Level
	{
		[SerializeField]
		private string _id;

		[SerializeField]
		private int _completeCount;

		public string ID => _id;

		public bool IsComplete => _completeCount > 0;

		public int CompleteCount => _completeCount;

		public Level(string id)
		{
			_id = id;
		}

		/// <summary>
		/// Each call adds one, and IsComplete turns true after the first.
		/// </summary>
		public void SetComplete()
		{
			_completeCount++;
		}
	}

	[SerializeField]
	private List<Level> _levels = new List<Level>();

	public PlayerLevelData()
	{
		string id = LevelManager.Instance.Levels[0].LevelID;
	}

	/// <summary>
	/// Returns the first match and adds only when none exists, so ids stay unique in the list.
	/// </summary>
	public Level GetLevel(string id)
	{
		foreach (Level level in _levels)
		{
			if (level.ID == id)
			{
				return level;
			}
		}
		Level level2 = new Level(id);
		_levels.Add(level2);
		return level2;
	}

	public void OnBeforeSerialize()
	{
	}

	public void OnAfterDeserialize()
	{
	}
}
