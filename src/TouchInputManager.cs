/*
 * Keeps a fixed pool of touch records, one for each finger id below the maximum. Each frame it
 * turns device touches into touch, drag, drop, tap and long-press events, or uses the left mouse
 * button when no touches are present. Every pointer also gets a PointerEventData, which is raycast
 * through the current EventSystem to find what the pointer is over and what it pressed. One
 * instance persists across scenes, and any duplicate destroys itself. RaiseEvents reads the phase,
 * drag and long-press state that each touch record holds after its update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TouchInputManager : AbstractMonoBehaviour
{
    public delegate void TouchHandler(TouchInfo touch);

    /// <summary>
    /// Counts consecutive taps. A tap within 0.3 s of the previous one adds one; otherwise the
    /// count restarts at 1. For example, taps at 0.0, 0.2 and 0.45 s give 1, 2 and 3, and another
    /// tap at 1.0 s gives 1 again. The float.MinValue start makes the very first tap count as 1.
    /// </summary>
    public class TapManager
    {
        private const float MULTI_TAP_TIME = 0.3f;

        private float _lastTapTime = float.MinValue;

        public int Count { get; private set; }

        public void Tap()
        {
            Count = Time.time - _lastTapTime <= MULTI_TAP_TIME ? Count + 1 : 1;
            _lastTapTime = Time.time;
        }
    }

    private const float DEFAULT_DPI = 160f;
    private const int MOUSE_POINTER_ID = -1;

    #region Fields
    [SerializeField] private int _maxTouches = 5;
    [Tooltip("Inches a touch travels before it counts as a drag.")]
    [SerializeField] private float _minDragInches = 0.02f;
    [SerializeField] private float _maxTapTime = 0.3f;
    [SerializeField] private float _longPressTime = 0.6f;

    private TouchInfo[] _touches;
    private readonly Dictionary<int, PointerEventData> _pointerData = new Dictionary<int, PointerEventData>();
    private readonly List<RaycastResult> _raycastResults = new List<RaycastResult>();
    #endregion

    #region Events
    public event TouchHandler OnTouchBeginEvent;
    public event TouchHandler OnTouchingEvent;
    public event TouchHandler OnTouchEndEvent;
    public event TouchHandler OnTapEvent;
    public event TouchHandler OnDragBeginEvent;
    public event TouchHandler OnDragEvent;
    public event TouchHandler OnDropEvent;
    public event TouchHandler OnDragEndEvent;
    public event TouchHandler OnLongPressEvent;
    #endregion

    #region Properties
    public static TouchInputManager Instance { get; private set; }

    public int MaxTouches => _maxTouches;
    /// <summary>
    /// Converts the threshold from inches to pixels. At 160 dpi, 0.02 inches is 3.2 pixels.
    /// </summary>
    public float MinDragDistance => _minDragInches * GetDPI();

    public bool IsTouching
    {
        get
        {
            foreach (TouchInfo touch in _touches)
            {
                if (touch.active && touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                    return true;
            }
            return false;
        }
    }
    #endregion

    public static float GetDPI()
    {
        // Screen.dpi is 0 when the platform cannot report it, so 160 is assumed instead.
        return Screen.dpi > 0 ? Screen.dpi : DEFAULT_DPI;
    }

    protected override void Awake()
    {
        base.Awake();

        // A second manager, such as one in a reloaded scene, destroys itself and leaves the first
        // in place.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        // Slots are indexed by finger id, so Update skips any id at or above _maxTouches.
        _touches = new TouchInfo[_maxTouches];
        for (int i = 0; i < _maxTouches; i++)
            _touches[i] = new TouchInfo(i);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Instance == this)
            Instance = null;
    }

    protected override void Update()
    {
        base.Update();

        // PreUpdate runs on every slot before new input arrives, including slots that get no touch
        // this frame.
        foreach (TouchInfo touch in _touches)
            touch.PreUpdate();

        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                if (touch.fingerId < 0 || touch.fingerId >= _maxTouches)
                    continue;

                UpdatePointer(touch.fingerId, touch.position, touch.phase);
                _touches[touch.fingerId].Update(touch);
                RaiseEvents(_touches[touch.fingerId]);
            }
        }
        else
        {
            // The mouse drives the first touch, as pointer -1.
            TouchPhase phase = Input.GetMouseButtonDown(0) ? TouchPhase.Began : Input.GetMouseButton(0) ? TouchPhase.Moved : TouchPhase.Ended;
            // While the button is up, the phase is Ended every frame, so the mouse pointer is
            // still raycast. Events are raised only while slot 0 reports itself active.
            UpdatePointer(MOUSE_POINTER_ID, Input.mousePosition, phase);
            _touches[0].UpdateWithMouse(0);
            if (_touches[0].active)
                RaiseEvents(_touches[0]);
        }
    }

    public TouchInfo GetTouch(int index)
    {
        return _touches[index];
    }

    public PointerEventData GetPointerData(int pointerId)
    {
        _pointerData.TryGetValue(pointerId, out PointerEventData data);
        return data;
    }

    private void UpdatePointer(int pointerId, Vector2 position, TouchPhase phase)
    {
        // A record is created on first use and kept for each pointer id. The mouse and each finger
        // therefore keep their own press data across frames.
        if (!_pointerData.TryGetValue(pointerId, out PointerEventData data))
        {
            data = new PointerEventData(EventSystem.current) { pointerId = pointerId, position = position };
            _pointerData.Add(pointerId, data);
        }

        // On Began the delta is zero, because the stored position may still be from an earlier
        // press.
        data.delta = phase == TouchPhase.Began ? Vector2.zero : position - data.position;
        data.position = position;

        // The topmost hit is what the pointer is over; a touch targets the Touchable (or relay) on it.
        _raycastResults.Clear();
        if (EventSystem.current != null)
            EventSystem.current.RaycastAll(data, _raycastResults);
        // RaycastAll returns the hits sorted, so index 0 is the topmost one. With no hits, an
        // empty RaycastResult leaves pointerEnter null.
        data.pointerCurrentRaycast = _raycastResults.Count > 0 ? _raycastResults[0] : new RaycastResult();
        data.pointerEnter = data.pointerCurrentRaycast.gameObject;

        // Press data is set only on Began, so pressPosition and pointerPress hold the start of the
        // gesture until the touch ends and pointerPress is cleared.
        if (phase == TouchPhase.Began)
        {
            data.pressPosition = position;
            data.pointerPress = data.pointerEnter;
        }
    }

    private void RaiseEvents(TouchInfo touch)
    {
        PointerEventData data = touch.pointerData;

        if (touch.phase == TouchPhase.Began)
            OnTouchBeginEvent?.Invoke(touch);
        else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            OnTouchingEvent?.Invoke(touch);

        // Drop fires before drag end, and only when a drop target was found.
        switch (touch.dragState)
        {
            case TouchInfo.DragState.Began:
                data.dragging = true;
                OnDragBeginEvent?.Invoke(touch);
                break;
            case TouchInfo.DragState.Dragging:
                OnDragEvent?.Invoke(touch);
                break;
            case TouchInfo.DragState.Ended:
                if (touch.dropTarget != null)
                    OnDropEvent?.Invoke(touch);
                OnDragEndEvent?.Invoke(touch);
                break;
        }

        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            // A tap is a touch that ended, never dragged and lasted at most _maxTapTime; a
            // cancelled touch is never a tap. With the default of 0.3 s, a touch held 0.25 s is a
            // tap and one held 0.35 s is not.
            if (touch.phase == TouchPhase.Ended && touch.dragState == TouchInfo.DragState.NotDragging && touch.lifetime <= _maxTapTime)
            {
                touch.HandleTap();
                OnTapEvent?.Invoke(touch);
            }

            OnTouchEndEvent?.Invoke(touch);

            data.dragging = false;
            data.pointerPress = null;
        }
        else if (touch.dragState == TouchInfo.DragState.NotDragging && touch.longPressState == TouchInfo.LongPressState.None && touch.lifetime >= _longPressTime)
        {
            touch.HandleLongPress();
            OnLongPressEvent?.Invoke(touch);
        }
    }
}
