/*
 * Fills one row of a session log table, either from a single scene playthrough or from the totals
 * of a whole playthrough. SetLog and SetLogTotal each write the four serialized Text fields, and
 * both format durations through GetNiceTimeSpan.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SceneSessionUIRow : AbstractMonoBehaviour
{
    private const string COMPLETED_TEXT = "Complete";
    private const string ABORTED_TEXT = "Aborted";
    private const string MENU_TEXT = "Menu";
    private const string END_TEXT = "End";
    private const string TOTAL_TEXT = "Total";
    private const string EMPTY_TEXT = "";
    private const int MENU_FONT_SIZE = 20;
    [SerializeField] private Text _number, _level, _time, _status;

    /// <summary>
    /// Level rows show a 1-based number, the level name and a status. End and Menu rows show only a
    /// label and the time in font size 20, with number and status blanked. Any other scene type
    /// leaves the level text as it was.
    /// </summary>
    public void SetLog(SceneSessionReader.SingleScenePlaythroughData scenePlaythrough)
    {
        var scene = LevelManager.Instance.GetLevelInfoByScene(scenePlaythrough.scene);
        if (scenePlaythrough.sceneType == SceneSessionReader.SingleScenePlaythroughData.SceneType.Level)
        {
            // Index 0 displays as "1".
            _number.text = (scene.Index + 1).ToString();
            _level.text = scene.DisplayName;
            _status.text = GetStatusText(scenePlaythrough.completed);
        }
        else
        {
            if (scenePlaythrough.sceneType == SceneSessionReader.SingleScenePlaythroughData.SceneType.End)
            {
                _level.text = END_TEXT;
            }
            else if (scenePlaythrough.sceneType == SceneSessionReader.SingleScenePlaythroughData.SceneType.Menu)
            {
                _level.text = MENU_TEXT;
            }

            _number.text = EMPTY_TEXT;
            _status.text = EMPTY_TEXT;
            _level.fontSize = MENU_FONT_SIZE;
            _time.fontSize = MENU_FONT_SIZE;
            _status.fontSize = MENU_FONT_SIZE;
        }
        _time.text = GetNiceTimeSpan(scenePlaythrough.timeSpan);
    }

    public void SetLogTotal(SceneSessionReader.MultipleScenePlaythroughData playthrough)
    {
        _number.text = EMPTY_TEXT;
        _level.text = TOTAL_TEXT;
        _time.text = GetNiceTimeSpan(playthrough.totalPlaytime);
        // Shows the completed count over the level list size minus one, e.g. 7 completed with 11
        // levels gives "7/10".
        _status.text = playthrough.completedLevelsCount + "/" + (LevelManager.Instance.Levels.Count - 1);
        _level.fontStyle = FontStyle.Bold;
        _time.fontStyle = FontStyle.Bold;
    }

    private static string GetStatusText(bool completed)
    {
        return completed ? COMPLETED_TEXT : ABORTED_TEXT;
    }

    /// <summary>
    /// Builds m:ss and adds an hours part only when Hours is positive: 1h 5m 7s gives "1:05:07",
    /// 12m 3s gives "12:03", 9s gives "0:09". Minutes are zero-padded only after an hours part.
    /// </summary>
    private static string GetNiceTimeSpan(TimeSpan timeSpan)
    {
        string output = EMPTY_TEXT;
        if (timeSpan.Hours > 0)
        {
            output += timeSpan.Hours + ":";
            if (timeSpan.Minutes < 10)
            {
                output += "0";
            }
        }

        output += timeSpan.Minutes + ":";

        if (timeSpan.Seconds < 10)
        {
            output += "0";
        }
        output += timeSpan.Seconds;
        return output;
    }
}
