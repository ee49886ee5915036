/*
 * Declares an empty subclass of the abstract crush panel renderer.
 */
using UnityEngine;

namespace Levels.Crush
{
    public class CrushLevelPanelRendererHand : AbstractCrushLevelPanelRenderer
    {
        
    }
}
