/*
 * Turns the SceneSessionData event log into per-playthrough summaries. ParseData splits the log
 * into segments, cutting before each Started event on the first enabled level and after each
 * EndedMisc event on the end landing scene, and drops any segment with no completed or aborted
 * level. Each kept segment becomes a MultipleScenePlaythroughData, which pairs every Started event
 * with the event right after it to get per-scene durations, merges back-to-back menu stretches,
 * and computes playtime minus non-level time and the count of distinct completed levels.
 * LevelManager supplies the level list used to classify scenes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class SceneSessionReader {
    private static Scenes _startScene;
    public const Scenes END_SCENE = Scenes.scene_end_landing;
    public static Scenes START_SCENE {
        get {
            // Resolved lazily to the SceneID of the first enabled level and cached; if no level is
            // enabled it stays None and the search runs again on the next read.
            if (_startScene == Scenes.None) {
                for (int i = 0; i < LevelManager.Instance.Levels.Count; i++) {
                    if (LevelManager.Instance.Levels[i].Enabled) {
                        _startScene = LevelManager.Instance.Levels[i].SceneID;
                        break;
                    }
                }
            }
            return _startScene;
        }
    }

    public class SingleScenePlaythroughData {
        public enum SceneType {
            Level, Menu, End
        }

        public readonly Scenes scene;
        public readonly TimeSpan timeSpan;
        public readonly bool completed;
        public readonly SceneType sceneType;

        public SingleScenePlaythroughData(Scenes scene, TimeSpan timeSpan, bool completed, SceneType sceneType) {
            this.scene = scene;
            this.timeSpan = timeSpan;
            this.completed = completed;
            this.sceneType = sceneType;
        }

        /// <summary>
        /// Keeps a's scene, completion flag and type; only the durations are summed.
        /// </summary>
        public static SingleScenePlaythroughData AddTimeSpans(SingleScenePlaythroughData a, SingleScenePlaythroughData b) {
            return new SingleScenePlaythroughData(a.scene, 
                a.timeSpan + b.timeSpan, 
                a.completed, 
                a.sceneType);
        }
    }

    public class MultipleScenePlaythroughData {
        public readonly SingleScenePlaythroughData[] scenes;
        public readonly TimeSpan totalPlaytime;
        public readonly int completedLevelsCount;
        private readonly SceneSession[] _sceneSessions;

        public MultipleScenePlaythroughData(SceneSession[] sceneSessions) {
            _sceneSessions = sceneSessions;
            scenes = GetSceneInfo();
            totalPlaytime = GetTotalPlaytime();
            completedLevelsCount = GetCompletedLevelCount();
        }

        private SingleScenePlaythroughData[] GetSceneInfo() {
            List<SingleScenePlaythroughData> list = new List<SingleScenePlaythroughData>();
            for (int i = 0; i < _sceneSessions.Length; i++) {
                SceneSession session = _sceneSessions[i];
                // Each Started event is matched with the very next event, whatever its scene; a
                // Started event at the end of the segment has no partner and is skipped.
                if (session.Type != SceneSession.EventType.Started || i + 1 >= _sceneSessions.Length) continue;
                SceneSession endSession = _sceneSessions[i + 1];
                // Example: Started at 10:00:00 followed by EndedWithComplete at 10:04:30 gives
                // 4m30s with completed true; the scene type comes from the end event.
                SingleScenePlaythroughData data = new SingleScenePlaythroughData(
                    _sceneSessions[i].Scene, 
                    endSession.Timestamp.Subtract(session.Timestamp), 
                    endSession.Type == SceneSession.EventType.EndedWithComplete, 
                    GetSceneType(endSession)
                );
                // Consecutive menu entries fold into one: a 30 s menu followed by a 9 s menu
                // becomes a single 39 s entry under the first menu's scene.
                if (data.sceneType == SingleScenePlaythroughData.SceneType.Menu && list.Count > 0
                    && list[list.Count - 1].sceneType == SingleScenePlaythroughData.SceneType.Menu) {
                    list[list.Count - 1] = SingleScenePlaythroughData.AddTimeSpans(list[list.Count - 1], data);
                } else { 
                    list.Add(data);
                }
            } 
            return list.ToArray();
        }

        private TimeSpan GetTotalPlaytime() {
            // Uses the first end-landing event if any, else the last event; the segment is never
            // empty because StorePlaythrough skips empty buffers.
            SceneSession endSession = _sceneSessions.Where(s => IsEndEvent(s)).FirstOrDefault();
            if (endSession == null) endSession = _sceneSessions[_sceneSessions.Length - 1];
            // Menu and End entries count as non-level time and are subtracted; e.g. first event at
            // 0 s, end at 600 s and 120 s of menus give 480 s.
            TimeSpan nonLevelTimeSpan = 
                new TimeSpan(scenes.Where(s => s.sceneType != SingleScenePlaythroughData.SceneType.Level).Sum(s => s.timeSpan.Ticks));
            TimeSpan playThroughTime = endSession.Timestamp.Subtract(_sceneSessions[0].Timestamp);
            return playThroughTime - nonLevelTimeSpan;
        }

        private int GetCompletedLevelCount() {
            // One flag per level index, so completing the same level twice counts once; relies on
            // each level's Index lying within Levels.Count.
            bool[] levels = new bool[LevelManager.Instance.Levels.Count];
            foreach (SceneSession s in _sceneSessions) {
                if (s.Type == SceneSession.EventType.EndedWithComplete && LevelManager.Instance.ContainsLevel(s.Scene))
                    levels[LevelManager.Instance.GetLevelInfoByScene(s.Scene).Index] = true;
            }
            int count = 0;
            for (int i = 0; i < levels.Length; i++) 
                if (levels[i]) count++;
            return count;
        }
    }

    public MultipleScenePlaythroughData[] playthroughs { get; private set; }

    /// <summary>
    /// Reads SceneSessionData.Data, so the first call may load or create that log; the result
    /// replaces playthroughs on each call.
    /// </summary>
    public void ParseData() {
        List<MultipleScenePlaythroughData> dataList = new List<MultipleScenePlaythroughData>();
        List<SceneSession> sceneSessions = new List<SceneSession>();
        foreach (SceneSession s in SceneSessionData.Data.GetSessionData()) {
            // A new start while events are buffered closes the previous segment before the start
            // event is added.
            if (sceneSessions.Count != 0 && IsStartEvent(s)) {
                StorePlaythrough(dataList, sceneSessions);
            }
            sceneSessions.Add(s);
            if (IsEndEvent(s)) {
                StorePlaythrough(dataList, sceneSessions);
            }
        }
        // Events after the last end event form a final segment, kept only if it holds a level
        // completion or abort.
        if (sceneSessions.Count > 0) {
            StorePlaythrough(dataList, sceneSessions);
        }
        playthroughs = dataList.ToArray();
    }

    private void StorePlaythrough(List<MultipleScenePlaythroughData> playthroughs, List<SceneSession> sceneSessions) {
        if (sceneSessions.Count == 0) return;
        // Segments with only starts and misc endings, such as menu visits, are cleared without
        // producing a playthrough.
        if (sceneSessions.Where(s => 
                s.Type == SceneSession.EventType.EndedWithComplete ||
                s.Type == SceneSession.EventType.EndedWithoutComplete).Count() == 0) {
            sceneSessions.Clear();
            return;
        }
        MultipleScenePlaythroughData data = new MultipleScenePlaythroughData(sceneSessions.ToArray());
        playthroughs.Add(data);
        sceneSessions.Clear();
    }

    private static bool IsEndEvent(SceneSession session) {
        return session.Scene == END_SCENE && session.Type == SceneSession.EventType.EndedMisc;
    }

    private static bool IsStartEvent(SceneSession session) {
        return session.Scene == START_SCENE && session.Type == SceneSession.EventType.Started;
    }

    private static bool IsNonlevelEvent(SceneSession session) {
        // Any scene LevelManager returns no level info for counts as a menu.
        return LevelManager.Instance.GetLevelInfoByScene(session.Scene) == null;
    }

    private static SingleScenePlaythroughData.SceneType GetSceneType(SceneSession session) {
        // End is checked first, so the end landing scene is End even if LevelManager has no level
        // for it.
        if (IsEndEvent(session))
            return SingleScenePlaythroughData.SceneType.End;
        if (IsNonlevelEvent(session))
            return SingleScenePlaythroughData.SceneType.Menu;
        return SingleScenePlaythroughData.SceneType.Level;
    }
}
