using System;

// An ease type with a default that can be overridden in the inspector.
[Serializable]
public struct OverridableEase
{
    public Easing.Type defaultValue;
    public bool overrideEnabled;
    public Easing.Type overrideValue;

    public Easing.Type Value => overrideEnabled ? overrideValue : defaultValue;

    public static implicit operator OverridableEase(Easing.Type value) => new OverridableEase { defaultValue = value };
}
