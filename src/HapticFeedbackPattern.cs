/// <summary>
/// Named vibration patterns: selection change, three impact weights and three notification
/// outcomes.
/// </summary>
public enum HapticFeedbackPattern
{
    SelectionChange,
    ImpactLight,
    ImpactMedium,
    ImpactHeavy,
    NotificationSuccess,
    NotificationWarning,
    NotificationFailure,
}
