/*
 * Gates save-data access on the cloud-save setting and maps each DataType to a fixed storage key
 * string.
 */
using UnityEngine;

public static class CloudSaveManager
{
    public enum DataType
    {
        PlayerData,
        CollageData,
    }

    public static bool IsCloudSaveAvailable { get { return SettingsData.Data.CloudSavesEnabled; } }

    private const string CLOUD_SAVE_KEY_PLAYER = "florence_cloudData_player";
    private const string CLOUD_SAVE_KEY_COLLAGE = "florence_cloudData_collage";

    /// <summary>
    /// An unmapped DataType logs an error and yields null, so each new enum value needs a case
    /// here.
    /// </summary>
    private static string GetKeyFromDataType(DataType dataType)
    {
        switch (dataType)
        {
            case DataType.PlayerData:
                return CLOUD_SAVE_KEY_PLAYER;
            case DataType.CollageData:
                return CLOUD_SAVE_KEY_COLLAGE;
        }

        Debug.LogError("[CloudSaveManager] DataType." + dataType + " has not been configured");
        return null;
    }

    public static string GetSaveData(DataType dataType)
    {
        // With cloud saves disabled in settings, null is returned before any key lookup.
        if (!IsCloudSaveAvailable)
        {
            return null;
        }

        string key = GetKeyFromDataType(dataType);
        return null;
    }

    public static void SetSaveData(DataType dataType, string dataString)
    {
        // With cloud saves disabled, this returns before the key lookup.
        if (!IsCloudSaveAvailable)
        {
            return;
        }

        string key = GetKeyFromDataType(dataType);
    }
}
