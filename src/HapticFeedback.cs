public static class HapticFeedback
{
    /// <summary>Triggers a vibration pattern if vibration is enabled in the settings</summary>
    public static void Trigger(HapticFeedbackPattern pattern)
    {
        if (!SettingsData.Data.VibrationEnabled) return;
        ControllerUtils.TriggerRumble(pattern);
    }

    /// <summary>Stops any ongoing/looping vibration</summary>
    public static void Halt()
    {
        ControllerUtils.StopRumble();
    }

    /// <summary>Some unity platforms require a specific package to be installed for vibration support</summary>
    public static bool IsPlatformSupported => true;
}
