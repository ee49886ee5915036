/*
 * Draws a music stream along the path stored in a LineRenderer, growing it as the level timeline
 * advances past the dead-battery point. Awake copies the renderer's authored points as the full
 * path. Each Update eases a 0 to 1 progress value toward its target, rebuilds the renderer from
 * the path's leading vertices plus one interpolated end point, and scrolls the texture. When
 * timeline progress reaches 1, a ten-second tween takes over and fills the line to the end; Setup
 * must provide the timeline before Update runs.
 */
using UnityEngine;

namespace Levels.Discovery2
{
    public class Discovery2LevelMusicStream : AbstractMonoBehaviour
    {
        private const Easing.Type END_STREAM_FILL_EASE = Easing.Type.QuadOut;
        private const float END_STREAM_FILL_TIME = 10.0f;
        private const float SMOOTHING = 1.0f;
        /// <summary>
        /// Offsetting the start just past the dead-battery location keeps the line empty until
        /// progress moves beyond it.
        /// </summary>
        private const float START_BUFFER = 0.01f;
        
        [SerializeField] private LineRenderer _lineRenderer;
        [SerializeField, Range(0, 1)] private float _endPosition = .8f;
        
        private Vector3[] _points;
        private float _lineProgress;
        private Discovery2LevelTimelineController _timeline;
        private bool _levelEnded;

        protected override void Awake()
        {
            base.Awake();

            // The authored positions are copied once as the full path, because UpdateLineRenderer
            // later overwrites the renderer with a shorter prefix.
            _points = new Vector3[_lineRenderer.positionCount];
            _lineRenderer.GetPositions(_points);
        }

        protected override void Update()
        {
            base.Update();

            UpdateProgress();
            UpdateLineRenderer();
            UpdateTexture();

            if (!_levelEnded && _timeline.Progress >= 1)
            {
                LevelEndAnimation();
            }
        }

        internal void Setup(Discovery2LevelTimelineController timeline)
        {
            _timeline = timeline;
        }

        private void UpdateProgress()
        {
            if (!_levelEnded)
            {
                // The target maps progress from DeadBatteryLocation + 0.01 up to 1 onto
                // 0.._endPosition. With DeadBatteryLocation 0.39 and progress 0.7, InverseLerp
                // gives 0.5 and the target is 0.4; the outer Lerp then closes a deltaTime share of
                // the gap each frame.
                _lineProgress = Mathf.Lerp(_lineProgress, Mathf.Lerp(0, _endPosition, Mathf.InverseLerp(_timeline.DeadBatteryLocation + START_BUFFER, 1, _timeline.Progress)), Time.deltaTime * SMOOTHING);
                _lineRenderer.enabled = _lineProgress > 0;
            }
        }

        private void UpdateTexture()
        {
            // Scrolls 0.05 per second and wraps at 1, so the pattern repeats every 20 seconds.
            _lineRenderer.material.mainTextureOffset = new Vector2(Mathf.Repeat(Time.time * 0.05f, 1.0f), 0.0f);
        }

        private void UpdateLineRenderer()
        {
            var points = new System.Collections.Generic.List<Vector3>();
            int length = GetIndexAlongPath(_points, _lineProgress);
            for (int i = 0; i <= length; ++i)
            {
                Vector3 point = _points[i];
                points.Add(point);
            }

            // Ends the line at the exact point for _lineProgress, between the last whole vertex
            // and the next one.
            points.Add(_points.GetPointAlongPath(_lineProgress));
            
            _lineRenderer.positionCount = points.Count;
            _lineRenderer.SetPositions(points.ToArray());
        }
        
        private void LevelEndAnimation()
        {
            // The flag is set first so UpdateProgress stops pulling the value back while the tween
            // writes it.
            _levelEnded = true;

            Easing.TweenValue(_endPosition, 1.0f, END_STREAM_FILL_TIME, END_STREAM_FILL_EASE, t => _lineProgress = t);
        }
        
                
        /// <summary>
        /// Returns the last vertex whose arc-length fraction does not exceed t. With segments of
        /// length 1, 1 and 2 (total 4) and t = 0.4, the first segment ends at 0.25 and the second
        /// at 0.5 &gt; 0.4, so the result is index 1. t &lt;= 0 and t &gt;= 1 return the first and
        /// last index.
        /// </summary>
        private static int GetIndexAlongPath(Vector3[] path, float t)
        {
            if(t <= 0)
            {
                return 0;
            }

            if(t >= 1)
            {
                return path.Length - 1;
            }

            float pathDistance = path.GetPathDistance();
            float distanceOverPath = 0.0f;
            for(int i = 1; i < path.Length; i++)
            {
                float distance = Vector3.Distance(path[i - 1], path[i]);

                if((distanceOverPath + distance) / pathDistance > t)
                {
                    return i - 1;
                }

                distanceOverPath += distance;
            }

            return path.Length - 1;
        }
    }
}
