/*
 * Base for paths mapping a parameter t to a point.
 */
using UnityEngine;

namespace Levels.Shared.Discovery {
    public abstract class AbstractPath : AbstractMonoBehaviour {
        public abstract Vector3 GetPointAlongPath(float t);

        public abstract void RecalculatePositions();
    }
}
