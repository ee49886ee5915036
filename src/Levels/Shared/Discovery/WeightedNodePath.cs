/*
 * Works like a plain node path, but multiplies each segment's length by a weight from
 * _nodeLengths. A heavier segment therefore takes a larger share of t, and an object driven by an
 * evenly rising t moves slower across it. Weights are spread over the segments in proportion to
 * their position, so they still apply after smoothing changes the point count.
 */
using System.Linq;
using UnityEngine;

namespace Levels.Shared.Discovery
{
    [ExecuteInEditMode]
    public class WeightedNodePath : AbstractPath
    {
        // Refs
        [SerializeField] private Transform[] _nodes;

        // Properties
        [SerializeField] private Color _colorFast = Color.white;
        [SerializeField] private Color _colorSlow = Color.black;
        [SerializeField] private float[] _nodeLengths;
        [SerializeField] private float _smoothness;
        
        private float _pathLength;
        private Vector3[] _positions;
        private float[] _positionLengths;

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

            _positionLengths = new float[_positions.Length - 1];
            _pathLength = 0;
            for (int i = 1; i < _positions.Length; ++i)
            {
                // Index = floor(weights * (i - 1) / points): with 5 points and 2 weights, segments
                // 0..3 get weights 0, 0, 0, 1. Dividing by the point count rather than the segment
                // count keeps the index below the array length, and at least one weight is
                // required.
                _positionLengths[i - 1] = _nodeLengths[Mathf.FloorToInt(Mathf.Lerp(0, _nodeLengths.Length, Mathf.InverseLerp(0, _positions.Length, i - 1)))];

                _pathLength += Vector3.Distance(_positions[i - 1], _positions[i]) * _positionLengths[i - 1];
            }
        }

        public override Vector3 GetPointAlongPath(float t)
        {
            // Rebuilds lazily, as in the unweighted path.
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
                // Uses the same weighting as the total, so the segment fractions sum to 1.
                float distance = Vector3.Distance(path[i - 1], path[i]) * _positionLengths[i - 1];

                if ((currentDistance + distance) / totalDistance > t)
                {
                    return Vector3.Lerp(path[i - 1], path[i], MathUtils.GetPercentage(currentDistance / totalDistance, (currentDistance + distance) / totalDistance, t));
                }

                currentDistance += distance;
            }
            
            return path[path.Length - 1];
        }
    }
}
