using System;

// A string with a default that can be overridden in the inspector.
[Serializable]
public struct OverridableString
{
    public string defaultValue;
    public bool overrideEnabled;
    public string overrideValue;

    public string Value => overrideEnabled ? overrideValue : defaultValue;
}
