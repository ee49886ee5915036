using System;
using UnityEngine;

// A Color with a default that can be overridden, e.g. per level in the inspector.
[Serializable]
public struct OverridableColor
{
    public Color defaultValue;
    public bool overrideEnabled;
    public Color overrideValue;

    public Color Value => overrideEnabled ? overrideValue : defaultValue;

    public static implicit operator OverridableColor(Color value) => new OverridableColor { defaultValue = value };
}
