using System;
using UnityEngine;

// A Vector2 that only applies when enabled.
[Serializable]
public struct ToggleVector2
{
    public bool enabled;
    public Vector2 value;
}
