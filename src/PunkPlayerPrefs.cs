/*
 * Keeps key/value settings in one in-memory dictionary keyed by a 32-bit hash of each property
 * name, and reads or writes it as one binary blob in Steam Remote Storage and a local file. Load
 * runs once per process: it prefers the Steam cloud copy, falls back to the file under
 * Application.persistentDataPath, and clears the table if neither exists. Setters and getters
 * touch only memory; nothing reaches storage until Save writes the cloud copy (when Steam and
 * cloud are enabled) and the local file. Each record is a 4-byte hash, a 1-byte type code and the
 * value bytes; the image helpers reuse the same cloud-then-file storage for raw bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Steamworks;
using System.Text;
using System.Security.Cryptography;
using UnityEngine;
using Debug = UnityEngine.Debug;

/// <summary>
/// Custom player prefs system whose data can be sent to the cloud. Uses a binary
/// encoding; new entry types have to be added explicitly.
/// </summary>
public static class PunkPlayerPrefs {
    public const string FileName = "FlorenceSave.dat";
    /// <summary>
    /// The setters here store only int, float and string, but LoadFromBytes can also add bool and
    /// null; names are not kept, only their hashes.
    /// </summary>
    private static readonly Dictionary<int, object> Loaded = new Dictionary<int, object>();
    private static HashAlgorithm _hasher;
    private const int KEY_BYTESIZE = 4;
    private static bool _hasLoaded;
    private const float MaxFileSize = 4f;

    private static bool Logging = false;

    private static string FilePath => Application.persistentDataPath + "/" + FileName;

    /// <summary>
    /// Load the file until it has loaded or failed to load.
    /// </summary>
    public static void Load() {
        if (Logging) Debug.Log($"[PunkPlayerPrefs] Calling custom player prefs..., hasLoaded: {_hasLoaded}");
        if (_hasLoaded == true) {
            return;
        }
        if (Logging) Debug.Log($"[PunkPlayerPrefs] Load custom player prefs...");
        // Set before loading starts, so a failed load is not retried and later calls return at
        // once.
        _hasLoaded = true;
        LoadFileData(LoadFromBytes, FailedToLoad);
    }

    /// <summary>
    /// Checks if the device has enough spaces to save the file.
    /// </summary>
    /// <returns>true if it fits.</returns>
    public static bool CheckCanSave() {
        // Measures free space on the drive holding the persistent data path; saving is allowed
        // when more than 4,000,000 bytes are free.
        FileInfo t = new FileInfo(Application.persistentDataPath);
        DriveInfo drive = new DriveInfo(t.Directory.Root.FullName);
        return 4e6f < drive.AvailableFreeSpace;
    }

    /// <summary>
    /// Save the FlorenceSave.dat
    /// </summary>
    /// <returns>true if the local file was saved.</returns>
    public static bool Save(Action onSuccess = null) {
        // The blob is rebuilt from the whole table on every save; the return value reflects only
        // the local file write, not the Steam cloud write.
        bool success = SaveFileData(ToBytes());
        
        if (Logging) Debug.Log(success ? "[PunkPlayerPrefs] Saved customPlayerPrefs" : "[PunkPlayerPrefs] FAILED TO SAVE CUSTOM PLAYER PREFS");
        // onSuccess runs only when the local file was written.
        if (success && onSuccess != null) onSuccess();
        return success;
    }

    public static void SetInt(string property, int value) {
        // Overwrites any earlier value for the same name, whatever its type.
        Loaded[Hash(property)] = value;
    }

    public static void SetFloat(string property, float value) {
        Loaded[Hash(property)] = value;
    }

    public static void SetString(string property, string value) {
        Loaded[Hash(property)] = value;
    }

    public static int GetInt(string property, int defaultValue = 0) {
        // The stored value must be a boxed int; a float or string under the same name makes the
        // cast throw InvalidCastException.
        return Loaded.ContainsKey(Hash(property)) ? (int) Loaded[Hash(property)] : defaultValue;
    }

    public static string GetString(string property, string defaultValue = "") {
        // A stored null (type code 1 or 255 read from a file) comes back as null, not as
        // defaultValue.
        return Loaded.ContainsKey(Hash(property)) ? (string) Loaded[Hash(property)] : defaultValue;
    }

    public static float GetFloat(string property, float defaultValue = 0.0f) {
        return Loaded.ContainsKey(Hash(property)) ? (float) Loaded[Hash(property)] : defaultValue;
    }

    public static bool HasKey(string property) {
        return Loaded.ContainsKey(Hash(property));
    }

    private static void LoadFileData(Action<byte[]> onLoadSuccess, Action onLoadFail = null) {
        // A cloud copy, when present, is used instead of the local file; no timestamps are
        // compared.
        var data = LoadFromSteamCloud(FileName);
        if (data != null) {
            onLoadSuccess(data);
            if (Logging) Debug.Log("[PunkPlayerPrefs] Loading steam cloud save");
            return;
        }

        if (File.Exists(FilePath)) {
            if (Logging) Debug.Log("[PunkPlayerPrefs] Loading non-steam file FlorenceSave.dat");
            FileStream file = File.OpenRead(FilePath);
            // The whole file is read into one buffer sized from its length.
            byte[] bytes = new byte[file.Length];
            file.Read(bytes, 0, (int) file.Length);
            file.Close();
            onLoadSuccess(bytes);            
        } else {
            if (onLoadFail != null) onLoadFail();
        }
    }

    /// <summary>
    /// Load image data.
    /// </summary>
    /// <returns>image data as a byte[]</returns>
    public static byte[] LoadImageData(string filePath, string fileName) {
        var data = LoadFromSteamCloud(fileName);
        if (data != null) {
            if (Logging) Debug.Log("[PunkPlayerPrefs] Loading steam cloud save (image)");
            return data;
        }

        if (File.Exists(filePath)) {
            FileStream file = File.OpenRead(filePath);
            byte[] bytes = new byte[file.Length];
            file.Read(bytes, 0, (int) file.Length);
            file.Close();
            return bytes;
        }

        // An empty array, not null, signals that neither source had the image.
        return new byte[0];
    }

    private static void FailedToLoad() {
        Debug.LogWarning("[PunkPlayerPrefs] Failed to load custom player prefs");
        // Clearing discards any values set before Load was called.
        Loaded.Clear ();
    }

    private static void LoadFromBytes(byte[] data) {
        if (Logging) Debug.Log($"[PunkPlayerPrefs] Loaded Custom prefs: data.length={data.Length}");
        try {
            int index = 0;
            // Each record is a 4-byte hash then a type code and value read by BytesToObject, which
            // advances index; e.g. an int record takes 4 + 1 + 4 = 9 bytes.
            while (index + KEY_BYTESIZE < data.Length) {
                int hash = BitConverter.ToInt32(data, index); index += KEY_BYTESIZE;
                object value;
                if (!BytesToObject(data, out value, ref index)) {
                    Debug.LogError($"[PunkPlayerPrefs] Tried to load unknown type for property {hash}");
                    // Stops at the first unknown type code because its value length is unknown;
                    // records already read stay in the table.
                    break;
                }
                Loaded[hash] = value;
            }
        } catch (ArgumentException e) { Debug.LogError($"[PunkPlayerPrefs] {e}"); }
    }

    private static bool SaveFileData(byte[] byteArray) {
        // The cloud write happens first and its result is not checked.
        SaveToSteamCloud(FileName, byteArray);
        if (Logging) Debug.Log("[PunkPlayerPrefs] Saving steam cloud save");

        try {
            // File.Create truncates an existing file, so earlier contents are replaced by the
            // current table.
            using (var file = File.Create(FilePath)) {
                file.Write(byteArray, 0, byteArray.Length);
            }
        } catch (Exception e) {
            Debug.Log($"[PunkPlayerPrefs] Saving non-steam file FAILED with exception: {e}");
            return false;
        }
        if (Logging) Debug.Log("[PunkPlayerPrefs] Saving non-steam file FlorenceSave.dat");
        return true;
    }

    /// <summary>
    /// Save image data
    /// </summary>
    public static void SaveImageData(string filePath, string fileName, byte[] byteArray) {
        SaveToSteamCloud(fileName, byteArray);
        if (Logging) Debug.Log("[PunkPlayerPrefs] Saving steam cloud save (image)");

        try {
            File.WriteAllBytes(filePath, byteArray);
        } catch (Exception e) {
            Debug.Log($"[PunkPlayerPrefs] Saving non-steam file (image) FAILED with exception: {e}");
        }
        if (Logging) Debug.Log($"[PunkPlayerPrefs] Saving non-steam file {fileName} (image)");
    }


    private static byte[] LoadFromSteamCloud(string fileName) {
        // Returning null makes callers fall back to the local file when Steam is not initialized
        // or cloud storage is off for the app or the account.
        if (!SteamManager.Initialized || !SteamRemoteStorage.IsCloudEnabledForApp () || !SteamRemoteStorage.IsCloudEnabledForAccount ()) {
            return null;
        }

        if (!SteamRemoteStorage.FileExists(fileName)) {
            return null;
        }

        // The buffer is sized from the reported file size and filled in one read.
        var size = SteamRemoteStorage.GetFileSize(fileName);
        var bytes = new byte[size];
        SteamRemoteStorage.FileRead(fileName, bytes, size);

        return bytes;
    }

    private static void SaveToSteamCloud (string fileName, byte[] bytes) {
        if (!SteamManager.Initialized || !SteamRemoteStorage.IsCloudEnabledForApp() || !SteamRemoteStorage.IsCloudEnabledForAccount()) {
            return;
        }

        SteamRemoteStorage.FileWrite(fileName, bytes, bytes.Length);
    }

    private static byte[] ToBytes() {
        // Records follow dictionary enumeration order; loading does not depend on order because
        // each record carries its own key.
        var data = new List<byte>();
        foreach (var setting in Loaded) {
            data.AddRange(BitConverter.GetBytes(setting.Key));
            SaveObjectToBytes(data, setting.Value);
        }
        return data.ToArray();
    }

    private static void SaveObjectToBytes(List<byte> data, object obj) {
        // Type codes: 1 null, 2 int, 3 string, 4 float, 5 bool, 255 unsupported; BytesToObject
        // must read the same codes.
        switch (obj) {
            // Bool
            case bool b:
                byte boolType = 5;
                bool booleanValue = b;
                data.Add(boolType);
                data.AddRange(BitConverter.GetBytes(booleanValue));
                break;
            // Int
            case int i:
                byte intType = 2;
                int intValue = i;
                data.Add(intType);
                data.AddRange(BitConverter.GetBytes(intValue));
                break;
            // Float
            case float f:
                byte floatType = 4;
                float floatValue = f;
                data.Add(floatType);
                data.AddRange(BitConverter.GetBytes(floatValue));
                break;
            // String
            case string s:
                byte stringType = 3;
                string stringValue = s;
                data.Add(stringType);
                // Strings are UTF-16 via Encoding.Unicode: a 4-byte byte count, then the bytes;
                // "ab" is written as code 3, count 4, then 4 bytes.
                data.AddRange(BitConverter.GetBytes((uint) Encoding.Unicode.GetByteCount(stringValue)));
                data.AddRange(Encoding.Unicode.GetBytes(stringValue));
                break;
            // Null
            case null:
                byte nullType = 1;
                data.Add(nullType);
                break;
            default:
            {
                Debug.LogWarning("Saving unknown game setting type");
                // Only the code is written, with no value bytes, so the entry reads back as null.
                byte unknownType = 255;
                data.Add(unknownType);
                break;
            }
        }
    }

    /// <summary>
    /// Reads one type code at index and the value after it, advancing index past both; returns
    /// false only for an unrecognised code, leaving index just past that code.
    /// </summary>
    public static bool BytesToObject(byte[] data, out object result, ref int index) {
        byte type = data[index]; index++;
        bool wasSuccess = true;
        result = null;
        switch (type) {
            case 2:
            {
                result = BitConverter.ToInt32(data, index); index += 4;
                break;
            }
            
            case 3: {
                int length = BitConverter.ToInt32(data, index); index += 4;
                result = Encoding.Unicode.GetString(data, index, length); index += length;
                break;
            }
            
            case 4: {
                result = BitConverter.ToSingle(data, index); index += 4;
                break;
            }
            
            case 5: {
                // A bool occupies one byte, matching BitConverter.GetBytes(bool).
                result = BitConverter.ToBoolean(data, index); index += 1;
                break;
            }
            case 1:
                // Is already set to null by the result = null line above.
                break;
            case 255:
                // Is already set to null by the result = null line above.
                break;
            default: {
                // We tried to load unknown data
                Debug.LogError($"Tried to load unknown type {type}");
                wasSuccess = false;
                break;
            }
        }
        return wasSuccess;
    }

    /// <summary>
    /// MD5 of the UTF-8 name, first four bytes read as an int in the platform's byte order; the
    /// hasher is created on first use and reused.
    /// </summary>
    private static int Hash(string key) {
        if (_hasher == null) {
            _hasher = MD5.Create();
        }
        byte[] hash = _hasher.ComputeHash (Encoding.UTF8.GetBytes (key));
        return BitConverter.ToInt32 (hash, 0);
    }
}
