using UnityEngine;

/// <summary>
/// Implementation of the Crush level.
/// </summary>
namespace Levels.Crush
{
    public class CrushLevel : AbstractLevel
    {
        
    }
}
