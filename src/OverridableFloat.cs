using System;

// A float with a default that can be overridden, e.g. per level in the inspector.
[Serializable]
public struct OverridableFloat
{
    public float defaultValue;
    public bool overrideEnabled;
    public float overrideValue;

    public float Value => overrideEnabled ? overrideValue : defaultValue;

    public static implicit operator OverridableFloat(float value) => new OverridableFloat { defaultValue = value };
}
