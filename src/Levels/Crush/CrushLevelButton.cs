/*
 * Declares an empty MonoBehaviour subclass that adds no members.
 */
using UnityEngine;

namespace Levels.Crush
{
    public class CrushLevelButton : AbstractMonoBehaviour
    {
        
    }
}
