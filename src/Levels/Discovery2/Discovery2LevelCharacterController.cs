/*
 * Moves the player character through the level. Each frame it places this object along the
 * timeline's start-to-end line, bobs the animator child on walking or floating curves, raises it
 * toward hover or flight heights, and sets animator parameters from timeline progress. When the
 * timeline enters its Notes state, the character plays a headphone removal and detaches its
 * movement transform. One second later it starts taking stick, d-pad or touch input to walk right
 * or fly, checking note collisions as it moves. UpdateShadow advances a Walking, Floating, Flying
 * state that resizes the collider and brings in the shadow, and Setup must supply the timeline
 * before the first Update.
 */
using System;
using Rewired;
using Systems.DialogueBox;
using UnityEngine;

namespace Levels.Discovery2
{
    public class Discovery2LevelCharacterController : AbstractMonoBehaviour
    {
        private const string ANIMATOR_FLOAT_SPEED = "Speed";
        
        private const string ANIMATOR_TRIGGER_REMOVE_HEADPHONES = "Remove Headphones";
        private const string ANIMATOR_BOOL_HOVERING = "Hovering";
        private const string ANIMATOR_BOOL_FLYING = "Flying";
        /// <summary>
        /// Used as a Lerp factor times Time.deltaTime, so at 1 and 60 fps the flying offset closes
        /// about 1/60 of its remaining gap each frame.
        /// </summary>
        private const float FLYING_OFFSET_SMOOTHING = 1f;
        /// <summary>
        /// Floor for the flying offset while hovering, so the character keeps at least this lift
        /// even as it eases toward _floatingHeight.
        /// </summary>
        private const float FLOATING_OFFSET_MIN = 0.16f;

        [SerializeField] private Animator _animator;
        [SerializeField] private ArrivalBehaviour _arrivalBehaviour;
        [SerializeField] private BoxCollider2D _collider;
        [SerializeField] private float _walkingMagnitude = 0.05f;
        [SerializeField] private float _walkingFrequency = 1.0f;
        [Header("Floating and walking curves")]
        [SerializeField] private AnimationCurve _walkingCurve;
        [SerializeField] private AnimationCurve _floatingCurve;
        [SerializeField] private float _floatingMagnitude = 0.05f;
        [SerializeField] private float _floatingFrequency = 1.0f;
        [SerializeField] private float _floatingHeight = 0.5f;
        [SerializeField] private float _flyingHeight = 0.5f;
        [Header("Shadow")]
        [SerializeField] private GameObject _shadow;
        [SerializeField] private Color _shadowFloatingColor;
        [SerializeField] private Color _shadowFlyingColor;
        [SerializeField] private Vector3 _shadowFloatingSize;
        [SerializeField] private Vector3 _shadowFlyingSize;
        [Header("Controller Input")]
        [SerializeField] private float _walkingSpeed = 0.5f;
        [SerializeField] private float _flyingSpeed = 0.7f;
        [SerializeField] private float _flyingLerpStrength = 1f;
        
        private Discovery2LevelTimelineController _timeline;
        /// <summary>
        /// Local y of the animator transform, rebuilt every frame from a curve sample plus
        /// _flyingOffset.
        /// </summary>
        private float _bounceOffset;
        /// <summary>
        /// _isRemovingHeadphones is set on the frame the trigger fires so it fires only once;
        /// _hasRemovedHeadphones turns true one second later and unlocks player movement.
        /// </summary>
        private bool _hasRemovedHeadphones;
        private bool _isRemovingHeadphones;
        private float _flyingOffset;
        private State _currentState = State.Walking;
        private SpriteRenderer[] _shadowSprites;
        private float _yPositionLimit;
        private Transform _movementTransform;
        /// <summary>
        /// Animator Speed value; UpdateMovement resets it to 0 each frame and sets it to the
        /// input's x only when walking actually moves the character.
        /// </summary>
        private float _characterWalkSpeed;
        private Vector3 _lockedPosition;
        private float _currentLerpValue;

        /// <summary>
        /// Furthest-right world position reached so far; Update replaces it only when the movement
        /// transform's x goes past it.
        /// </summary>
        public Vector3 MovementPosition { get; private set; }

        private const float BASE_Y_POS = -0.376f;
        /// <summary>
        /// Maps world y to a clamped height: y = -0.088 gives (-0.088 + 0.376) / 0.576 = 0.5, and
        /// anything below the base reads 0 while anything above a ratio of 0.6 reads 0.6.
        /// </summary>
        public float MovementHeight => Mathf.Clamp((_movementTransform.position.y - BASE_Y_POS) / (0.16f + 0.416f), 0, 0.6f);

        protected override void Awake()
        {
            base.Awake();

            _shadowSprites = _shadow.GetComponentsInChildren<SpriteRenderer>(true);
            _shadow.SetActive(false);
            _collider.isTrigger = true;
            // The animator's parent is the transform that input moves; the animator itself only
            // carries the vertical bob as a local offset under it.
            _movementTransform = _animator.transform.parent;
            MovementPosition = _movementTransform.position;
        }

        protected override void Update()
        {
            base.Update();

            if (MovementPosition.x < _movementTransform.position.x)
            {
                MovementPosition = _movementTransform.position;
            }

            // The arrival behaviour turns raw timeline progress into the eased fraction used to
            // place this object between the timeline's start and end positions.
            transform.position = Vector3.Lerp(_timeline.CharacterStartPosition, _timeline.CharacterEndPosition, _arrivalBehaviour.UpdatePosition(_timeline.Progress));
            UpdateMovement();

            if (_timeline.Progress < _timeline.DeadBatteryLocation)
            {
                // The walking bob is scaled by the arrival behaviour's speed, so it fades out as
                // the character slows to a stop.
                _bounceOffset = _walkingCurve.Evaluate(Time.time * _walkingFrequency) * _walkingMagnitude * _arrivalBehaviour.SpeedParameter;
            }

            // Checked after the walking branch, so once hovering starts the floating curve
            // replaces the walking bob.
            if (_timeline.Progress >= _timeline.HoveringLocation)
            {
                _bounceOffset = _floatingCurve.Evaluate(Time.time * _floatingFrequency) * _floatingMagnitude;
            }

            // Flying takes precedence over hovering, and in both cases the offset eases toward its
            // height rather than snapping, for example rising from 0.16 toward 0.5.
            if (_timeline.Progress > _timeline.FlyingLocation)
            {
                _flyingOffset = Mathf.Lerp(_flyingOffset, _flyingHeight, Time.deltaTime * FLYING_OFFSET_SMOOTHING);
            } else if (_timeline.Progress > _timeline.HoveringLocation)
            {
                _flyingOffset = Mathf.Max(Mathf.Lerp(_flyingOffset, _floatingHeight, Time.deltaTime * FLYING_OFFSET_SMOOTHING), FLOATING_OFFSET_MIN);
            }

            // The rise is added on top of the bob, so the character keeps bobbing at whatever
            // height it has reached.
            _bounceOffset += _flyingOffset;
            
            _animator.transform.SetLocalPosition(y: _bounceOffset);
            _animator.SetFloat(ANIMATOR_FLOAT_SPEED, _characterWalkSpeed);
            
            _animator.SetBool(ANIMATOR_BOOL_HOVERING, _timeline.Progress > _timeline.HoveringLocation);
            _animator.SetBool(ANIMATOR_BOOL_FLYING, _timeline.Progress > _timeline.FlyingLocation);

            // Runs once on entering the Notes state; the flag set next stops the trigger and the
            // unparenting from repeating while the one-second delay runs.
            if (!_hasRemovedHeadphones && !_isRemovingHeadphones && _timeline.CurrentState == Discovery2LevelTimelineController.LevelState.Notes)
            {
                _isRemovingHeadphones = true;
                // UpdateMovement stays locked until this delayed callback sets the flag.
                this.RunDelayed(() => _hasRemovedHeadphones = true, 1.0f);
                _animator.SetTrigger(ANIMATOR_TRIGGER_REMOVE_HEADPHONES);
                // SetParent with worldPositionStays true keeps the character where it is on screen
                // at the moment it is detached.
                _movementTransform.SetParent(null, true); // unparent character from animator bounce so we have fine control over walking/flying
            }

            // Runs after the animator parameters are set, so state changes and the shadow position
            // use this frame's progress.
            UpdateShadow();
        }

        internal void Setup(Discovery2LevelTimelineController timeline)
        {
            _timeline = timeline;
        }

        /// <summary>
        /// Moves the character from input only after the headphones are off, outside the Complete
        /// state, and while no dialogue box is open. In each of those blocked cases the note
        /// collision check is skipped and the walk speed stays 0.
        /// </summary>
        private void UpdateMovement()
        {
            _characterWalkSpeed = 0.0f;
            if (!_hasRemovedHeadphones || _timeline.CurrentState == Discovery2LevelTimelineController.LevelState.Complete) return;
            if (DialogueBoxUI.IsActive)
            {
                return;
            }

            Vector2 direction = GetDirection();

            // Walking allows only rightward motion: y is dropped and negative x is zeroed, so
            // input of (-0.5, 0.8) moves nothing and leaves the walk speed at 0.
            if (_currentState == State.Walking) // walk to right
            {
                Vector2 movement = direction * LocalDeltaTime * _walkingSpeed;
                if (_currentState == State.Walking)
                {
                    movement.y = 0;
                    if (movement.x < 0)
                    {
                        movement.x = 0;
                    }
                }
                if (movement != Vector2.zero)
                {
                    _characterWalkSpeed = direction.x;
                }
            
                _movementTransform.transform.localPosition = _movementTransform.localPosition + (Vector3) movement;
            }
            else // fly to right and up
            {
                // Floating and flying share this path: the candidate position is clamped, then
                // approached by a Lerp so the character trails the input.
                Vector2 movement = direction * LocalDeltaTime * _flyingSpeed;
                Vector3 nextPosition = _movementTransform.localPosition + (Vector3) movement;

                // This point is 1.1 units left of this object in world space. The movement
                // transform has no parent by the time movement runs, so its localPosition is its
                // world position and the two compare directly.
                Vector3 minimumWorldViewPosition = transform.TransformPoint(Vector3.left * 1.1f);
                
                // Flying may descend to -1.34 while floating stops at -0.65; both share the 0.3
                // ceiling below.
                if (_currentState == State.Flying)
                {
                    if (nextPosition.y < -1.34f)
                    {
                        nextPosition.y = -1.34f;
                    }
                }
                else
                {
                    if (nextPosition.y < -0.65f)
                    {
                        nextPosition.y = -0.65f;
                    }
                }

                if (nextPosition.y > 0.3f)
                {
                    nextPosition.y = 0.3f;
                }

                // Keeps the character from drifting more than that margin to the left of the
                // timeline-driven object.
                if (nextPosition.x < minimumWorldViewPosition.x)
                {
                    nextPosition.x = minimumWorldViewPosition.x;
                }

                // With LocalDeltaTime 0.02 and a strength of 1, the character covers 2% of the way
                // to the clamped target this frame.
                nextPosition = Vector3.Lerp(_movementTransform.localPosition, nextPosition, LocalDeltaTime * _flyingLerpStrength);
                
                _movementTransform.transform.localPosition = nextPosition;
            }
            
            CheckMusicCollisions();
        }

        /// <summary>
        /// On a controller, the direction is the left stick, with any pressed d-pad direction
        /// overriding that axis at full strength. On touch, it is the unit vector from the
        /// character's screen position toward the first touch, or zero when that touch is not
        /// active.
        /// </summary>
        private Vector2 GetDirection()
        {
            if (GameCore.UsingController)
            {
                Vector2 direction = ControllerUtils.LeftAxis;
                if (ControllerUtils.DpadRight)
                {
                    direction.x = 1.0f;
                } else if (ControllerUtils.DpadLeft)
                {
                    direction.x = -1.0f;
                }
                if (ControllerUtils.DpadUp)
                {
                    direction.y = 1.0f;
                } else if (ControllerUtils.DpadDown)
                {
                    direction.y = -1.0f;
                }

                return direction;
            }
            else
            {
                if (!TouchInputManager.Instance.GetTouch(0).active) return Vector2.zero;

                Vector3 position = LevelCamera.Instance.Camera.WorldToScreenPoint(_movementTransform.position);
                Vector2 direction = (TouchInputManager.Instance.GetTouch(0).position - (Vector2) position);
                // The vector is normalized, so touch speed does not depend on how far the finger
                // is from the character.
                return direction.normalized;
            }
        }

        private void CheckMusicCollisions()
        {
            // Bounds is a struct, so flattening z here only changes the box sent to the spawner,
            // putting it on the z = 0 plane.
            Bounds bounds = _collider.bounds;
            bounds.center = new Vector3(bounds.center.x, bounds.center.y, 0);
            Shared.Discovery.MusicSpawner.Instance.CheckCollisionWithNotes(bounds);
        }

        /// <summary>
        /// Advances the state at most one step per call and never backward: Walking becomes
        /// Floating past the hovering location, and Floating becomes Flying past the flying
        /// location. Each step swaps the collider shape. The shadow appears on floating and tweens
        /// from its floating to its flying look over one second on flying, and it follows the
        /// character in x only, keeping its own y and z.
        /// </summary>
        private void UpdateShadow()
        {
            if (_currentState == State.Walking && _timeline.Progress > _timeline.HoveringLocation)
            {
                _currentState = State.Floating;
                _collider.offset = new Vector2(-0.04f, 0);
                _collider.size = new Vector2(0.28f, 1.69f);
                _shadow.SetActive(true);
            } else if (_currentState == State.Floating && _timeline.Progress > _timeline.FlyingLocation)
            {
                _collider.offset = new Vector2(0f, 0.08f);
                _collider.size = new Vector2(1.27f, 0.78f);
                _currentState = State.Flying;
                Easing.TweenValue(0, 1, 1.0f, Easing.Type.Linear, SetShadow);
            }
            
            Vector3 shadowPos = _shadow.transform.position;
            shadowPos.x = _movementTransform.position.x;
            _shadow.transform.position = shadowPos;
        }
        
        /// <summary>
        /// Tween callback: 0 gives the floating size and colour and 1 the flying ones, applied to
        /// every shadow sprite collected in Awake, including inactive ones.
        /// </summary>
        private void SetShadow(float value)
        {
            _shadow.transform.localScale = Vector3.Lerp(_shadowFloatingSize, _shadowFlyingSize, value);
            foreach (SpriteRenderer sRenderer in _shadowSprites)
            {
                sRenderer.color = Color.Lerp(_shadowFloatingColor, _shadowFlyingColor, value);
            }
        }

        public void OverridePosition(float position)
        {
            _arrivalBehaviour.Override(position, 0f);
        }
        
        /// <summary>
        /// Only UpdateShadow changes this, and only forward; UpdateMovement reads it to choose
        /// walking or flying rules.
        /// </summary>
        private enum State
        {
            Walking,
            Floating,
            Flying
        }
    }
}
