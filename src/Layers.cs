/// <summary>
/// Unity layer indices by name; the values are indices, not bit masks.
/// </summary>
public enum Layers
{
    Default = 0,
    TransparentFX = 1,
    Ignore_Raycast = 2,
    Water = 4,
    UI = 5,
    Editor_Locked = 8,
    Render_Camera = 9,
    Trayed = 17,
    CollageMask = 18,
    PaintingMinigame = 22
}
