using UnityEngine;

/// <summary>
/// Base class for a simple renderer of crush level panels.
/// </summary>
namespace Levels.Crush
{
    public abstract class AbstractCrushLevelPanelRenderer : AbstractMonoBehaviour
    {
        
    }
}
