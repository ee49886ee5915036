/*
 * Declares an empty component marked to run in edit mode; it adds no behaviour of its own.
 */
using UnityEngine;

namespace Levels.Argument
{
    [ExecuteInEditMode]
    public class ArgumentLevelColorManager : AbstractMonoBehaviour
    {
        
    }
}
