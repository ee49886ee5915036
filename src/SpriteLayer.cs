using UnityEngine;

/// <summary>
/// Sprite layer names in declared order, valued zero to three.
/// </summary>
public enum SpriteLayer {
    Background,
    Default,
    Foreground,
    Top,
}
