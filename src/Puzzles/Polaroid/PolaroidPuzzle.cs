/*
 * Runs a polaroid that develops as the player shakes the device or drags the picture. Selecting
 * the dot shows the image and starts the puzzle. From then on, every frame adds the change in
 * device acceleration to a fade value from 0 to 1, and drags add their pixel distance scaled by
 * _dragStrength. The image follows either the finger or a shake offset around its rest position.
 * When the fade reaches 1 the puzzle is marked solved and the image eases home. On completion, the
 * next touch release plays the solved animation and hides the dot.
 */
using UnityEngine;
using System;

namespace Puzzles.Polaroid
{
    public class PolaroidPuzzle : AbstractPuzzle
    {
        private const string IMAGE_TEMPLATE_PATH = "Puzzles/Polaroid/PolaroidPuzzleImageTemplate";
        private const string DOT_TEMPLATE_PATH = "Puzzles/Polaroid/PolaroidPuzzleDotTemplate";

        private const float COLLIDER_SIZE = 0.2f;
        /// <summary>
        /// Gyro user acceleration must exceed this magnitude before it pushes the image.
        /// SHAKE_STRENGTH is the per-second rate at which the offset eases toward that
        /// acceleration.
        /// </summary>
        private const float SHAKE_THRESHOLD = 0.5f;
        private const float SHAKE_STRENGTH = 2f;

        /// <summary>
        /// Raised once, the first time the fade value passes 0.5.
        /// </summary>
        public Action OnValueThresholdReached;

        [SerializeField]
        private Material _material;
        
        [Header("Shake properties")]
        [SerializeField]
        private float _shakeStrength = 0.01f;
        [SerializeField]
        private CameraRegionComponent _boundsRegion;
        
        [Header("Drag properties")]
        [SerializeField]
        private float _dragStrength = 0.001f;
        [SerializeField]
        private float _dragReturnTime = 0.5f;

        [Header("Image display animation")]
        [SerializeField]
        private PolaroidPuzzleImageExpandedDimensions _dimensions;
        
        [Header("Image solved animation")]
        [SerializeField]
        private float _solvedScale = 0.2f;
        [SerializeField]
        private float _solvedAnimationTime = 2f;
        [SerializeField]
        private Easing.Type _solvedAnimationEase = Easing.Type.QuadOut;
        [SerializeField]
        private float _textFadeTime = 1f;
        
        [SerializeField, HideInInspector]
        private PolaroidPuzzleImage _image;
        [SerializeField, HideInInspector]
        private PolaroidPuzzleDot _dot;

        private float _fadeValue;
        private Vector3 _previousAcceleration;
        private bool _valueThresholdReached;
        
        private Coroutine _dragReturnCoroutine;

        /// <summary>
        /// The grab point relative to the image's offset from rest, kept so the picture does not
        /// jump to the finger.
        /// </summary>
        private Vector2 _dragOffset;
        /// <summary>
        /// Despite its name, this is a position offset from the rest point, not a speed.
        /// </summary>
        private Vector2 _shakeVelocity;

        private TouchInfo _touchInfo;
        private bool _isTouching => _touchInfo != null;

        protected override void Awake()
        {
            base.Awake();
            
            // The image is shown before StartPuzzle runs, because both handlers are added in this
            // order.
            _dot.OnSelect += _image.Show;
            _dot.OnSelect += StartPuzzle;
            
            Touchable touchable = _image.GetComponentInChildren<Touchable>();
            if (touchable != null)
            {
                touchable.OnDragBeginEvent += OnDragBegin;
                touchable.OnDragEvent += OnDrag;
                touchable.OnDragEndEvent += OnDragEnd;
            }
            else
            {
                Debug.LogWarning("No Touchable on polaroid puzzle " + Name);
            }

            // Enables the gyro so Input.gyro.userAcceleration reports movement.
            if (SystemInfo.supportsGyroscope)
            {
                Input.gyro.enabled = true;
            }
        }

        protected override void Start()
        {
            base.Start();
            // Seeds the baseline so the first frame does not count the jump from zero acceleration
            // as a shake.
            _previousAcceleration = Input.acceleration;
        }

        protected override void Update()
        {
            base.Update();
            
            GetShake();
            
            CheckValueThreshold();
            // Reaching full fade solves the puzzle and sends the image back to its rest position.
            if (!_isSolved && _fadeValue >= 1f)
            {
                _isSolved = true;
                ResetPosition();
            }
        }
        
        private void OnDrag(TouchInfo touch)
        {
            if (_touchInfo == null || touch.fingerId != _touchInfo.fingerId)
            {
                return;
            }
            
            if (!enabled || IsSolved)
            {
                return;
            }
            // Stops any return tween so it does not fight the finger.
            if (_dragReturnCoroutine != null)
            {
                StopCoroutine(_dragReturnCoroutine);
            }

            _fadeValue = Mathf.Clamp01(_fadeValue + _dragStrength * touch.deltaPosition.magnitude);
            // Right after OnDragBegin this gives back the image's current position. With offset =
            // grab - (pos - end), the result is end + grab - grab + (pos - end) = pos.
            _image.transform.position = _dimensions.EndPosition + (Vector3)GetWorldPoint(touch.position) - (Vector3)_dragOffset;
        }

        private void OnDragBegin(TouchInfo touch)
        {
            // Only one finger drives the image at a time.
            if (_isTouching) return;
            
            _dragOffset = (Vector2)((Vector3)GetWorldPoint(touch.position) - (_image.transform.position - _dimensions.EndPosition));
            _touchInfo = touch;
        }

        private void OnDragEnd(TouchInfo touch)
        {
            if (_touchInfo == null || touch.fingerId != _touchInfo.fingerId)
            {
                return;
            }
            
            _touchInfo = null;
            ResetPosition();
        }

        private static Vector2 GetWorldPoint(Vector2 screenPoint)
        {
            return LevelCamera.Instance.Camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0));
        }

        private void ResetPosition()
        {
            // Tweens from wherever the image is to its rest position. Clearing the handle when it
            // finishes lets GetShake move the image again.
            _dragReturnCoroutine = _image.TweenPosition(_image.transform.position, _dimensions.EndPosition, _dragReturnTime, Easing.Type.QuadOut, null, () =>
            {
                _dragReturnCoroutine = null;
            });
        }
        
        private void GetShake()
        {
            if (IsSolved)
            {
                return;
            }
            
            // Raw acceleration change between frames. For example, going from (0,-1,0) to
            // (0.3,-1,0.4) gives 0.5, which with a strength of 0.01 adds 0.005 to the fade.
            float dValue = (_previousAcceleration - Input.acceleration).magnitude;
            _previousAcceleration = Input.acceleration;
            _fadeValue = Mathf.Clamp01(_fadeValue + _shakeStrength * dValue);
            _image.SetFade(_fadeValue);

            // Shaking still develops the photo during a drag or return, but position is left to
            // those.
            if (_isTouching || _dragReturnCoroutine != null)
            {
                return;
            }

            // Only the x and y of userAcceleration are used. A strong shake eases the offset
            // toward them, and a weak one eases it back to zero at rate 5.
            if (Input.gyro.userAcceleration.magnitude > SHAKE_THRESHOLD)
            {
                _shakeVelocity = Vector2.Lerp(_shakeVelocity, Input.gyro.userAcceleration, Time.deltaTime * SHAKE_STRENGTH);
            }
            else
            {
                _shakeVelocity = Vector2.Lerp(_shakeVelocity, Vector2.zero, Time.deltaTime * 5f);
            }

            if (_cameraRegion != null)
            {
                // The bounds are compared with the offset itself, not with the image's world
                // position.
                _shakeVelocity = ElasticClamp(_shakeVelocity, _cameraRegion.region.Bounds);
            }
            
            _image.transform.position = _dimensions.EndPosition + (Vector3)_shakeVelocity;
        }

        /// <summary>
        /// Past an edge, an overshoot d becomes log10(1 + d), so the point can drift outward but
        /// ever more slowly. For example, with max.x = 2 and x = 11, the overshoot of 9 becomes 1,
        /// giving 3.
        /// </summary>
        private static Vector2 ElasticClamp(Vector2 point, Bounds bounds)
        {
            float x = point.x;
            float y = point.y;
            if (x < bounds.min.x)
            {
                x = bounds.min.x - Mathf.Log10(1 + Mathf.Abs(x - bounds.min.x));
            }
            else if (x > bounds.max.x)
            {
                x = Mathf.Log10(1 + x - bounds.max.x) + bounds.max.x;
            }

            if (y < bounds.min.y)
            {
                y = bounds.min.y - Mathf.Log10(1 + Mathf.Abs(y - bounds.min.y));
            }
            else if (y > bounds.max.y)
            {
                y = Mathf.Log10(1 + y - bounds.max.y) + bounds.max.y;
            }
            
            return new Vector2(x, y);
        }

        protected override void OnPuzzleComplete()
        {
            base.OnPuzzleComplete();
            Debug.Log("Puzzle complete " + Name);
            
            // If a finger is still down at completion, dismissal is armed only after that touch
            // ends, so the release of the solving touch does not dismiss. The following release
            // then calls OnDismiss.
            if (TouchInputManager.Instance.IsTouching)
            {
                TouchInputManager.Instance.OnTouchEndEvent += EnableDismiss;
            }
            else
            {
                TouchInputManager.Instance.OnTouchEndEvent += OnDismiss;
            }
            
            Easing.TweenValue(0f, 1f, _textFadeTime, Easing.Type.Linear, _image.SetTextFade);
        }

        protected override void OnPuzzleStart()
        {
            base.OnPuzzleStart();
            enabled = true;
        }
        
        private void OnDismiss(TouchInfo touch)
        {
            // Unsubscribes first, so the solved animation plays only once.
            TouchInputManager.Instance.OnTouchEndEvent -= OnDismiss;
            
            _image.AnimateSolved();
            // The dot is hidden 1 second after the solved animation starts.
            TimeDelayedCallback(1f, () => { _dot.gameObject.SetActive(false); });
        }

        private void EnableDismiss(TouchInfo touch)
        {
            TouchInputManager.Instance.OnTouchEndEvent += OnDismiss;
            TouchInputManager.Instance.OnTouchEndEvent -= EnableDismiss;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (TouchInputManager.Instance != null)
            {
                TouchInputManager.Instance.OnTouchEndEvent -= EnableDismiss;
                TouchInputManager.Instance.OnTouchEndEvent -= OnDismiss;
            }
        }

        private void CheckValueThreshold()
        {
            if (_valueThresholdReached) return;

            if (_fadeValue > 0.5f)
            {
                _valueThresholdReached = true;
                if (OnValueThresholdReached != null)
                {
                    OnValueThresholdReached();
                }
            }
        }
    }
}
