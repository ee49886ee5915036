/*
 * Records an ordered log of scene events (start, completed, aborted, other end) with local
 * timestamps, held in a lazily loaded singleton stored as JSON under one PunkPlayerPrefs key. The
 * first access to Data deserializes the stored JSON or creates and saves an empty log. The event
 * methods only append in memory; Save writes the JSON into PunkPlayerPrefs, which reaches storage
 * only when PunkPlayerPrefs.Save runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents data for a play session.
/// </summary>
[Serializable]
public class SceneSession {
    [SerializeField] private EventType _eventType;
    [SerializeField] private Scenes _scene;
    /// <summary>
    /// Kept as DateTime.ToBinary output so the serializer stores a plain long; Timestamp converts
    /// both ways, keeping the DateTime kind.
    /// </summary>
    [SerializeField] private long _timestamp;
    [SerializeField] private bool _isFake;

    public EventType Type => _eventType;
    public Scenes Scene => _scene;

    public DateTime Timestamp {
        get => DateTime.FromBinary(_timestamp);
        set => _timestamp = value.ToBinary();
    }

    public SceneSession(EventType eventType, Scenes scene) {
        _eventType = eventType;
        _scene = scene;
        // Stamped with local time at construction.
        Timestamp = DateTime.Now;
    }

    public SceneSession(EventType eventType, Scenes scene, bool isFake): this(eventType, scene) {
        _isFake = isFake;
    }

    public enum EventType {
        Started,
        EndedWithoutComplete,
        EndedWithComplete,
        EndedMisc
    }
}

/// <summary>
/// Singleton class that contains useful information about play session of the game during runtime.
/// </summary>
[Serializable]
public class SceneSessionData : ISerializable {
#region SINGLETON PATTERN ---------------------------------------------------------------------------------
    private const string KEY = "scene_session_data";

    private static bool LOG = false;

    private static SceneSessionData _data;
    public static SceneSessionData Data {
        get {
            // Need to load settings.
            if (_data == null) {
                // Reads PunkPlayerPrefs' in-memory table as it is at this moment; this getter does
                // not call PunkPlayerPrefs.Load.
                if(PunkPlayerPrefs.HasKey(KEY)) {
                    // Data exits!
                    _data = Serialization.Json.Deserialize<SceneSessionData>(PunkPlayerPrefs.GetString(KEY, ""));
                } else {
                    // Data doesn't exits, create new and save.
                    _data = new SceneSessionData();
                    _data.Save();
                }

                // Check if load was a success;
                if (_data != null) {
                    if (LOG) {
                        Debug.Log("[SceneSessionData] Data loaded: \n" +
                                  Serialization.Json.Serialize(_data));
                    }
                }
                else {
                    if (LOG) Debug.LogWarning("[SceneSessionData] Data could not be loaded!");
                    // _data stays null, so the next access tries to load again.
                    return null;
                }
            }
            return _data;
        }
    }
#endregion ------------------------------------------------------------------------------------------------
    
#region VARIABLES -----------------------------------------------------------------------------------------
    [SerializeField]
    private List<SceneSession> _sessions;
#endregion ------------------------------------------------------------------------------------------------

    public void Save() {
        // Serializes the singleton _data, not necessarily this instance.
        string json = Serialization.Json.Serialize(_data);
        PunkPlayerPrefs.SetString(KEY, json);
        if (LOG) {
            Debug.Log("[SceneSessionData] Data Saved: \n" +
                      json);
        }
    }
    
    public SceneSessionData() {
        _sessions = new List<SceneSession>();
    }

    public void OnSerialize() {}

    public void OnDeserialize() {}

    /// <summary>
    /// SceneStart and the three end methods only append; nothing is kept until Save is called.
    /// </summary>
    public void SceneStart(Scenes scene) {
        _sessions.Add(new SceneSession(SceneSession.EventType.Started, scene));
    }

    public void LevelComplete(Scenes scene) {
        _sessions.Add(new SceneSession(SceneSession.EventType.EndedWithComplete, scene));
    }

    public void LevelAbort(Scenes scene) {
        _sessions.Add(new SceneSession(SceneSession.EventType.EndedWithoutComplete, scene));
    }

    public void SceneEnd(Scenes scene) {
        _sessions.Add(new SceneSession(SceneSession.EventType.EndedMisc, scene));
    }

    public SceneSession[] GetSessionData() {
        // Returns a copy in insertion order, which SceneSessionReader relies on to pair each start
        // with the following event.
        return _sessions.ToArray();
    }

    public void Clear() {
        _sessions.Clear();
        // Saves through Data, so the singleton is loaded first if needed.
        Data.Save();
    }
}
