/*
 * Draws the navigation route and two markers: a current-position marker that trails the timeline
 * through an arrival behaviour, and a target pin at the raw timeline progress. Both positions are
 * rescaled so the timeline's dead-battery location lands at a given fraction of the navigation
 * path. They are then used to split the path into a travelled line and a line ahead that meet at
 * the current point. The pin shrinks away when the current marker reaches it and grows back when
 * they part; Hide fades and lowers everything over one second, and Setup must run before Update.
 */
using System.Collections;
using Puzzles.Timeline;
using UnityEngine;
using System.Linq;
using UnityEngine.PlayerLoop;

namespace Levels.Discovery2
{
    public class Discovery2LevelNavigationLine : AbstractMonoBehaviour
    {
        private const float SMOOTHING = 5.0f;
        private const float PIN_HIDE_TIME = 0.5f;
        /// <summary>
        /// Path-fraction distance under which the pin counts as reached.
        /// </summary>
        private const float PIN_HIDE_RADIUS = 0.01f;
        
        [Header("Object references")]
        [SerializeField] private LineRenderer _lineTravelled;
        [SerializeField] private LineRenderer _lineAhead;
        [SerializeField] private Transform _targetIndicator;
        [SerializeField] private Transform _currentIndicator;
        
        [Header("Smoothing properties")]
        [SerializeField] private ArrivalBehaviour _arrivalBehaviour;
        
        private TimelinePuzzle _timeline;
        private Discovery2LevelTimelineController _controller;
        
        private float _currentPosition;
        private IEnumerator _indicatorCoroutine;
        /// <summary>
        /// Tracks the pin's intended visibility, so a show or hide tween starts only when that
        /// changes and not on every frame.
        /// </summary>
        private bool _showingPin = true;
        private float _deadBatteryNavLineLocation;

        protected override void Update()
        {
            base.Update();

            UpdateArrival();
            UpdateIndicators();
            UpdateLineRenderers();
        }
        
        internal void Setup(TimelinePuzzle timelinePuzzle, Discovery2LevelTimelineController controller, float deadBatteryNavLineLocation)
        {
            _timeline = timelinePuzzle;
            _controller = controller;
            _deadBatteryNavLineLocation = deadBatteryNavLineLocation;
        }

        public void Hide()
        {
            Vector3 startPos = transform.position;
            Vector3 endPos = startPos + Vector3.down * 0.1f;


            SpriteRenderer currentIndicator = _currentIndicator.GetComponentInChildren<SpriteRenderer>();
            SpriteRenderer targetIndicator = _targetIndicator.GetComponentInChildren<SpriteRenderer>();
            
            // t runs from 1 to 0 over one second, fading the lines and both markers and moving
            // this object 0.1 units down.
            Easing.TweenValue(1.0f, 0.0f, 1, Easing.Type.Linear, ( t) =>
            {
                _lineAhead.material.SetFloat("_Alpha", t);
                _lineTravelled.material.color = new Color(_lineTravelled.material.color.r, _lineTravelled.material.color.g, _lineTravelled.material.color.b, t);
                targetIndicator.color = new Color(targetIndicator.color.r, targetIndicator.color.g, targetIndicator.color.b, t);
                currentIndicator.color = new Color(currentIndicator.color.r, currentIndicator.color.g, currentIndicator.color.b, t);
                transform.position = Vector3.Lerp(endPos, startPos, t);
            });
        }

        private void UpdateArrival()
        {
            // Eased version of timeline progress, so the current marker lags behind the target
            // pin.
            _currentPosition = _arrivalBehaviour.UpdatePosition(_timeline.Progress);
        }
        
        private void UpdateIndicators()
        {
            if(_targetIndicator != null)
            {
                _targetIndicator.position = _controller.Points.GetPointAlongPath(TargetUsedPosition);

                // Both positions are read after this frame's arrival update, so the comparison
                // uses current values.
                if(_showingPin && Mathf.Abs(CurrentUsedPosition - TargetUsedPosition) < PIN_HIDE_RADIUS)
                {
                    HideTargetIndicator();
                }
                else if(!_showingPin && Mathf.Abs(CurrentUsedPosition - TargetUsedPosition) > PIN_HIDE_RADIUS)
                {
                    ShowTargetIndicator();
                }
            }

            if(_currentIndicator != null)
            {
                _currentIndicator.position = _controller.Points.GetPointAlongPath(CurrentUsedPosition);   
            }
        }
        
        private void UpdateLineRenderers()
        {
            if(_lineTravelled != null)
            {
                // Path vertices up to the current index plus the exact current point, so the
                // travelled line ends at the marker.
                Vector3[] pathTravelled = _controller.Points.Take(GetIndexAlongPath(_controller.Points, CurrentUsedPosition) + 1).Concat(new[] {_controller.Points.GetPointAlongPath(CurrentUsedPosition)}).ToArray();
                _lineTravelled.positionCount = pathTravelled.Length;
                _lineTravelled.SetPositions(pathTravelled);   
            }

            if(_lineAhead != null)
            {
                // Remaining vertices reversed and then the current point, so this line runs from
                // the path's end back to the marker and meets the travelled line there.
                Vector3[] pathAhead = _controller.Points.Skip(GetIndexAlongPath(_controller.Points, CurrentUsedPosition) + 1).Reverse().Concat(new[] {_controller.Points.GetPointAlongPath(CurrentUsedPosition)}).ToArray();
                _lineAhead.positionCount = pathAhead.Length;
                _lineAhead.SetPositions(pathAhead);
            }
        }

        /// <summary>
        /// Maps timeline progress onto the navigation path so that DeadBatteryLocation lands at
        /// _deadBatteryNavLineLocation; with 0.5 and 0.8, progress 0.25 gives 0.4. The mapping is
        /// unclamped, so progress past the dead-battery point extrapolates beyond it.
        /// </summary>
        private float CurrentUsedPosition => Mathf.LerpUnclamped(0, _deadBatteryNavLineLocation, _currentPosition / _controller.DeadBatteryLocation);
        
        private float TargetUsedPosition => Mathf.LerpUnclamped(0, _deadBatteryNavLineLocation, _timeline.Progress / _controller.DeadBatteryLocation);

        private void HideTargetIndicator()
        {
            _showingPin = false;
            
            // Stops any running scale tween so two tweens don't fight. The new tween starts from
            // the current scale, so reversing mid-tween causes no jump.
            if(_indicatorCoroutine != null)
            {
                StopCoroutine(_indicatorCoroutine);
            }
            
            _indicatorCoroutine = _targetIndicator.tweenScale_cr(_targetIndicator.localScale, Vector3.zero, PIN_HIDE_TIME, Easing.Type.BackIn);
            StartCoroutine(_indicatorCoroutine);
        }
        
        private void ShowTargetIndicator()
        {
            _showingPin = true;
            
            if(_indicatorCoroutine != null)
            {
                StopCoroutine(_indicatorCoroutine);
            }
            
            _indicatorCoroutine = _targetIndicator.tweenScale_cr(_targetIndicator.localScale, Vector3.one, PIN_HIDE_TIME, Easing.Type.BackOut);
            StartCoroutine(_indicatorCoroutine);
        }
        
        /// <summary>
        /// Same arc-length search as the stream uses: the index of the last vertex at or before
        /// fraction t, returning the first or last index at the ends.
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
