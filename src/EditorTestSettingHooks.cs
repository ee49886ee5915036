/*
 * Reports every debug setting as unset; ClearCache does nothing.
 */
using UnityEngine;

public static class EditorTestSettingHooks {
	public static bool IsSet(DebugSetting setting) {
		return false;
	}

	public static void ClearCache() {}
}
