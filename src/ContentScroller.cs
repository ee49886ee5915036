/*
 * Moves the level camera along the straight line between two camera region centers using one
 * normalized scroll value, where 0 is the start center and 1 the end center. Touch drags set the
 * value directly through TouchInputManager callbacks. LateUpdate adds fling inertia, mouse wheel
 * and left-stick input, pulls overshoot back with a logarithmic rubber band, places the camera and
 * raises edge and rest callbacks. SetInput turns scrolling on or off and re-reads the value from
 * wherever the camera currently is, so camera moves made elsewhere are picked up.
 */
using System;
using Systems.DialogueBox;
using UnityEngine;

public class ContentScroller : ControllerInputMonoBehaviour
{
    /// <summary>
    /// Per-second rate at which velocity left after a release is damped toward zero.
    /// </summary>
    private const float SCROLL_INERTIA = 5f;
    private const float ELASTIC_STRENGTH = 1f;
    /// <summary>
    /// Velocity at or below this counts as stopped for the rest callbacks.
    /// </summary>
    private const float VELOCITY_EPSILON = 0.0001f;
    private const float TOUCH_HINT_DELAY = 3f;
    /// <summary>
    /// Forward progress past the enable-time value that dismisses the touch hint; also the velocity
    /// bound IsAtEnd uses on controller.
    /// </summary>
    private const float TOUCH_HINT_THRESHOLD = 0.01f;
    /// <summary>
    /// World units per second at full stick; the fast value is reached with the right trigger fully
    /// pressed.
    /// </summary>
    private const float CONTROLLER_SCROLL_SPEED = 1.5f;
    private const float CONTROLLER_SCROLL_SPEED_FAST = 2f;

    [SerializeField] private bool _enabledOnStart;
    [Header("Bounds")]
    [SerializeField] private CameraRegionComponent _startRegion;
    [SerializeField] private CameraRegionComponent _endRegion;

    private bool _hasStarted;
    private bool _inputEnabled;
    private bool _scrollingEnabled;
    private bool _isAtStart;
    private bool _isAtEnd;
    private bool _isStoppedMoving;
    /// <summary>
    /// World distance between start and end centers, used to turn the normalized value into world
    /// units for the elastic clamp.
    /// </summary>
    private float _range;
    private float _scrollValue;
    private float _scrollStartValue;
    /// <summary>
    /// Scroll value at the last sync from the camera; UpdateTouchHint measures progress from here.
    /// </summary>
    private float _scrollValueOnEnabled;
    /// <summary>
    /// Change in scroll value per frame, not per second, since LateUpdate adds it directly each
    /// frame.
    /// </summary>
    private float _velocity;
    private float _lastTouchingTime;
    private Vector3 _scrollStartPosition;
    private TouchInfo _currentTouch;
    private CameraRegion _currentStartRegion;
    private CameraRegion _currentEndRegion;
    private TouchHintHelper _touchHintHelper;
    
    public Action OnScrolledToStart;
    public Action OnScrolledToEnd;
    public Action OnRestedOnStart;
    public Action OnRestedOnEnd;
    public Action OnStartRegionChanged;
    public Action OnEndRegionChanged;
    public Action OnScrollStarted;
    public Action OnScrollEnded;

    public static event Action<GameObject> OnScrollEventStarted;
    public static event Action<GameObject> OnScrollEventEnded;

    public delegate void ScrollAction(float currentScrollValue);
    public ScrollAction OnScrolled;

    #region Properties
    /// <summary>
    /// -1 when the start region is lower than the end, so pushing the stick or wheel up always
    /// moves toward whichever region lies higher.
    /// </summary>
    private int InvertedMultiplier => _startRegion.region.Position.y < _endRegion.region.Position.y ? -1 : 1;
    /// <summary>
    /// Vertical when the regions differ in height by more than 0.001; otherwise the stick's x axis
    /// drives scrolling and the mouse wheel is ignored.
    /// </summary>
    private bool VerticalScroll => Math.Abs(_startRegion.region.Position.y - _endRegion.region.Position.y) > 0.001f;

    /// <summary>
    /// Hides Behaviour.enabled: assigning through a ContentScroller reference only logs an error,
    /// while a reference typed as the base class still reaches the real property.
    /// </summary>
    public new bool enabled
    {
        set => Debug.LogError($"[{nameof(ContentScroller)}] Do not enable/disable this component using the enabled property. Use SetInput({value}) of StopImmediate() instead");
    }
    public bool IsInputEnabled => _inputEnabled;
    public bool IsBeingTouched => _currentTouch != null;
    /// <summary>
    /// Writing moves the camera at once, with no clamp and no OnScrolled call.
    /// </summary>
    public float ScrollValue
    {
        get { return _scrollValue; }
        set
        {
            _scrollValue = value;
            UpdateCameraPosition();
        }
    }
    /// <summary>
    /// Assigning a region re-syncs range and scroll value from the current camera position before
    /// notifying listeners; a null region falls back to the serialized one.
    /// </summary>
    public CameraRegion StartRegion
    {
        get { return _currentStartRegion; }
        set
        {
            _currentStartRegion = value;
            UpdateScrollerProperties();
            OnStartRegionChanged?.Invoke();
        }
    }
    public CameraRegion EndRegion
    {
        get { return _currentEndRegion; }
        set
        {
            _currentEndRegion = value;
            UpdateScrollerProperties();
            OnEndRegionChanged?.Invoke();
        }
    }
    /// <summary>
    /// True past 0.999 when a controller is in use with velocity under 0.01, or whenever no touch
    /// is held.
    /// </summary>
    public bool IsAtEnd => _scrollValue > 0.999 && ((GameCore.UsingController && Math.Abs(_velocity) < TOUCH_HINT_THRESHOLD) || !IsBeingTouched);
    #endregion

    #region Monobehaviour
    protected override void Awake()
    {
        base.Awake();

        // Region setup
        _currentStartRegion = _startRegion.region;
        _currentEndRegion = _endRegion.region;
        // Starting as stopped lets LateUpdate return early until scrolling is enabled.
        _isStoppedMoving = true;
    }

    protected override void Start()
    {
        base.Start();
        LevelManager.InitInput();
        
        // Touch Binding
        TouchInputManager.Instance.OnTouchBeginEvent += OnTouchBegin;
        TouchInputManager.Instance.OnTouchingEvent += OnTouching;
        TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;

        // Setup
        UpdateScrollerProperties();
        _hasStarted = true;
        // The helper receives the world offset from the start region to the end region.
        _touchHintHelper = new(this, EndRegion.Position.x - StartRegion.Position.x, EndRegion.Position.y - StartRegion.Position.y);

        // Keeps scrolling on if SetInput(true) came before Start, and replays it now that the
        // touch hint helper exists.
        SetInput(_scrollingEnabled || _enabledOnStart);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The manager can already be gone during teardown, in which case unsubscribing is skipped.
        if (TouchInputManager.Instance != null)
        {
            TouchInputManager.Instance.OnTouchBeginEvent -= OnTouchBegin;
            TouchInputManager.Instance.OnTouchingEvent -= OnTouching;
            TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
        }
    }
    
    /// <summary>
    /// Per frame: apply input or inertia, elastic-clamp, move the camera, then update edge and rest
    /// flags. It keeps running after input is disabled until leftover velocity has settled, and an
    /// open dialogue box pauses it entirely.
    /// </summary>
    protected override void LateUpdate()
    {
        base.LateUpdate();
        
        // If nothing's done, don't update
        if ((!_scrollingEnabled && _isStoppedMoving) || DialogueBoxUI.IsActive)
            return;
        
        // Update Scrolling
        if (GameCore.UsingTouch || GameCore.UsingMouse)
        {
            // Inertia and wheel apply only between touches; during a drag OnTouching sets the
            // value.
            if (!IsBeingTouched)
            {
                // Velocity
                _scrollValue += _velocity;
                // At 60 fps the factor is about 5/60 ≈ 0.083, so velocity loses roughly 8% each
                // frame.
                _velocity = Mathf.Lerp(_velocity, 0, Time.deltaTime * SCROLL_INERTIA);
                OnScrolled?.Invoke(_scrollValue);
                
                // Mouse wheel
                if (_scrollingEnabled && GameCore.UsingMouse && VerticalScroll && Math.Abs(Input.mouseScrollDelta.y) > 0.001f)
                {
                    // Wheel delta becomes a per-frame step normalized by the vertical gap between
                    // centers; e.g. delta 1, LocalDeltaTime 0.016 and a 10-unit gap give 0.016 /
                    // 10 × 2 = 0.0032, which then decays as inertia on later frames.
                    _velocity = -Input.mouseScrollDelta.y * InvertedMultiplier * LocalDeltaTime / Mathf.Abs(_currentEndRegion.Center.y - _currentStartRegion.Center.y) * 2f;
                    _scrollValue += _velocity;
                    // Keeps this wheel step inside 0..1; later inertia frames are left to the
                    // elastic clamp.
                    _scrollValue = Mathf.Clamp(_scrollValue, 0f, 1f);
                    OnScrolled?.Invoke(_scrollValue);
                }
            }
        }
        else if (GameCore.UsingController)
        {
            // Controller input
            if (_scrollingEnabled && ControllerInputEnabled &&
                (VerticalScroll && Mathf.Abs(ControllerUtils.LeftAxis.y) > 0.1f || !VerticalScroll && Math.Abs(ControllerUtils.LeftAxis.x) > 0.1f)) // Vertical
            {
                // Stick axis times LocalDeltaTime times a speed blended from 1.5 to 2 by the right
                // trigger gives world units moved this frame.
                float input = (VerticalScroll ? -ControllerUtils.LeftAxis.y * InvertedMultiplier : ControllerUtils.LeftAxis.x) * LocalDeltaTime * Mathf.Lerp(CONTROLLER_SCROLL_SPEED, CONTROLLER_SCROLL_SPEED_FAST, ControllerUtils.RightTrigger);
                // Dividing by the center gap on the scroll axis turns world units into scroll
                // value; e.g. full stick, trigger released, 0.02 s and a 10-unit gap give 1.5 ×
                // 0.02 / 10 = 0.003.
                if (VerticalScroll)
                    _velocity = input / Mathf.Abs(_currentEndRegion.Center.y - _currentStartRegion.Center.y);
                else
                    _velocity = input / Mathf.Abs(_currentEndRegion.Center.x - _currentStartRegion.Center.x);
                
                _scrollValue += _velocity;
                OnScrolled?.Invoke(_scrollValue);
            }
            else if (Math.Abs(_velocity) > 0f)
            {
                // Controller scrolling has no inertia: releasing the stick stops at once and
                // reports the scroll end a single time.
                _velocity = 0f;
                OnScrollEnded?.Invoke();
            }
        }
        
        // Elasto-clamp
        _scrollValue = ElasticClamp(_scrollValue, _range, ELASTIC_STRENGTH);
        // The clamp just above runs every frame, so overshoot keeps shrinking toward the bound;
        // e.g. 1 world unit past the start becomes −0.301, then −0.114, and so on.
        UpdateCameraPosition();

        // Scrolled to end event
        if (!_isAtEnd && _scrollValue >= 1)
        {
            // The flag latches so OnScrolledToEnd fires once per arrival and re-arms only after
            // the value drops below 1.
            _isAtEnd = true;
            OnScrolledToEnd?.Invoke();
            Debug.Log($"[CONTENT SCROLLER] {"Scrolled to end".Colored(MoreColors.Aquamarine)}", this);
        }
        else if (_isAtEnd && _scrollValue < 1)
            _isAtEnd = false;

        // Scrolled to start event
        if (!_isAtStart && _scrollValue <= 0)
        {
            // Same latch for the start edge, re-armed once the value rises above 0.
            _isAtStart = true;
            OnScrolledToStart?.Invoke();
            Debug.Log($"[CONTENT SCROLLER] {"Scrolled to start".Colored(MoreColors.Aquamarine)}", this);
        }
        else if (_isAtStart && _scrollValue > 0)
            _isAtStart = false;
        
        // Rest event
        if (!_isStoppedMoving && Math.Abs(_velocity) <= VELOCITY_EPSILON)
        {
            // Fires once when movement settles; it reads the edge flags set just above, so this
            // block must stay after them.
            _isStoppedMoving = true;
            if (_isAtEnd)
            {
                Debug.Log($"[CONTENT SCROLLER] {"Rested at end".Colored(MoreColors.MediumSeaGreen)}", this);
                OnRestedOnEnd?.Invoke();
            }
            if (_isAtStart)
            {
                Debug.Log($"[CONTENT SCROLLER] {"Rested at start".Colored(MoreColors.MediumSeaGreen)}", this);
                OnRestedOnStart?.Invoke();
            }
        }
        // Moving
        else if (_isStoppedMoving && Math.Abs(_velocity) > VELOCITY_EPSILON)
            _isStoppedMoving = false;
        
        // Touch hint
        UpdateTouchHint();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Re-reads the scroll value from the camera, which may have moved while the component was
        // disabled.
        UpdateScrollerProperties();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Drops any owned touch and stops the hint through SetInput(false).
        SetInput(false);
    }
    #endregion

    #region Events
    /// <summary>
    /// Claims a touch only when input is on, no other touch is owned and the touch hit no object;
    /// records the value and the point on the camera line that the drag is measured from.
    /// </summary>
    private void OnTouchBegin(TouchInfo touch)
    {
        // First check if scrolling is enabled
        if (!_inputEnabled)
            return;
        
        // Check if there is another touch active
        if (IsBeingTouched)
            return;

        // Don't begin scrolling if we have hit a gameobject
        if (touch.target != null)
            return;
        
        _currentTouch = touch;
        _scrollStartValue = _scrollValue;
        _scrollStartPosition = Vector3.LerpUnclamped(StartRegion.Center, EndRegion.Center, _scrollStartValue);
        _lastTouchingTime = Time.time;
        
        OnScrollStarted?.Invoke();
        OnScrollEventStarted?.Invoke(gameObject);
    }

    /// <summary>
    /// Recomputes the value from the touch's total movement since it began rather than per-frame
    /// deltas, so the content tracks the finger without drift.
    /// </summary>
    private void OnTouching(TouchInfo touch)
    {
        // First check if scrolling is enabled
        if (!_inputEnabled)
            return;

        // Check if it is being touched
        if (!IsBeingTouched)
            return;

        // Check if using the same touch
        if (touch != _currentTouch)
            return;

        // Subtracting the world-space drag moves the camera opposite the finger; the result is
        // then projected onto the start–end line.
        float percentage = InverseLerp(StartRegion.Center, EndRegion.Center, _scrollStartPosition - (Vector3)ScreenToWorldVector(touch.lifetimeDeltaPosition));
        // The frame-to-frame change becomes the fling velocity LateUpdate applies after release.
        _velocity = percentage - _scrollValue;
        _scrollValue = percentage;
        OnScrolled?.Invoke(_scrollValue);
        _lastTouchingTime = Time.time;
    }

    private void OnTouchEnd(TouchInfo touch)
    {
        // Check if using the same touch
        if (touch != _currentTouch)
            return;

        _currentTouch = null;
        // A finger held still for over 0.3 s before lifting cancels the fling.
        if (Time.time - _lastTouchingTime > 0.3f)
            _velocity = 0;
            
        OnScrollEnded?.Invoke();
        OnScrollEventEnded?.Invoke(gameObject);
    }

    #endregion
    
    #region Public Methods
    /// <summary>Smoothly enables or disables scrolling and input</summary>
    public void SetInput(bool isEnabled)
    {
        // Sets touch, scrolling and controller input together; velocity is left alone, so on touch
        // or mouse a fling already underway coasts to rest after disabling.
        _inputEnabled = isEnabled;
        _scrollingEnabled = isEnabled;
        ControllerInputEnabled = isEnabled;
        
        // Enabling re-syncs from the camera; the hint gets a predicate that reads
        // _scrollingEnabled, and the helper is still null before Start.
        if (isEnabled)
        {
            // Update parameters
            UpdateScrollerProperties();
            
            // Touch hint
            if (_scrollingEnabled)
                _touchHintHelper?.PlayTouchHint(() => _scrollingEnabled);
                
            return;
        }
        
        // Dropping the touch here raises no OnScrollEnded.
        _currentTouch = null;
        _touchHintHelper?.TouchHint.Stop();
    }

    /// <summary>Immediately stops scrolling. Used mostly for cutscenes.</summary>
    public void StopImmediate()
    {
        _scrollingEnabled = false;
        // Zeroing velocity, unlike SetInput(false) alone, halts any fling at once.
        _velocity = 0;
        SetInput(false);
    }
    #endregion

    #region Private Methods
    /// <summary>Update internal properties that are based on the external references of start, end, and regions</summary>
    private void UpdateScrollerProperties()
    {
        // Falls back to the serialized regions when a null region was assigned.
        if (StartRegion == null) _currentStartRegion = _startRegion.region;
        if (EndRegion == null) _currentEndRegion = _endRegion.region;
        UpdateRange();
        // Re-deriving the value keeps the camera where it is when bounds change; only the value is
        // reinterpreted against the new ends.
        UpdateScrollValueToCameraPosition();
    }

    private void UpdateRange()
    {
        _range = Vector3.Distance(StartRegion.Center, EndRegion.Center);
    }

    /// <summary>Call this method when level camera position is changed externally, so we can match the _scrollValue to it</summary>
    private void UpdateScrollValueToCameraPosition()
    {
        // Projects the camera onto the start–end line, so the value falls outside 0..1 when the
        // camera is beyond either end.
        _scrollValue = InverseLerp(StartRegion.Center, EndRegion.Center, LevelCamera.Instance.transform.position);
        _scrollValueOnEnabled = _scrollValue;
    }

    private void UpdateCameraPosition()
    {
        // Skips the move when a region is missing or the value is NaN or infinite, e.g. 0/0 from
        // InverseLerp or ElasticClamp when both centers coincide.
        if (StartRegion == null || EndRegion == null || float.IsNaN(_scrollValue) || float.IsInfinity(_scrollValue))
        {
            Debug.Log($"[{nameof(ContentScroller)}] No start or end region!{name}", this);
            return;
        }
        // LerpUnclamped lets elastic overshoot carry the camera past either end.
        LevelCamera.Instance.transform.position = Vector3.LerpUnclamped(StartRegion.Center, EndRegion.Center, _scrollValue);
    }

    private void UpdateTouchHint()
    {
        // Stops the hint once the value has moved more than 0.01 forward from its enable-time
        // value; moving backward never stops it.
        if (_scrollValue > _scrollValueOnEnabled + TOUCH_HINT_THRESHOLD)
            _touchHintHelper.TouchHint.Stop();
    }

    private static Vector2 ScreenToWorldVector(Vector2 screenDelta)
    {
        // Measures the world length of one screen pixel on the vertical axis at the camera's zoom
        // distance and scales both delta components by it.
        Vector2 zero = LevelCamera.Instance.Camera.ScreenToWorldPoint(new Vector3(0f, 0f, LevelCamera.Instance.DistanceZoom));
        Vector2 one = LevelCamera.Instance.Camera.ScreenToWorldPoint(new Vector3(0f, 1f, LevelCamera.Instance.DistanceZoom));
        float worldDistance = Vector2.Distance(zero, one);
        return screenDelta * worldDistance;
    }
    
    private static float InverseLerp(Vector3 a, Vector3 b, Vector3 value) 
    {
        // Scalar projection: 0 at a, 1 at b, points off the line project perpendicularly; e.g.
        // a=(0,0,0), b=(0,10,0), value=(3,5,0) gives 50/100 = 0.5.
        var ab = b - a;
        return Vector3.Dot(value - a, ab) / Vector3.Dot(ab, ab);
    }
    
    /// <summary>Elastic clamp according to the range. Strength parameter should be between 0-1</summary>
    private static float ElasticClamp(float value, float range, float strength = ELASTIC_STRENGTH)
    {
        // The rubber band works in world units: the value is scaled by range, clamped to [0,
        // range], then scaled back.
        return ElasticClamp(value * range, 0, range, strength) / range;
    }

    /// <summary>Clamps a number between a and b elastically. Strength parameter should be between 0-1</summary>
    private static float ElasticClamp(float value, float min, float max, float strength)
    {
        // Overshoot is replaced by its log10, so 9 units past the bound becomes 1 at strength 1;
        // lower strength blends toward the raw value.
        if (value < min)
        { // Elastic on lower end
            value = Mathf.Lerp(value, min - Mathf.Log10(1 + Mathf.Abs(value - min)), strength);
        }
        else if (value > max)
        { // Elastic on upper end
            value = Mathf.Lerp(value, Mathf.Log10(1 + value - max) * strength + max, strength);
        }

        return value;
    }
    #endregion
}
