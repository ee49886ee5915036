/*
 * Simulates one hinged flap that rotates about Y between 0 and plus or minus 180 degrees. Pointer
 * drags or the controller's left stick move it, and a gravity term pulls a released flap toward
 * whichever end it is nearer. Setup fixes the side sign and the start and target angles. Update
 * adds velocity and gravity to _rotation, clamps it, applies it to the transform and records the
 * farthest travel from start. The owning puzzle reads CurrentState, IsMoving and
 * GreatestDistanceFromStart and listens to the grab and stop events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Systems.DialogueBox;

namespace Puzzles.Box
{
    [RequireComponent(typeof(BoxCollider))]
    public class BoxPuzzleFlap : ControllerInputMonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool IsMoving
        {   
            get {
                // A flap lying still at its start angle still counts as moving, because it is 180
                // degrees from _targetRotation. Only a flap held at rest at the target end reports
                // false.
                return _interacting || Mathf.Abs(_velocity) > EPSILON || Mathf.Abs(_rotation - _targetRotation) > EPSILON;
            }
        }

        /// <summary>
        /// Largest |rotation - start| / 180 seen so far, from 0 to 1. It only ever grows.
        /// </summary>
        public float GreatestDistanceFromStart { get; private set; }

        private const float STATE_ROTATION_THRESSHOLD = 90;
        private const float MAX_ROTATION = 180;
        private const float VELOCITY_FALLOFF_SPEED = 5;
        private const float ROTATION_STRENGTH = 200;
        private const float GRAVITY_MAX = 7;
        private const float GRAVITY_LERP_SPEED = 1;
        private const float GRAVITY_INTERACTION_DELAY = 0;
        private const float CONTROLLER_STRENGTH = 600f;

        private const float EPSILON = 0.01f;

        private BoxCollider _collider;

        private int _side;
        private float _rotation;
        private float _startRotation;
        private float _velocity;
        private float _previousVelocity;
        private float _gravity;

        private float _lastInteractionTime;
        private bool _interacting;

        private float _targetRotation;
        private int _directionMultiplier;

        public event System.Action OnGrabEvent;
        public event System.Action OnStopMovingEvent;

        public BoxPuzzle.State CurrentState
        {
            get {
                // 90 degrees is the midpoint of the 0 to 180 range, so the state flips halfway
                // through the swing.
                return Mathf.Abs(_rotation) > STATE_ROTATION_THRESSHOLD ? BoxPuzzle.State.Opened : BoxPuzzle.State.Closed;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            _collider = GetComponent<BoxCollider>();
        }

        public void Setup(int side, BoxPuzzle.State startState)
        {
            _side = side;

            // For an Opened start, the flap begins at -180 * side (right -180, left +180) with
            // target 0. The direction multiplier of -1 reverses which stick direction grabs it.
            // For a Closed start, it begins at 0 and targets the open end.
            switch(startState)  {
                case BoxPuzzle.State.Opened: 
                {
                    _rotation = MAX_ROTATION * -side;
                    _targetRotation = 0;
                    _directionMultiplier = -1;
                    break;
                }

                case BoxPuzzle.State.Closed: 
                {
                    _rotation = 0;
                    _targetRotation = MAX_ROTATION * -side;
                    _directionMultiplier = 1;
                    break;
                }
            }

            _startRotation = _rotation;
        }

        protected override void Update()
        { 
            if(ControllerInputEnabled) {
                // Grabbing needs stick x * side * multiplier above 0.1. For example, a right flap
                // with a Closed start grabs when the stick is pushed right past 0.1. While held, x
                // = 1 at a delta of 0.016 gives -9.6 degrees per frame, toward -180.
                if(ControllerUtils.LeftAxis.x * _side * _directionMultiplier > 0.1f) {
                    if(!_interacting) {
                        // The first qualifying frame only grabs and adds no velocity. Dropping
                        // back under the threshold releases the flap.
                        OnPointerDown(null);
                    } else {
                        _velocity = ControllerUtils.LeftAxis.x * -1 * LocalDeltaTime * CONTROLLER_STRENGTH;
                    }
                } else {
                    if(_interacting) {
                        OnPointerUp(null);
                    }
                }
            }

            // max is the open end, -180 for the right flap and +180 for the left. The clamp below
            // uses the range [min(0,max), max(0,max)].
            float max = MAX_ROTATION * -_side;

            _rotation += _velocity;
            _rotation += _gravity;

            // Gravity builds only while the flap is released. Past 90 degrees, s = -side pushes it
            // toward the open end; below 90, it pushes back toward 0. For example, the right flap
            // at -100 gets s = -1, and gravity eases toward -7 per frame.
            if(!_interacting && Time.time - _lastInteractionTime > GRAVITY_INTERACTION_DELAY) {
                int s = Mathf.Abs(_rotation) > STATE_ROTATION_THRESSHOLD ? -_side : _side;
                _gravity = Mathf.LerpUnclamped(_gravity, GRAVITY_MAX * s, LocalDeltaTime * GRAVITY_LERP_SPEED);
            }

            // Undo velocity if you hit an end
            if(Mathf.Abs(_rotation) > MAX_ROTATION) {
                _velocity = 0;
                _gravity = 0;
            }

            // This fires on the frame _velocity falls to exactly 0 from a nonzero value, which the
            // end-stop reset above produces. The Lerp decay below only shrinks it gradually.
            if(_previousVelocity != 0 && _velocity == 0) {
                if(OnStopMovingEvent != null) {
                    OnStopMovingEvent();
                }
            }

            _previousVelocity = _velocity;

            // Decay runs after the stop check, so the stop event sees this frame's value. At a
            // delta of 0.016, about 92% of the velocity survives each frame.
            _velocity = Mathf.Lerp (_velocity, 0, VELOCITY_FALLOFF_SPEED * LocalDeltaTime);
            // The end check above runs on the unclamped value, so overshoot is detected before the
            // clamp hides it.
            _rotation = Mathf.Clamp(_rotation, Mathf.Min(0, max), Mathf.Max(0, max));

            transform.localEulerAngles = new Vector3(0, _rotation, 0);

            float dist = Mathf.Abs((_rotation - _startRotation) / MAX_ROTATION);
            if(dist > GreatestDistanceFromStart) {
                GreatestDistanceFromStart = dist;
            }

            // Opening a dialogue box mid-grab releases the flap, and gravity takes over.
            if(DialogueBoxUI.IsActive && _interacting) {
                OnPointerUp(null);
            }
        }

        public void DisableInput()
        {
            // Disabling the collider stops pointer events, and the flag stops stick input. The
            // flap is then released so it does not stay held.
            _collider.enabled = ControllerInputEnabled = false;
            OnPointerUp(null);
        }

        public void EnableInput()
        {
            _collider.enabled = ControllerInputEnabled = true;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Gravity is zeroed so a held flap is not pulled while being dragged. The controller
            // path also calls this with null eventData.
            _gravity = 0;
            _interacting = true;
            if(OnGrabEvent != null) {
                OnGrabEvent();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _interacting = false;
            _lastInteractionTime = Time.time;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if(!_interacting) {
                return;
            }

            // The drag delta is normalized by screen size. A 96 px drag on a 1920 px wide screen
            // gives 0.05, and times -200 that sets a velocity of -10 degrees, replacing the
            // previous value rather than adding to it.
            float x = GetNormalizedDelta(eventData.delta).x;
            _velocity = x * -1f * ROTATION_STRENGTH;
        }

        private Vector2 GetNormalizedDelta(Vector2 delta)
        {
            return new Vector2(delta.x / Screen.width, delta.y / Screen.height);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            CursorManager.Instance.MouseOver(gameObject);
        }

        public void OnPointerExit(PointerEventData eventData) 
        {
            CursorManager.Instance.MouseExit(gameObject);
        }
    }
}
