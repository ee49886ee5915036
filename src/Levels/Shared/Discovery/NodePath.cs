/*
 * Maps a fraction t in 0..1 to the point at that share of the length of a polyline through the
 * node transforms. RecalculatePositions snapshots the nodes' world positions, optionally smooths
 * them and caches the total length, also in edit mode. Nodes moved afterwards are not followed
 * until it runs again.
 */
using System.Linq;
using UnityEngine;

namespace Levels.Shared.Discovery
{
    [ExecuteInEditMode]
    public class NodePath : AbstractPath
    {
        // Refs
        [SerializeField] private Transform[] _nodes;

        // Properties
        [SerializeField] private Color _color = Color.white;
        [SerializeField] private float _smoothness;
        
        private float _pathLength;
        private Vector3[] _positions;

        protected override void Awake()
        {
            base.Awake();

            RecalculatePositions();
        }

        public override void RecalculatePositions()
        {
            _positions = _nodes.Select(n => n.position).ToArray();

            if (_smoothness > 0)
            {
                _positions = MathUtils.SmoothPath(_positions, _smoothness);
            }

            _pathLength = MathUtils.GetPathDistance(_positions);
        }

        public override Vector3 GetPointAlongPath(float t)
        {
            // Rebuilds lazily. If all nodes coincide, the length stays zero and this rebuild
            // repeats on every call.
            if (_positions == null || _pathLength == 0)
            {
                RecalculatePositions();
            }
            
            return GetPointAlongPath(_positions, t);
        }

        private Vector3 GetPointAlongPath(Vector3[] path, float t)
        {
            if (t <= 0)
            {
                return path[0];
            }

            if (t >= 1)
            {
                return path[path.Length - 1];
            }
            
            float totalDistance = _pathLength;
            float currentDistance = 0;

            for (int i = 1; i < path.Length; ++i)
            {
                float distance = Vector3.Distance(path[i - 1], path[i]);

                // The first segment whose end fraction passes t holds the point: segments of 3 and
                // 1 at t = 0.5 end at 0.75 and 1, so the first segment is chosen.
                if ((currentDistance + distance) / totalDistance > t)
                {
                    return Vector3.Lerp(path[i - 1], path[i], MathUtils.GetPercentage(currentDistance / totalDistance, (currentDistance + distance) / totalDistance, t));
                }

                currentDistance += distance;
            }
            
            // Reached when rounding leaves the summed fractions just under t.
            return path[path.Length - 1];
        }
    }
}
