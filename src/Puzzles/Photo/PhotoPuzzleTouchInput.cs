/*
 * Turns drags on the polaroid, from touch or the controller's left stick, into canvas-space
 * positions and shake events. Setup wires the touchable's drag events and must be called first.
 * OnDragBegin locks onto one touch, HandleDrag reports each position and counts shakes as strokes
 * longer than 80 canvas units that reverse direction, and OnDragEnd releases the touch. The stick
 * feeds HandleDrag through a reserved pseudo touch, so both inputs share the shake logic and only
 * one drag runs at a time.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Puzzles.Photo
{
    public class PhotoPuzzleTouchInput : ControllerInputMonoBehaviour
    {
        #region Constants 

        /// <summary>
        /// Reference canvas size; screen deltas are scaled into it so the thresholds behave the
        /// same on any screen size.
        /// </summary>
        private const float CANVAS_HEIGHT = 1080;
        private const float CANVAS_WIDTH = 1920;
        private const float DELTA_THRESHOLD = 80;
        private const float DOT_PRODUCT_THRESHOLD = 1;
        private const float DRAG_RETURN_TIME = 1;
        private const float CONTROLLER_DRAG_LIMITS = 500;
        private const float CONTROLLER_DRAG_SPEED = 12f;

        #endregion 
        public delegate void DragAction(Vector2 position);

        #region Events 

        public DragAction OnDragEvent;
        public Action OnShakeEvent;
        public Action OnDragEndEvent;
        public Action OnDragBeginEvent;

        #endregion 
        #region Parameters 

        private Touchable _touchable;

        /// <summary>
        /// Offset of the item from its initial position when the drag began, so a drag picked up
        /// mid-animation doesn't snap the item back.
        /// </summary>
        private Vector2 _dragOffset;

        private TouchInfo _touchInfo;
        /// <summary>
        /// Screen point where the last counted stroke started; it moves each time a stroke passes
        /// the threshold.
        /// </summary>
        private Vector2 _shakePosition;
        private Vector2 _shakeDirection;
        private Vector2 _initialPosition;
        private Transform _transform;
        private Vector2 _lastDragPosition;
        private bool _hasShaken;

        private TouchInfo _controllerTouchInfo;
        private Vector3 _lastTargetPosition;
        private bool _controllerDragging;

        #endregion 

        #region Getter / Setters 

        public bool IsDragging => _touchInfo != null;

        #endregion
        public void Setup(Vector2 initialPosition, Touchable touchable, Transform itemTransform)
        {
            _initialPosition = initialPosition;
            _touchable = touchable;
            _transform = itemTransform;

            _touchable.OnDragBeginEvent += OnDragBegin;
            _touchable.OnDragEvent += OnDrag;
            _touchable.OnDragEndEvent += OnDragEnd;
        
            // Fixed id -100 marks the controller pseudo touch, and OnDragEnd matches it like any
            // finger.
            _controllerTouchInfo = new TouchInfo(-100);
        }

        #region MonoBehaviour Callbacks 

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (ControllerInputEnabled)
            {
                // Dead zone of 0.2 on either stick axis.
                if (Mathf.Abs(ControllerUtils.LeftAxis.x) > 0.2f || Mathf.Abs(ControllerUtils.LeftAxis.y) > 0.2f)
                {
                    if (!_controllerDragging)
                    {
                        OnDragBegin(_controllerTouchInfo);
                        // Anchors shake detection at the initial position in screen space,
                        // matching the screen positions passed to HandleDrag below.
                        _shakePosition = CanvasToScreen(_initialPosition);
                    }

                    _controllerDragging = true;

                    Vector2 targetPosition = _initialPosition + ControllerUtils.LeftAxis * CONTROLLER_DRAG_LIMITS;
                    // Smooths toward the target, covering about 20% of the gap per frame at 60 fps
                    // (12/60). The result is then clamped to a 500-unit circle: a full diagonal of
                    // (1, 1) targets about 707 units out and is pulled back to 500.
                    Vector2 lerpedPosition = Vector2.Lerp(_lastTargetPosition, targetPosition, LocalDeltaTime * CONTROLLER_DRAG_SPEED);

                    if ((lerpedPosition - _initialPosition).sqrMagnitude > (CONTROLLER_DRAG_LIMITS * CONTROLLER_DRAG_LIMITS))
                    {
                        lerpedPosition = _initialPosition + (lerpedPosition - _initialPosition).normalized * CONTROLLER_DRAG_LIMITS;
                    }

                    // The offset is converted to screen space only so HandleDrag can convert it
                    // back, so the reported position is lerpedPosition plus _dragOffset.
                    HandleDrag(CanvasToScreen(lerpedPosition), CanvasToScreen(lerpedPosition - _initialPosition));
                    _lastTargetPosition = lerpedPosition;

                }
                else
                {
                    if (_controllerDragging)
                    {
                        OnDragEnd(_controllerTouchInfo);
                    }

                    // Reset so the next stick push smooths out from the initial position.
                    _lastTargetPosition = _initialPosition;
                    _controllerDragging = false;
                }
            }
        }

        #endregion 
        #region Touch Methods 

        private static Vector2 CanvasToScreen(Vector2 canvasVector)
        {
            // For example, on a 1280×720 screen, canvas (960, 540) maps to (640, 360).
            return new Vector2(canvasVector.x / CANVAS_WIDTH * Screen.width, canvasVector.y / CANVAS_HEIGHT * Screen.height);
        }

        private void OnDrag(TouchInfo touch)
        {
            if (!IsDragging) return;
            if (touch.fingerId != _touchInfo.fingerId) return;

            HandleDrag(touch.position, touch.lifetimeDeltaPosition);
        }

        private void HandleDrag(Vector2 position, Vector2 lifetimeDeltaPosition)
        {
            if (!IsDragging) return;

            Vector2 delta = lifetimeDeltaPosition;
            delta = new Vector2(delta.x / Screen.width * CANVAS_WIDTH, delta.y / Screen.height * CANVAS_HEIGHT);

            OnDragEvent?.Invoke(_initialPosition + delta + _dragOffset);

            Vector2 shakeDelta = position - _shakePosition;
            shakeDelta = new Vector2(shakeDelta.x / Screen.width * CANVAS_WIDTH, shakeDelta.y / Screen.height * CANVAS_HEIGHT);

            bool validDelta = shakeDelta.magnitude > DELTA_THRESHOLD;
            // A dot product below 0 means the stroke turns more than 90° from the previous one.
            // Example on a 960×540 screen: 50 px right is 100 canvas units, over 80, so the first
            // shake fires. Then 45 px back left is -90 units with a dot of -1, so another shake
            // fires. Another 45 px left has a dot of 1 and only moves the anchor.
            bool validDotProduct = Vector2.Dot(_shakeDirection, shakeDelta.normalized) < 0;

            if (validDelta)
                _shakePosition = position;
    
            if (validDelta && (!_hasShaken || validDotProduct))
            {
                _shakeDirection = shakeDelta.normalized;
                _hasShaken = true;
                OnShakeEvent?.Invoke();
            }
        }

        private void OnDragBegin(TouchInfo touch)
        {
            // Only the first touch is tracked; other touches are ignored until it ends.
            if (IsDragging) return;

            _touchInfo = touch;
            _shakePosition = touch.position;
            _dragOffset = (Vector2)_transform.localPosition - _initialPosition;
            OnDragBeginEvent?.Invoke();
        }
        private void OnDragEnd(TouchInfo touch)
        {
            if (!IsDragging) return;
            // A null touch ends whatever drag is active.
            if (touch != null && touch.fingerId != _touchInfo.fingerId) return;

            _touchInfo = null;
            // Clearing this lets the first stroke of the next drag count as a shake regardless of
            // direction.
            _hasShaken = false;
            OnDragEndEvent?.Invoke();
        }

        #endregion 
    } 
}
