/*
 * Holds the player's collage image data as a lazily loaded single instance. On first access it
 * prefers the cloud save, falling back to the state, width and height kept in local player prefs.
 * If neither exists it creates fresh data and saves it at once. Save writes the image, mirrors the
 * three values into prefs and pushes the JSON to the cloud when available.
 */
using System;
using UnityEngine;

[Serializable]
public class CollageData: ISerializable {
	
	private const string KEY_STATE 		= "collage_data_state";
	private const string KEY_WIDTH 		= "collage_data_width";
	private const string KEY_HEIGHT 	= "collage_data_height";

	[SerializeField]
    private PlayerCollageImageData _collageImageData = new PlayerCollageImageData();

	// ################################################## PROPERTIE(s) #################################################

	private static CollageData _data;

	public static CollageData Data {
		get {
			if (_data == null) {
				PunkPlayerPrefs.Load();

				// A cloud save that deserializes to a non-null object is returned as is; the local
				// prefs are not read in that case.
				if (CloudSaveManager.IsCloudSaveAvailable) {
					string data = CloudSaveManager.GetSaveData(CloudSaveManager.DataType.CollageData);

                    if( data != null)
                    {
                        _data = Serialization.Json.Deserialize<CollageData>(data);                                        
                        if (_data != null) return _data;
                    }
				}

				_data = new CollageData();

				// Only KEY_STATE is checked, and width and height fall back to 0 if their own keys
				// are absent.
				if (PunkPlayerPrefs.HasKey(KEY_STATE)) {
					_data._collageImageData.CurrentState 		= (PlayerCollageImageData.State)PunkPlayerPrefs.GetInt(KEY_STATE, 0);
					_data._collageImageData.Width 			= PunkPlayerPrefs.GetInt(KEY_WIDTH, 0);
					_data._collageImageData.Height 			= PunkPlayerPrefs.GetInt(KEY_HEIGHT, 0);

					if (LOG) Debug.LogFormat("[CollageData] Data loaded: state: {0}, width {1}, height {2}", _data._collageImageData.CurrentState, _data._collageImageData.Width, _data._collageImageData.Height);
				}
				else {
					if (LOG) Debug.Log("[CollageData] No key found creating new data!");
					// Saving the defaults right away writes the keys, so the next load takes the
					// prefs branch.
					_data.Save();
				}
			}
			
			return _data;
		}
	}

    // ################################################ ISerializable(s) ################################################

	public void Save() {
		string dataString = Serialization.Json.Serialize(_data);

        // The image itself is handed to the image data object to store; only state and size go
        // into the prefs keys.
        _collageImageData.SaveImage();

        PunkPlayerPrefs.SetInt(KEY_STATE, (int)_data._collageImageData.CurrentState);
        PunkPlayerPrefs.SetInt(KEY_WIDTH, _data._collageImageData.Width);
        PunkPlayerPrefs.SetInt(KEY_HEIGHT, _data._collageImageData.Height);

		if (CloudSaveManager.IsCloudSaveAvailable) {
			CloudSaveManager.SetSaveData(CloudSaveManager.DataType.CollageData, dataString);
		}

	    if (LOG) Debug.LogFormat("[CollageData] Data Saved: state: {0}, width {1}, height {2}, data length: {3}", _data._collageImageData.CurrentState, _data._collageImageData.Width, _data._collageImageData.Height, _data._collageImageData.CollageImageData?.Length);
    }

	public static void ResetData() {
		Debug.LogWarning("[CollageData] "+"Resetting CollageData\r\n".Colored(MoreColors.OrangeRed));
		// Replaces the single instance outright and persists it, so both prefs and cloud get the
		// default values.
		_data = new CollageData();
		_data.Save();
    }

    public void Init()
    {
        _collageImageData.OnInit();
    }

	// ############################################ PUBLIC METHOD(s) ############################################

	public void OnSerialize() {}

	public void OnDeserialize() {}

	public void OnDestroy()
    {
        _collageImageData.OnDestroy();
    }

    public PlayerCollageImageData.State CollageImageState { 
        get { return _collageImageData.CurrentState; }
    }

    public Texture2D CollageImage {
        get { return _collageImageData.Image; }
    }

    public void SaveCollageImageTexture(Texture2D texture)
    {
        // Every image change is persisted at once through Save.
        _collageImageData.Image = texture;

        Save();
    }

    private static bool LOG = true;
}
