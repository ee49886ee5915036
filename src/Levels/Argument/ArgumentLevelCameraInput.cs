/*
 * Scrolls the level camera horizontally, driven either by touch or mouse drags with inertia or by
 * the controller's left stick, and writes the result to the camera's x position each LateUpdate.
 * The position is clamped elastically to MinPosition and MaxPosition, so overshoot is squeezed and
 * pulled back rather than cut off. When scrolling comes to rest at MinPosition with no touch held,
 * the component disables itself and raises OnRestedAtMin. Only one touch drives the scroll at a
 * time, tracked by finger id through TouchInputManager events.
 */
using UnityEngine;

namespace Levels.Argument
{
    public class ArgumentLevelCameraInput : ControllerInputMonoBehaviour
    {
        private const float SCROLL_INERTIA = 10f;
        private const float ELASTIC_STRENGTH = 1f;

        private const float CONTROLLER_SCROLL_SPEED = 0.3f;
        private const float CONTROLLER_SCROLL_SPEED_FAST = 1f;

        TouchInfo _currentTouch;
        float _dragStartPosition;
        float _scrollPosition;
        float _scrollVelocity;
        private float _lastTouchingTime;
        private bool _scrollEnabled;
        private TouchHintHelper _touchHintHelper;
        
        public bool ScrollingEnabled
        {
            get
            {
                return _scrollEnabled;
            }

            set
            {
                // Disabling drops any held touch and momentum and stops the hint. In both cases
                // the scroll position is resynced to the camera's current x. _touchHintHelper is
                // created in Start, so this setter depends on Start having run.
                if(!value)
                {
                    _currentTouch = null;
                    _dragStartPosition = 0f;
                    _scrollVelocity = 0f;
                    _touchHintHelper.TouchHint.Stop();
                }

                _scrollEnabled = value;
                _scrollPosition = LevelCamera.Instance.transform.position.x;
                this.ControllerInputEnabled = value;

                if(value)
                {
                    _touchHintHelper.PlayTouchHint(() => _scrollEnabled);
                }
            }
        }

        public float ScrollPosition
        {
            get
            {
                return _scrollPosition;
            }
        }

        public float MinPosition
        {
            get;
            set;
        }

        public float MaxPosition
        {
            get;
            set;
        }

        public event System.Action OnRestedAtMin;

        private bool _isTouching => _currentTouch != null;

        protected override void Start()
        {
            base.Start();

            TouchInputManager.Instance.OnTouchBeginEvent += OnTouchBegin;
            TouchInputManager.Instance.OnTouchingEvent += OnTouching;
            TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;

            _touchHintHelper = new TouchHintHelper(this, 1f, 0f, false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (TouchInputManager.Instance != null)
            {
                TouchInputManager.Instance.OnTouchBeginEvent -= OnTouchBegin;
                TouchInputManager.Instance.OnTouchingEvent -= OnTouching;
                TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
            }
        }

        protected override void Update()
        {
            base.Update();

            // Unsubscribe touch in case the touch events failed
            if(_currentTouch != null && !TouchInputManager.Instance.IsTouching)
            {
                Debug.Log("Something went wrong. Unregistering touch.", this);
                _currentTouch = null;
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if(!ScrollingEnabled)
                return;

            if (GameCore.UsingTouch || GameCore.UsingMouse)
            {
                // Apply inertia.
                if (!_isTouching)
                {
                    _scrollPosition += _scrollVelocity;
                    _scrollVelocity = Mathf.Lerp(_scrollVelocity, 0f, Time.deltaTime * SCROLL_INERTIA);
                }
            }
            else if (GameCore.UsingController)
            {
                // The stick has a 0.1 dead zone; inside it the velocity is set to zero.
                if (ControllerInputEnabled && Mathf.Abs(ControllerUtils.LeftAxis.x) > 0.1f)
                {
                    // The right trigger blends the speed from 0.3 to 1. For example, with the
                    // stick fully right, no trigger, LocalDeltaTime of 0.02 and a range 10 wide,
                    // the delta is -0.006 and the velocity is -0.0006. The stick's direction is
                    // inverted and the step is divided by the range width.
                    float speed = Mathf.Lerp(CONTROLLER_SCROLL_SPEED, CONTROLLER_SCROLL_SPEED_FAST, ControllerUtils.RightTrigger);
                    float scrollDelta = -ControllerUtils.LeftAxis.x * LocalDeltaTime * speed;
                    _scrollVelocity = scrollDelta / Mathf.Abs(MaxPosition - MinPosition);
                    _scrollPosition += _scrollVelocity;
                }
                else
                {
                    _scrollVelocity = 0f;
                }
            }

            _scrollPosition = ElasticClamp(_scrollPosition, MinPosition, MaxPosition, ELASTIC_STRENGTH);
            LevelCamera.Instance.transform.position = LevelCamera.Instance.transform.position.Set(x: _scrollPosition);

            // The rest test requires no touch, a speed under 0.001 and a position within 0.001 of
            // MinPosition. If scrolling is enabled while the camera already sits at MinPosition,
            // the test passes on the next LateUpdate.
            if(!_isTouching && System.Math.Abs(_scrollVelocity) < 0.001f && System.Math.Abs(_scrollPosition - MinPosition) < 0.001f)
            {
                ScrollingEnabled = false;
                OnRestedAtMin?.Invoke();
            }
        }

        void OnTouchBegin(TouchInfo touch)
        {
            if(!ScrollingEnabled)
                return;

            // Return if we're already registering a touch.
            if(_isTouching)
                return;

            // Touches that carry a target are ignored here; only touches without one start a drag.
            if(touch.target != null)
                return;

            _currentTouch = touch;
            _dragStartPosition = _scrollPosition;
            _lastTouchingTime = Time.time;
        }

        void OnTouching(TouchInfo touch)
        {
            if(!ScrollingEnabled)
                return;

            if(!_isTouching)
                return;

            if(touch.fingerId != _currentTouch.fingerId)
                return;

            // The position follows the whole drag measured from where it started, not a sum of
            // per-frame deltas, so dragging right lowers the position. The latest frame's delta
            // becomes the fling velocity.
            _scrollPosition = _dragStartPosition - ScreenToWorldVector(touch.lifetimeDeltaPosition).x;
            _scrollVelocity = -ScreenToWorldVector(touch.deltaPosition).x;
            _lastTouchingTime = Time.time;
        }

        void OnTouchEnd(TouchInfo touch)
        {
            if(!_isTouching)
                return;

            if(touch.fingerId != _currentTouch.fingerId)
                return;

            _currentTouch = null;

            // If no drag update arrived for more than 0.3 seconds before release, momentum is
            // dropped so that a finger held still does not fling.
            if (Time.time - _lastTouchingTime > CONTROLLER_SCROLL_SPEED)
            {
                _scrollVelocity = 0f;
            }
        }

        /// <summary>
        /// Scales a screen delta by the world distance between two screen points one pixel apart
        /// vertically, measured at the camera's zoom distance.
        /// </summary>
        Vector2 ScreenToWorldVector(Vector2 screenDelta)
        {
            // Calculate a screen-to-world conversion factor
            Vector2 fromPoint = (Vector2)LevelCamera.Instance.Camera.ScreenToWorldPoint(new Vector3(0f, 0f, LevelCamera.Instance.DistanceZoom));
            Vector2 toPoint = (Vector2)LevelCamera.Instance.Camera.ScreenToWorldPoint(new Vector3(0f, 1f, LevelCamera.Instance.DistanceZoom));
            float screenToWorldRatio = Vector2.Distance(fromPoint, toPoint);

            return screenDelta * screenToWorldRatio;
        }

        /// <summary>
        /// Past a bound, an overshoot d becomes log10(1 + d) × strength. With max 10, a value of 19
        /// maps to 11. Because the result is stored and clamped again the next frame, 11 then
        /// becomes about 10.301, so the position creeps back to the bound.
        /// </summary>
        static float ElasticClamp(float value, float min, float max, float strength)
        {
            if(value < min)
            {
                value = min - Mathf.Log10(1f + Mathf.Abs(value - min)) * strength;
            }
            else if(value > max)
            {
                value = Mathf.Log10(1f + value - max) * strength + max;
            }

            return value;
        }
    }
}
