/*
 * Turns taps into positions along the level path. For each tap from the touch manager, the screen
 * point is placed at the camera's zoom distance and converted to world space. The nearest path
 * segment is found in 2D, the tap is projected onto it, and the result becomes a fraction of the
 * total path length passed to OnTapEvent. Setup must run before any tap so the points and segment
 * lengths are loaded.
 */
using UnityEngine;

namespace Levels.Discovery2
{
    public class Discovery2LevelNavigationInput : AbstractMonoBehaviour
    {
        /// <summary>
        /// Receives the tapped position as a fraction of the path's length.
        /// </summary>
        public InputHandler OnTapEvent;
        
        private Vector3[] _points;
        private float _pathDistance;
        private float[] _lineDistances;
        
        protected override void Start()
        {
            base.Start();
    
            TouchInputManager.Instance.OnTapEvent += HandleTap;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unsubscribes only while the manager instance still exists.
            if (TouchInputManager.Instance != null)
            {
                TouchInputManager.Instance.OnTapEvent -= HandleTap;
            }
        }
        
        internal void Setup(Discovery2LevelTimelineController controller)
        {
            _points = controller.Points;
            _pathDistance = _points.GetPathDistance();
        
            GetLineDistances();
        }
    
        private void HandleTap(TouchInfo touch)
        {
            Vector3 screenPosition = new Vector3(touch.position.x, touch.position.y, LevelCamera.Instance.DistanceZoom);
            Vector3 worldPosition = LevelCamera.Instance.Camera.ScreenToWorldPoint(screenPosition);
            float parameter = WorldPositionToParameter(worldPosition);
            
            if(OnTapEvent != null)
            {
                OnTapEvent(parameter);
            }
        }
    
        private void GetLineDistances()
        {
            // One length per segment, measured in 2D; WorldPositionToParameter sums these to turn
            // a segment and an offset into a path fraction.
            _lineDistances = new float[_points.Length - 1];
            float cumulativeDistance = 0.0f;
    
            for(int i = 0; i < _points.Length - 1; i++)
            {
                _lineDistances[i] = Vector2.Distance(_points[i], _points[i + 1]);
                cumulativeDistance += _lineDistances[i];
            }
        }
    
        private float WorldPositionToParameter(Vector2 position)
        {
            // The strict less-than keeps the earliest segment when two are equally near.
            int indexToUse = 0;
            float minimumPathDistance = Mathf.Infinity;

            for(int i = 0; i < _points.Length - 1; i++)
            {
                Vector2 a = _points[i];
                Vector2 b = _points[i + 1];
               
                float distance = MinimumDistance(a, b, position);

                if(distance < minimumPathDistance)
                {
                    minimumPathDistance = distance;
                    indexToUse = i;
                } 
            }
            
            // Fraction along the chosen segment, 0 at its start and 1 at its end.
            float line = ClosestPointOnLineParameter(_points[indexToUse], _points[indexToUse + 1], position);
            float positionOnPath = 0.0f;

            for(int i = 0; i < _lineDistances.Length; i++)
            {
                float distance = _lineDistances[i];
                if(i > indexToUse - 1)
                {
                    return (Mathf.Lerp(positionOnPath, positionOnPath + distance, line)) / _pathDistance;
                }
                
                positionOnPath += distance;
            }
            
            return 1;
        }

        //https://math.stackexchange.com/questions/330269/the-distance-from-a-point-to-a-line-segment
        private static float MinimumDistance(Vector2 v, Vector2 w, Vector2 p)
        {
            // Distance from p to its clamped projection on segment vw, so a point beyond either
            // end is measured to that end.
            return Vector2.Distance(p, v + ClosestPointOnLineParameter(v, w, p) * (w - v));
        }

        /// <summary>
        /// Projects p onto the line through v and w, clamped to the segment so 0 is v and 1 is w. A
        /// zero-length segment returns 0 rather than dividing by zero.
        /// </summary>
        private static float ClosestPointOnLineParameter(Vector2 v, Vector2 w, Vector2 p)
        {
            float parameter = Vector2.SqrMagnitude(w - v);

            if(parameter == 0)
            {
                return 0;
            }
        
            return Mathf.Clamp01(Vector2.Dot(p - v, w - v) / parameter);
        }

        private float DecimalPositionToNormalized(float t)
        {
            float positionOnPath = 0.0f;

            for(int i = 0; i < _lineDistances.Length; i++)
            {
                float distance = _lineDistances[i];
                positionOnPath += distance;
                
                if(t < positionOnPath)
                {
                    return Mathf.Lerp(i, i + 1, Mathf.InverseLerp(positionOnPath - distance, positionOnPath, t)) / _pathDistance;
                }
            }
            
            return _lineDistances.Length / _pathDistance;
        }
        
        /// <summary>
        /// Callback type for OnTapEvent, carrying the path fraction.
        /// </summary>
        public delegate void InputHandler(float lineParameter);
    }
}
