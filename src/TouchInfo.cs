/*
 * Tracks one pointer's state across frames, fed by a Unity Touch, by a mouse button, or by a
 * synthetic RawTouch. Each frame PreUpdate clears the per-frame values and marks the touch
 * inactive. A following Update copies the new sample in, marks the touch active and routes it by
 * phase to handlers: Began resets the touch, while Moved, Stationary, Ended and Canceled advance
 * the drag state. ReTouch and OverrideDrag queue one-shot overrides that the next Update consumes.
 * The first replaces the incoming sample, and the second replaces the drag state after phase
 * handling. Taps and long presses are pushed in from outside through the internal handlers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchInfo
{
    /// <summary>
    /// NotDragging until movement passes the drag threshold, then Began until the next Moved or
    /// Stationary update makes it Dragging, and Ended when the touch ends or is canceled; Ended
    /// stays until the next Began resets it.
    /// </summary>
    public enum DragState
    {
        NotDragging,
        Began,
        Dragging,
        Ended,
    }

    public enum LongPressState
    {
        None,
        LongPressed,
    }

    /// <summary>
    /// Plain copy of a touch sample with settable fields, so samples can come from a Unity Touch or
    /// be built for mouse input and ReTouch.
    /// </summary>
    public struct RawTouch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
        public float maximumPossiblePressure { get; set; }
        public float altitudeAngle { get; set; }
        public float azimuthAngle { get; set; }
        public float radius { get; set; }
        public float radiusVariance { get; set; }
        public Vector2 rawPosition { get; set; }

        public RawTouch(Touch touch)
        {
            this.altitudeAngle = touch.altitudeAngle;
            this.azimuthAngle = touch.azimuthAngle;
            this.deltaPosition = touch.deltaPosition;
            this.deltaTime = touch.deltaTime;
            this.fingerId = touch.fingerId;
            this.maximumPossiblePressure = touch.maximumPossiblePressure;
            this.phase = touch.phase;
            this.position = touch.position;
            this.pressure = touch.pressure;
            this.radius = touch.radius;
            this.radiusVariance = touch.radiusVariance;
            this.rawPosition = touch.rawPosition;
            this.tapCount = touch.tapCount;
            this.type = touch.type;
        }

        /// <summary>
        /// Builds a synthetic sample: pressure is 1 while held and 0 for Ended or Canceled,
        /// rawPosition equals position, and deltaTime is this frame's Time.deltaTime. The stylus,
        /// radius and tap fields stay at zero.
        /// </summary>
        public RawTouch(int fingerId, TouchPhase phase, Vector2 position, Vector2 deltaPosition)
        {
            this.fingerId = fingerId;
            this.phase = phase;
            this.position = position;
            this.deltaPosition = deltaPosition;
            this.deltaTime = Time.deltaTime;
            this.altitudeAngle = 0;
            this.azimuthAngle = 0;
            this.maximumPossiblePressure = 1;
            this.pressure = phase == TouchPhase.Ended || phase == TouchPhase.Canceled ? 0 : 1;
            this.radius = 0;
            this.radiusVariance = 0;
            this.rawPosition = position;
            this.tapCount = 0;
            this.type = TouchType.Direct;
        }
    }

    public bool active { get; private set; }

    public int fingerId { get; private set; }
    public TouchPhase phase { get; private set; }
    public TouchType type { get; private set; }
    public int rawTapCount { get; private set; }
    /// <summary>
    /// Read from the tap manager, which HandleTap feeds; separate from rawTapCount, which is
    /// whatever the incoming sample reported.
    /// </summary>
    public int tapCount { get { return this._tapManager.Count; } }
    public float startTime { get; private set; }
    public float endTime { get; private set; }
    /// <summary>
    /// endTime moves to Time.time on every Update, so lifetime grows while the touch keeps being
    /// updated and stops at its last update; right after Began both times are equal, giving 0.
    /// </summary>
    public float lifetime { get { return this.endTime - this.startTime; } }
    public float deltaTime { get; private set; }
    public Vector2 startPosition { get; private set; }
    public Vector2 position { get; private set; }
    public Vector2 rawPosition { get; private set; }
    public Vector2 deltaPosition { get; private set; }
    public Vector2 lifetimeDeltaPosition { get { return position - startPosition; } }
    /// <summary>
    /// Sum of |dx| + |dy| over every update since Began, so a move of (3, -4) adds 7, not 5.
    /// </summary>
    public float lifetimeDistance { get; private set; }
    public float pressure { get; private set; }
    public float maximumPossiblePressure { get; private set; }
    public float altitudeAngle { get; private set; }
    public float azimuthAngle { get; private set; }
    public float radius { get; private set; }
    public float radiusVariance { get; private set; }
    public PointerEventData pointerData { get; private set; }
    public GameObject target { get; private set; }
    public Touchable targetTouchable { get; private set; }
    public GameObject dropTarget { get; private set; }
    public Touchable dropTargetTouchable { get; private set; }
    public DragState dragState { get; private set; }
    public LongPressState longPressState { get; private set; }

    /// <summary>
    /// Drag threshold in the same units as positions; without a manager instance it comes from the
    /// DPI, e.g. a DPI of 300 gives 6.
    /// </summary>
    private float _minDragDistance {
        get
        {
            if (TouchInputManager.Instance != null)
            {
                return TouchInputManager.Instance.MinDragDistance;
            }

            return 0.02f * TouchInputManager.GetDPI();
        }
    }

    private TouchInputManager.TapManager _tapManager = new TouchInputManager.TapManager();

    /// <summary>
    /// One-shot overrides: each is set by ReTouch or OverrideDrag and cleared by the Update that
    /// applies it.
    /// </summary>
    private RawTouch? _touchOverride;
    private GameObject _touchOverrideTarget;
    private DragState? _dragOverride;

    /// <summary>
    /// Starts inactive in the Ended phase, which also makes UpdateWithMouse skip this touch until
    /// its button is held.
    /// </summary>
    public TouchInfo(int id)
    {
        this.active = false;
        this.fingerId = id;
        this.phase = TouchPhase.Ended;
        this.type = TouchType.Direct;
        this.dragState = DragState.NotDragging;
        this.longPressState = LongPressState.None;
        this.rawTapCount = 0;
        this.startTime = 0;
        this.endTime = 0;
        this.deltaTime = 0;
        this.position = Vector2.zero;
        this.rawPosition = Vector2.zero;
        this.deltaPosition = Vector2.zero;
        this.lifetimeDistance = 0;
        this.pressure = 1;
        this.maximumPossiblePressure = 1;
        this.altitudeAngle = 0;
        this.azimuthAngle = 0;
        this.radius = 0;
        this.radiusVariance = 0;
    }

    /// <summary>
    /// Moves the target and both positions without a phase change. Start and current position
    /// become equal, so lifetimeDeltaPosition reads zero, while lifetimeDistance and the drag state
    /// stay as they were.
    /// </summary>
    public void OverrideTargetForController(GameObject targetOverride, Vector2 positionOverride)
    {
        target = targetOverride;
        position = positionOverride;
        startPosition = positionOverride;

        targetTouchable = Touchable.GetTouchable(target);
    }

    public void ReTouch()
    {
        ReTouch(null);
    }

    /// <summary>
    /// Restarts a live touch in place: the next Update ignores its incoming sample and handles a
    /// Began at the current position. That resets start time, drag state, long-press state and
    /// target, and a non-null target replaces the one found under the pointer.
    /// </summary>
    public void ReTouch(GameObject target)
    {
        if (!active || phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
        {
            Debug.LogWarning("[TouchInfo] ReTouch can only be called if touch is active!");
            return;
        }

        // The current position with a zero delta means the restart reports no movement.
        _touchOverride = new RawTouch(fingerId, TouchPhase.Began, position, Vector2.zero);
        _touchOverrideTarget = target;
    }

    /// <summary>
    /// The value is written after phase handling in the next Update, so it wins over whatever
    /// MoveDrag or EndDrag set for that update.
    /// </summary>
    public void OverrideDrag(DragState state)
    {
        _dragOverride = state;
    }

    /// <summary>
    /// Returns every object the event system's raycasters hit at this touch's pointer data, not
    /// just the topmost one.
    /// </summary>
    public GameObject[] RaycastAll()
    {
        var results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pointerData, results);
        return results.Select(x => x.gameObject).ToArray();
    }

    /// <summary>
    /// Clears per-frame values. A touch with no Update after this stays inactive with zero pressure
    /// and delta, while its position and phase keep their last values.
    /// </summary>
    public void PreUpdate()
    {
        this.active = false;
        this.deltaPosition = Vector2.zero;
        this.deltaTime = 0;
        this.pressure = 0;
    }


    public void Update(Touch touch)
    {
        Update(new RawTouch(touch), touch.fingerId);
    }

    /// <summary>
    /// pointerId selects the event system pointer data, -1 for the mouse; the sample's fingerId can
    /// differ from it.
    /// </summary>
    public void Update(RawTouch touch, int pointerId)
    {
        // Update touch from override or default
        if (_touchOverride != null)
        {
            touch = _touchOverride.Value;
            _touchOverride = null;
        }

        this.active = true;

        // Touch info
        this.fingerId = touch.fingerId;

        // Pointer data
        var p = TouchInputManager.Instance.GetPointerData(pointerId);
        // A failed lookup keeps the previous pointer data. The update stops here only when none
        // was ever found, after the touch has already been marked active.
        if (p != null) pointerData = p;
        if (pointerData == null)
        {
            Debug.Log("NO POINTER DATA");
            return;
        }

        // Phase specific handling
        switch (touch.phase)
        {
            // Handlers run before position and lifetimeDistance are updated below, so they see the
            // values from the previous update.
            case TouchPhase.Began:
                HandleBegan(touch);
                break;
            case TouchPhase.Moved:
                HandleMoved(touch);
                break;
            case TouchPhase.Stationary:
                HandleStationary(touch);
                break;
            case TouchPhase.Ended:
                HandleEnded(touch);
                break;
            case TouchPhase.Canceled:
                HandleCanceled(touch);
                break;
        }

        // Update values
        this.phase = touch.phase;
        this.type = touch.type;
        this.rawTapCount = touch.tapCount;

        this.endTime = Time.time;
        this.deltaTime = touch.deltaTime;

        // On Began, HandleBegan already set position to the sample, so the delta is zero rather
        // than the jump from where the last touch ended.
        this.deltaPosition = touch.position - position;
        this.position = touch.position;
        this.rawPosition = touch.rawPosition;
        // Added after MoveDrag ran, so the drag threshold is checked against distance up to the
        // previous update. With a threshold of 5, a total of 4 plus a move of 3 starts the drag on
        // the next Moved, not this one.
        this.lifetimeDistance += Mathf.Abs(deltaPosition.x) + Mathf.Abs(deltaPosition.y);

        this.pressure = touch.pressure;
        this.maximumPossiblePressure = touch.maximumPossiblePressure;
        this.altitudeAngle = touch.altitudeAngle;
        this.azimuthAngle = touch.azimuthAngle;

        this.radius = touch.radius;
        this.radiusVariance = touch.radiusVariance;

        // Touch drag
        if (_dragOverride != null)
        {
            dragState = _dragOverride.Value;
            _dragOverride = null;
        }
    }

    void HandleBegan(RawTouch touch)
    {
        startPosition = touch.position;
        position = touch.position;
        lifetimeDistance = 0;

        startTime = Time.time;
        endTime = Time.time;

        dragState = DragState.NotDragging;
        longPressState = LongPressState.None;

        // The target is whatever the pointer data reports under the pointer when the touch begins;
        // later moves do not change it.
        target = pointerData.pointerEnter;

        if (_touchOverrideTarget != null)
        {
            target = _touchOverrideTarget;
            _touchOverrideTarget = null;
        }

        targetTouchable = null;
        if (target != null)
        {
            targetTouchable = Touchable.GetTouchable(target);
        }

        // Drop results from the previous touch are cleared, so they only ever describe the end of
        // this touch.
        dropTarget = null;
        dropTargetTouchable = null;
    }

    void HandleMoved(RawTouch touch)
    {
        MoveDrag();
    }

    void HandleStationary(RawTouch touch)
    {
        IdleDrag();
    }

    void HandleEnded(RawTouch touch)
    {
        EndDrag();
    }

    void HandleCanceled(RawTouch touch)
    {
        EndDrag();
    }

    
    /// <summary>
    /// Catch MouseButton(i) state, create and update touch
    /// </summary>
    public void UpdateWithMouse(int index)
    {
        // Abort if untracked touch already ended
        if (this.phase == TouchPhase.Ended || this.phase == TouchPhase.Canceled)
        {
            // Once ended, the touch is picked up again only while the button is held. A released
            // button produces no Update, so the touch stays inactive after PreUpdate.
            if (!(Input.GetMouseButton(index))) return;
        }

        var p = TouchInputManager.Instance.GetPointerData(-1);
        if (p == null) return;

        // Stays Ended if the button is neither down, held nor released this frame.
        TouchPhase phase = TouchPhase.Ended;
        Vector2 pos = p.position;
        Vector2 delta = p.delta;

        // Down is tested before held because the button also counts as held on its down frame.
        // Began takes the mouse position, and later phases take the pointer data position and
        // delta.
        if (Input.GetMouseButtonDown(index))
        {
            phase = TouchPhase.Began;
            pos = Input.mousePosition;
        }
        else if (Input.GetMouseButton(index))
        {
            if (p.delta.magnitude > 0)
            {
                phase = TouchPhase.Moved;
            }
            else
            {
                phase = TouchPhase.Stationary;
            }
        }
        else if (Input.GetMouseButtonUp(index))
        {
            phase = TouchPhase.Ended;
        }

        // The button index becomes the fingerId, and pointer id -1 makes Update read the mouse
        // pointer data.
        var touch = new RawTouch(index, phase, pos, delta);
        Update(touch, -1);
    }

    void MoveDrag()
    {
        // Moved starts a drag only once the accumulated distance reaches the threshold; any later
        // Moved turns Began into Dragging.
        if (dragState == DragState.NotDragging)
        {
            if (lifetimeDistance >= _minDragDistance)
            {
                dragState = DragState.Began;
            }
        }
        else
        {
            dragState = DragState.Dragging;
        }
    }

    void IdleDrag()
    {
        // A stationary touch never starts a drag, but keeps an existing one going as Dragging.
        if (dragState == DragState.NotDragging) return;
        dragState = DragState.Dragging;
    }

    void EndDrag()
    {
        // Only a touch that was dragging reports Ended and can get a drop target; an undragged
        // touch stays NotDragging.
        if (dragState != DragState.NotDragging)
        {
            dragState = DragState.Ended;

            // Dropped
            if (pointerData != null && pointerData.pointerCurrentRaycast.gameObject != null
                                    && pointerData.pointerCurrentRaycast.gameObject != target)
            {
                // A drop counts only when the raycast under the pointer hits an object other than
                // the touch's original target.
                dropTarget = pointerData.pointerCurrentRaycast.gameObject;
                if (dropTarget != null)
                {
                    dropTargetTouchable = Touchable.GetTouchable(dropTarget);
                }
            }
        }
    }


    /// <summary>
    /// Called from outside this class; tapCount reads the tap manager's count back.
    /// </summary>
    internal void HandleTap()
    {
        _tapManager.Tap();
    }

    /// <summary>
    /// Stays LongPressed until the next Began resets it to None.
    /// </summary>
    internal void HandleLongPress()
    {
        longPressState = LongPressState.LongPressed;
    }
}
