/*
 * Routes touch, drag, long-press, click and controller-cursor input to the GameObject that owns
 * this component. A static table maps GameObjects to Touchables, and relays can add entries that
 * point at another object's Touchable. Each instance subscribes its private handlers to the shared
 * TouchInputManager events in Start and removes them in OnDestroy. Every handler drops input whose
 * targetTouchable is not this instance, updates IsTargeted, and re-raises the matching public
 * event while the component is enabled. Controller-cursor events feed the same handlers, but only
 * after RegisterControllerCursorEvents is called.
 */
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

public sealed class Touchable : AbstractMonoBehaviour,
    IPointerClickHandler,
    IPointerDownHandler,
    IPointerEnterHandler,
    IPointerExitHandler,
    IPointerUpHandler
{
    /// <summary>
    /// Shared by every instance and keyed by GameObject. A value may be this object's own Touchable
    /// or, for a relay, the relay's target, so a lookup on the relay's GameObject yields the
    /// target.
    /// </summary>
    private static Dictionary<GameObject, Touchable> _touchables = new Dictionary<GameObject, Touchable>();
    /// <summary>
    /// Not serialized, so it starts false on every load and is switched on only from code.
    /// </summary>
    [System.NonSerialized]
    public bool logTouches;

    /// <summary>
    /// Registers a touchable with a specific GameObject. 
    /// Used by Touchable and TouchableRelay to manage active touchables.
    /// </summary>
    /// <param name="go">GameObject of this altered touchable.</param>
    /// <param name="touchable">Touchable component (maybe null).</param>
    private static void RegisterTouchable(GameObject go, Touchable touchable)
    {
        // Removing any existing entry first keeps Dictionary.Add from throwing on a duplicate key,
        // so re-registering a GameObject replaces its entry.
        UnregisterTouchable(go);
        if (go != null) { _touchables.Add(go, touchable); }
    }

    /// <summary>
    /// Call before destroying or disabling to clean up lingering relays or touchables.
    /// </summary>
    /// <param name="go">The GameObject of this altered touchable.</param>
    private static void UnregisterTouchable(GameObject go)
    {
        if (go != null && _touchables.ContainsKey(go)) { _touchables.Remove(go);}
    }

    /// <summary>
    /// Returns null for a null or unregistered GameObject. A registered GameObject yields its
    /// stored value, which is null if null was registered.
    /// </summary>
    public static Touchable GetTouchable(GameObject go)
    {
        if (go != null && _touchables.ContainsKey(go))
        {
            return _touchables[go];
        }

        return null;
    }

    public static void RegisterRelay(TouchableRelay relay)
    {
        RegisterTouchable(relay.gameObject, relay.Target);
    }

    public static void UnregisterRelay(TouchableRelay relay)
    {
        UnregisterTouchable(relay.gameObject);
    }

    /// <summary>
    /// True from this instance's touch begin until its touch end. It is set even while the
    /// component is disabled, because only the public events check enabled.
    /// </summary>
    public bool IsTargeted { get; private set; }

    protected override void Start()
    {
        base.Start();
        RegisterTouchable(gameObject, this);
        RegisterTouchEvents();
    }

    /// <summary>
    /// If TouchInputManager.Instance is already null here, the unsubscribe step returns without
    /// removing anything.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        UnregisterTouchable(gameObject);
        UnregisterTouchEvents();
        UnregisterControllerCursorEvents();
    }

    private void Log(string message)
    {
        if (this.logTouches) { Debug.Log($"[Touchable] {gameObject.name} : {message}"); }
    }

    #region IPointerHandler
    
    /// <summary>
    /// This goes straight to OnClickEvent rather than through InvokeTouchEvent, so it does not
    /// check enabled.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        OnClickEvent?.Invoke();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover is reported by GameObject, and only when a CursorManager instance exists.
        if (CursorManager.Instance != null) { CursorManager.Instance.MouseOver(gameObject); }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (CursorManager.Instance != null) { CursorManager.Instance.MouseExit(gameObject); }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    #endregion

    #region Touch Input Event Registration

    private void RegisterTouchEvents()
    {
        // With no manager present, nothing is subscribed, and nothing later in this class retries.
        if (TouchInputManager.Instance == null) { return; }
        // Removing a handler that was never added does nothing, so clearing first prevents double
        // subscription and double events on a repeated call.
        UnregisterTouchEvents();

        TouchInputManager.Instance.OnTouchBeginEvent += HandleTouchBegin;
        TouchInputManager.Instance.OnTouchingEvent += HandleTouching;
        TouchInputManager.Instance.OnTouchEndEvent += HandleTouchEnd;
        TouchInputManager.Instance.OnTapEvent += HandleTap;
        TouchInputManager.Instance.OnDragBeginEvent += HandleDragBegin;
        TouchInputManager.Instance.OnDragEvent += HandleDrag;
        TouchInputManager.Instance.OnDropEvent += HandleDrop;
        TouchInputManager.Instance.OnDragEndEvent += HandleDragEnd;
        TouchInputManager.Instance.OnLongPressEvent += HandleLongPress;
    }

    private void UnregisterTouchEvents()
    {
        if (TouchInputManager.Instance == null) { return; }

        TouchInputManager.Instance.OnTouchBeginEvent -= HandleTouchBegin;
        TouchInputManager.Instance.OnTouchingEvent -= HandleTouching;
        TouchInputManager.Instance.OnTouchEndEvent -= HandleTouchEnd;
        TouchInputManager.Instance.OnTapEvent -= HandleTap;
        TouchInputManager.Instance.OnDragBeginEvent -= HandleDragBegin;
        TouchInputManager.Instance.OnDragEvent -= HandleDrag;
        TouchInputManager.Instance.OnDropEvent -= HandleDrop;
        TouchInputManager.Instance.OnDragEndEvent -= HandleDragEnd;
        TouchInputManager.Instance.OnLongPressEvent -= HandleLongPress;
    }
    
    /// <summary>
    /// Invokes any touch events - will only invoke events if this component is enabled.
    /// </summary>
    /// <param name="e">the action to invoke</param>
    /// <param name="touch">the data that triggers it</param>
    private void InvokeTouchEvent(TouchInputManager.TouchHandler e, TouchInfo touch)
    {
        // Disabling the component keeps the manager subscriptions but stops the public events from
        // firing.
        if (enabled && e != null) { e(touch); }
    }

    #endregion

    #region Event Definitions

    public event TouchInputManager.TouchHandler OnTouchBeginEvent;
    public event TouchInputManager.TouchHandler OnTouchingEvent;
    public event TouchInputManager.TouchHandler OnTouchEndEvent;

    public event TouchInputManager.TouchHandler OnTapEvent;
    public event TouchInputManager.TouchHandler OnDragBeginEvent;
    public event TouchInputManager.TouchHandler OnDragEvent;
    public event TouchInputManager.TouchHandler OnDropEvent;
    public event TouchInputManager.TouchHandler OnDragEndEvent;
    public event TouchInputManager.TouchHandler OnLongPressEvent;

    public event System.Action OnClickEvent;

    #endregion

    private void HandleTouchBegin(TouchInfo touch)
    {
        // The manager raises each event to every subscribed Touchable, so each handler ignores
        // touches aimed at another instance.
        if (touch.targetTouchable != this) { return; }
        Log("TOUCH BEGIN");
        IsTargeted = true;
        InvokeTouchEvent(OnTouchBeginEvent, touch);
        Log("TOUCHING");
    }

    private void HandleTouching(TouchInfo touch)
    {
        if (touch.targetTouchable != this) { return; }
        InvokeTouchEvent(OnTouchingEvent, touch);
    }

    private void HandleTouchEnd(TouchInfo touch)
    {
        if (touch.targetTouchable != this) { return; }
        Log("TOUCH END");
        IsTargeted = false;
        InvokeTouchEvent(OnTouchEndEvent, touch);
    }

    private void HandleTap(TouchInfo touch)
    {
        if (touch.targetTouchable != this) { return; }
        Log("TAP");
        InvokeTouchEvent(OnTapEvent, touch);
    }

    private void HandleDragBegin(TouchInfo touch)
    {
        if (touch.targetTouchable != this) { return; }
        Log("DRAG BEGIN");
        InvokeTouchEvent(OnDragBeginEvent, touch);
    }

    private void HandleDrag(TouchInfo touch)
    {
        if (touch.targetTouchable != this) { return; }
        Log("DRAG");
        InvokeTouchEvent(OnDragEvent, touch);
    }

    private void HandleDrop(TouchInfo touch)
    {
        if (touch.targetTouchable != this) { return; }
        Log("DROP ON: " + touch.dropTarget);
        InvokeTouchEvent(OnDropEvent, touch);
    }

    private void HandleDragEnd(TouchInfo touch)
    {
        if (touch.targetTouchable != this) { return; }
        Log("DRAG END");
        InvokeTouchEvent(OnDragEndEvent, touch);
    }

    private void HandleLongPress(TouchInfo touch)
    {
        if (touch.targetTouchable != this) { return; }
        Log("LONGPRESS");
        InvokeTouchEvent(OnLongPressEvent, touch);
    }


    #region ControllerCursor

    /// <summary>
    /// Registers controller cursor for use on desktop touchables.
    /// Additional note: Touches needs to be mapped and normalized for cursor's touch event delegate,
    /// TouchInfo works because it holds the touch object and GameObject reference.
    /// </summary>
    public void RegisterControllerCursorEvents()
    {
        if (CursorManager.Instance == null) { return; }
        UnregisterControllerCursorEvents();

        // Multicast delegates run in the order they were added. One cursor press therefore
        // produces touch begin, then drag begin, then tap, and a release produces drag end, then
        // touch end.
        CursorManager.Instance.OnTouchBeginEvent += HandleTouchBegin;
        CursorManager.Instance.OnTouchBeginEvent += HandleDragBegin;
        CursorManager.Instance.OnTouchBeginEvent += HandleTap;
        CursorManager.Instance.OnDragEvent += HandleDrag;
        CursorManager.Instance.OnTouchEndEvent += HandleDragEnd;
        CursorManager.Instance.OnTouchEndEvent += HandleTouchEnd;
    }

    public void UnregisterControllerCursorEvents()
    {
        if (CursorManager.Instance == null) { return; }

        CursorManager.Instance.OnTouchBeginEvent -= HandleTouchBegin;
        CursorManager.Instance.OnTouchBeginEvent -= HandleDragBegin;
        CursorManager.Instance.OnTouchBeginEvent -= HandleTap;
        CursorManager.Instance.OnDragEvent -= HandleDrag;
        CursorManager.Instance.OnTouchEndEvent -= HandleDragEnd;
        CursorManager.Instance.OnTouchEndEvent -= HandleTouchEnd;
    }

    #endregion
}
