/*
 * Declares a component that adds no members to its base behaviour.
 */
using UnityEngine;

namespace Levels.Discovery2
{
    public class Discovery2LevelNavigationLinePoint : AbstractMonoBehaviour
    {
        
    }
}
