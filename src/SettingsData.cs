/*
 * Holds user settings (language, volumes, visual, vibration, cloud and splash flags) as a lazily
 * loaded singleton stored as JSON under one PunkPlayerPrefs key. The first access to Data makes
 * sure PunkPlayerPrefs has loaded, then deserializes the stored JSON or creates and saves
 * defaults. Every property setter raises OnSettingsChangedEvent and then saves, so listeners see
 * the new value before it is written into PunkPlayerPrefs; reaching storage still needs
 * PunkPlayerPrefs.Save.
 */
using UnityEngine;
using System;

/// <summary>
/// Store game settings.
/// </summary>
[Serializable]
public class SettingsData {
#region SINGLETON PATTERN ---------------------------------------------------------------------------------
    private const string KEY = "settings_data";

    private static bool LOG = false;

    private static SettingsData _data = null;
    public static SettingsData Data {
        get {
            // Need to load settings.
            if (_data == null) {
                // Load returns at once after its first call, so repeated loads here cost nothing.
                PunkPlayerPrefs.Load();
                if(PunkPlayerPrefs.HasKey(KEY)) {
                    // Data exits!
                    _data = Serialization.Json.Deserialize<SettingsData>(PunkPlayerPrefs.GetString(KEY, ""));
                } else {
                    // Data doesn't exits, create new and save.
                    _data = new SettingsData();
                    _data.Save();
                }

                // Check if load was a success;
                if (_data != null) {
                    if (LOG) {
                        Debug.Log("[SettingsData] Settings loaded: \n" +
                                  Serialization.Json.Serialize(_data));
                    }
                }
                else {
                    if (LOG) Debug.LogWarning("[SettingsData] Settings could not be loaded!");
                    // _data stays null, so the next access repeats the load.
                    return null;
                }
            }
            return _data;
        }
    }
#endregion ------------------------------------------------------------------------------------------------
    
    
#region VARIABLES -----------------------------------------------------------------------------------------
    [SerializeField]
    private string _language               = ""; // Empty string to indicate to use current game language

    [SerializeField]
    private int _musicVolume               = 10; // Range = [0, 10]

    [SerializeField]
    private int _sfxVolume                 = 10; // Range = [0, 10]

    [SerializeField]
    private bool _paperGrainEffectEnabled  = true; // If paper effect is applied

    [SerializeField]
    private bool _vibrationEnabled  = true; // If vibration is applied

    [SerializeField]
    private bool _useCloudSaves            = true; // If cloud saves should be used

    [SerializeField] 
    private bool _hasHeadphonesSplashBeenSeen = false; // If the headphones splash screen has been seen
    
    /// <summary>
    /// Held per instance, so the new instance made by ResetData starts with no listeners.
    /// </summary>
    public Action OnSettingsChangedEvent = null;
#endregion ------------------------------------------------------------------------------------------------


#region SETTERS/GETTERS (Notifies SettingsData.OnSettingsChangedEvent if setting is changed) ---------------
    public string Language {
        get { return _language; }
        // Setters store the value unchanged, with no range check or equality test, and raise the
        // change even when the value is the same.
        set { _language = value; OnChanged(); }
    }

    public int MusicVolume {
        get { return _musicVolume; }
        set { _musicVolume = value;OnChanged(); }
    }

    public int SfxVolume {
        get { return _sfxVolume; }
        set { _sfxVolume = value;OnChanged(); }
    }

    public bool PaperEffectEnabled {
        get { return _paperGrainEffectEnabled; }
        set { _paperGrainEffectEnabled = value; OnChanged(); }
    }

    public bool VibrationEnabled {
        get { return _vibrationEnabled; }
        set { _vibrationEnabled = value; OnChanged(); }
    }
    
    public bool CloudSavesEnabled {
        get { return _useCloudSaves; }
        set { _useCloudSaves = value; OnChanged(); }
    }

    public bool HasHeadphonesSplashBeenSeen {
        get => _hasHeadphonesSplashBeenSeen;
        set {
            _hasHeadphonesSplashBeenSeen = value;
            OnChanged();
        }
    }
#endregion ------------------------------------------------------------------------------------------------

    private void OnChanged () {
        if (OnSettingsChangedEvent != null) OnSettingsChangedEvent();
        Save();
    }

    public void Init() {
    }

    public void Save() {
        // Serializes the singleton _data rather than this.
        string json = Serialization.Json.Serialize(_data);
        PunkPlayerPrefs.SetString(KEY, json);
        if (LOG) {
            Debug.Log("[SettingsData] Settings Saved: \n" +
                      json);
        }
    }

    public static void ResetData() {
        Debug.LogWarning("[SettingsData] " + "Resetting SettingsData\r\n".Colored(MoreColors.OrangeRed));
        // Existing references to the old instance and its subscribers are not carried over to the
        // new defaults.
        _data = new SettingsData();
        _data.Save();
    }
}
