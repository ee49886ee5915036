using System;
using UnityEngine;

// A colour that only applies when enabled.
[Serializable]
public struct ToggleColor
{
    public bool enabled;
    public Color value;

    public ToggleColor(bool enabled, Color value)
    {
        this.enabled = enabled;
        this.value = value;
    }
}
