using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Manager for events that are tracked through analytics.
/// </summary>
public static class AnalyticsManager
{
	/// <summary>
	/// Called when the application has been launched after a fresh install or update.
	/// </summary>
	public static void OnApplicationLaunched()
	{
		var parameters = new Dictionary<string, object>();
	}

	/// <summary>
	/// Called when a new game has been started.
	/// </summary>
	public static void OnNewGameStarted(int playthroughCount)
	{
		var parameters = new Dictionary<string, object>
		{
			{"playthrough_count", playthroughCount},
		};
	}

	/// <summary>
	/// Called when the game has been finished.
	/// </summary>
	public static void OnGameFinished(
		int playthroughCount,
		int sessionsThisPlaythrough,
		int totalSessions,
		float playtimeThisPlaythrough,
		float totalPlaytime,
		DateTime playthroughStartDate,
		DateTime playthroughCompleteDate
	)
	{
		var parameters = new Dictionary<string, object>
		{
			{"playthrough_count", playthroughCount},
			{"sessions_this_playthrough", sessionsThisPlaythrough},
			{"sessions_total", totalSessions},
			{"playtime_this_playthrough", playtimeThisPlaythrough},
			{"playtime_total", totalPlaytime},
			{"playthrough_date_start", playthroughStartDate.ToUniversalTime().ToBinary()},
			{"playthrough_date_complete", playthroughCompleteDate.ToUniversalTime().ToBinary()},
		};
	}

	/// <summary>
	/// Called when a level begins.
	/// </summary>
	/// <param name="levelScene">Level scene name (eg; scene_levelA).</param>
	public static void OnLevelStart(Scenes levelScene)
	{
		var parameters = new Dictionary<string, object>
		{
			{"level_name", levelScene.ToString()},
		};
	}

	/// <summary>
	/// Called when a level has ended.
	/// </summary>
	/// <param name="wasCompleted">If the player completed the level (false if they returned back to the menu)</param>
	/// <param name="timeSpent">How many seconds the player has spent on this level in this session.</param>
	/// <param name="timesCompleted">How many times this level has been played in total (all sessions).</param>
	public static void OnLevelEnd(Scenes levelScene, bool wasCompleted, float timeSpent, int timesCompleted)
	{
		var parameters = new Dictionary<string, object>
		{
			{"level_name", levelScene.ToString()},
			{"was_completed", wasCompleted},
		};

		if (wasCompleted)
		{
			parameters.Add("time_spent", timeSpent);
			parameters.Add("times_completed", timesCompleted);
		}
	}

	/// <summary>
	/// Called when the player has finished the phone minigame.
	/// </summary>
	/// <param name="levelScene">The level that the minigame was played on.</param>
	/// <param name="ignoreCount">The amount of times that phone calls were ignored.</param>
	public static void OnMinigamePhoneCompleted(Scenes levelScene, int ignoreCount)
	{
		var parameters = new Dictionary<string, object>
		{
			{"level_name", levelScene.ToString()},
			{"ignore_count", ignoreCount},
		};
	}

	/// <summary>
	/// Called when the player has finished the Mom conversation minigame.
	/// </summary>
	/// <param name="levelScene">The level that the minigame was played on.</param>
	/// <param name="responseCounts">Dictionary of dialogue knot IDs and the amount of times they were selected.</param>
	public static void OnMinigameMomConversationCompleted(Scenes levelScene, Dictionary<int, int> responseCounts)
	{
		var parameters = new Dictionary<string, object>
		{
			{"level_name", levelScene.ToString()},
		};

		foreach (var kvp in responseCounts)
		{
			parameters.Add($"response_id{kvp.Key}", kvp.Value);
		}
	}

	/// <summary>
	/// Called when the player has finished the Memories art puzzle levelPortion.
	/// </summary>
	/// <param name="puzzleId">The level portion id that the art puzzle was played on.</param>
	/// <param name="timeSpent">The amount of seconds the player spent on the art puzzle.</param>
	/// <param name="piecesUsed">The amount of pieces that were unhidden.</param>
	/// <param name="colourChangeCount">The amount of times that the game was switched between Black and White and Technicolor.</param>
	public static void OnMemoriesArtPuzzleComplete(string puzzleId, float timeSpent, int piecesUsed, int colourChangeCount)
	{
		var parameters = new Dictionary<string, object>
		{
			{"puzzle_id", puzzleId},
			{"time_spent", timeSpent},
			{"pieces_used", piecesUsed},
			{"colour_change_count", colourChangeCount},
		};
	}

	/// <summary>
	/// Called when the player has finished the Letting Go panel and item collection puzzle.
	/// </summary>
	/// <param name="stoppedCount">The amount of times that the player intervened instead of letting go.</param>
	public static void OnLettingGoLevelComplete(int stoppedCount)
	{
		var parameters = new Dictionary<string, object>
		{
			{"stopped_count", stoppedCount},
		};
	}

	/// <summary>
	/// Called when the player has finished moving items into a container panel.
	/// </summary>
	/// <param name="panelId">The panel id of the container.</param>
	/// <param name="itemIds">The item ids placed into the container, in order of when they were placed in.</param>
	public static void OnMovingInPanelComplete(string panelId, List<string> itemIds)
	{
		var parameters = new Dictionary<string, object>
		{
			{"panel_id", panelId},
		};

		var results = itemIds.Aggregate(string.Empty, (current, next) => current + ';' + next).TrimStart(';');
		parameters.Add("item_ids", results);
	}

	/// <summary>
	/// Called when the player has finished moving items out of a container panel.
	/// </summary>
	/// <param name="panelId">The panel id of the container.</param>
	/// <param name="itemIds">The item ids removed from the container, in order of when they were taken out.</param>
	public static void OnMovingOutPanelComplete(string panelId, List<string> itemIds)
	{
		var parameters = new Dictionary<string, object>
		{
			{"panel_id", panelId},
		};

		var results = itemIds.Aggregate(string.Empty, (current, next) => current + ';' + next).TrimStart(';');
		parameters.Add("item_ids", results);
	}
}
