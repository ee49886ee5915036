/*
 * Drives one on-screen cursor sprite for both mouse and controller input, kept as a single
 * instance per scene. In mouse mode the shown cursor is the top of a stack of overrides over a
 * base cursor chosen per scene. Its sprite state switches between open, point and grab from hover
 * lists and drag state, fed by TouchInputManager, ContentScroller and MouseOver/MouseExit calls.
 * In controller mode, once a free cursor is enabled, LateUpdate moves the cursor with the left
 * stick and raycasts UI, then 2D, under the selection point. It then sends pointer enter, exit,
 * down, click, up and drag events itself and raises its own touch events. Input-type changes from
 * GameCore end any controller drag and drop mouse drag and hover state.
 */
using System.Collections.Generic;
using Puzzles.Art;
using Rewired;
using Rewired.UI.ControlMapper;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class CursorManager : ControllerInputMonoBehaviour
{
    #region Fields

    /// <summary>
    /// Resources path of the prefab that Instance instantiates when no CursorManager exists in the
    /// scene.
    /// </summary>
    private const string PATH = "Core/CursorManager";

    private static CursorManager _instance;

    [SerializeField] private CursorConfig _cursorConfig;

    [SerializeField] private CursorSprite _cursor;

    /// <summary>
    /// Scene-to-cursor table; Start uses the first entry whose Scene equals the current scene, and
    /// leaves the base mouse cursor unset if none match.
    /// </summary>
    [SerializeField] private BaseMouseCursor[] _baseCursors;

    /// <summary>
    /// When set, OnDrawGizmos draws a marker at the selection point in the scene view.
    /// </summary>
    [SerializeField, Header("Editor Testing")]
    private bool _liveTestCursorConfigChanges;

    [SerializeField] private CursorConfig.Cursors _mouseCursorToTest, _controllerCursorToTest;

    private Camera _camera;

    /// <summary>
    /// Shared hit buffer: UpdateControllerCursorRaycast fills it, HandleHoverStateChangedEvent
    /// prunes destroyed entries and reads the front hit, and ProcessRaycastResults picks a
    /// selection from it.
    /// </summary>
    private readonly List<RaycastResult> _raycastResults = new List<RaycastResult>();

    /// <summary>
    /// Controller cursor whose Offset separates the sprite position from the selection point.
    /// </summary>
    private CursorConfig.CursorDetails _currentControllerCursor;
    private bool _controllerCursorEnabled;
    private Transform _focusedItem;
    private bool _isSnappedCursor;
    /// <summary>
    /// Stick speed in screen units per second; the right trigger lerps toward the fast value, so
    /// trigger 0.5 gives 850 and full stick for 0.1 s moves 85 units.
    /// </summary>
    private const float CONTROLLER_CURSOR_SPEED = 700;
    private const float CONTROLLER_CURSOR_SPEED_FAST = 1000;
    private bool _freeCursor;
    /// <summary>
    /// Movement actually applied by the last position update, after clamping; a non-zero value
    /// triggers a raycast, the moved event and a hover refresh.
    /// </summary>
    private Vector2 _cursorDelta;
    private CursorConfig.CursorDetails _shownControllerCursor;
    /// <summary>
    /// Object currently held by the controller button; while set, raycasts stop updating the hit
    /// buffer and button events go straight to it.
    /// </summary>
    private GameObject _controllerSelected;
    private IPointerEnterHandler _hoveredItem;
    private IPointerExitHandler _hoveredItemsExit;
    private GameObject _hoveredItemsExitObject;
    /// <summary>
    /// Set on press only when the held object handles IDragHandler; it then receives drag events
    /// while the button is held and the cursor moves.
    /// </summary>
    private GameObject _controllerDragging;
    /// <summary>
    /// Created on first controller press or release and reused for every controller touch event,
    /// with its target overwritten each time.
    /// </summary>
    private TouchInfo _touchInfo;

    private GraphicRaycaster _graphicRaycaster;
    private GraphicRaycaster _globalGraphicRaycaster;
    /// <summary>
    /// Limits the controller raycast to once per free-cursor update; UpdateFreeCursor resets it at
    /// the start of each update.
    /// </summary>
    private bool _raycastUpdateRanThisFrame;
    private PointerEventData _pointerEvent;
    /// <summary>
    /// Clamp area used while _boundsOverridden is set: x and y act as the centre and width and
    /// height as half-extents, so the selection point stays within x±width and y±height.
    /// </summary>
    private Rect _areaBoundsOverride;
    private bool _boundsOverridden;

    private Vector2 ControllerCursorOffset => _currentControllerCursor.Offset;
    private Vector2 CursorPosition => _cursor.Position;
    /// <summary>
    /// Point used for raycasts and events: sprite position minus offset, e.g. position (100, 200)
    /// with offset (10, -20) gives (90, 220).
    /// </summary>
    public Vector2 CursorSelectionPoint => CursorPosition - ControllerCursorOffset;

    private CursorConfig.CursorDetails _baseMouseCursor;
    /// <summary>
    /// Stack of mouse cursor overrides; the last entry is shown, and the base cursor is shown when
    /// it is empty.
    /// </summary>
    private List<CursorConfig.CursorDetails> _mouseCursors;
    /// <summary>
    /// Active mouse drag; non-null means MouseDragging is true and the grab state is shown.
    /// </summary>
    private TouchInfo _currentDrag;
    /// <summary>
    /// Drag target whose end is held back; while set, MouseDragEnd ignores every end until the
    /// matching end event clears it.
    /// </summary>
    private GameObject _specialCaseDragTarget;
    #endregion

    #region Events

    public event System.Action<TouchInfo> OnTouchBeginEvent;
    public event System.Action<TouchInfo> OnDragEvent;
    public event System.Action<TouchInfo> OnTouchEndEvent;
    public event System.Action<Vector2> OnControllerCursorMoved;

    #endregion

    #region Instancing

    /// <summary>
    /// Finds a scene instance first and only loads the prefab from Resources when none exists,
    /// caching the result.
    /// </summary>
    public static CursorManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CursorManager>();
                if (_instance == null)
                    _instance = Instantiate(Resources.Load<CursorManager>(PATH));
            }

            return _instance;
        }
    }

    #endregion

    #region Initialization

    protected override void Awake()
    {
        base.Awake();

        // A second manager destroys itself so only the first one handles input and events.
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;

        _mouseCursors = new List<CursorConfig.CursorDetails>();

        // Unsubscribed in OnDestroy so a destroyed manager stops getting input-type changes.
        GameCore.OnInputTypeChanged += InputTypeChanged;
    }

    protected override void Start()
    {
        base.Start();

        for (var a = 0; a < _baseCursors.Length; a++)
        {
            if (_baseCursors[a].Scene == SceneLoader.CurrentScene)
            {
                _baseMouseCursor = _cursorConfig.GetCursor(_baseCursors[a].Cursor);
                break;
            }
        }

        // Only mouse mode shows the base cursor at start; controller cursors appear when a caller
        // enables them.
        if (GameCore.UsingMouse)
            _cursor.ShowCursor(_baseMouseCursor, CursorSprite.CursorState.Open);

        // Without a TouchInputManager, drag tracking relies only on ContentScroller events and the
        // polling in UpdateMouseCursor returns early.
        if (TouchInputManager.Instance != null)
        {
            TouchInputManager.Instance.OnTouchBeginEvent += MouseDragBeganEvent;
            TouchInputManager.Instance.OnTouchEndEvent += MouseDragEndEvent;
        }

        ContentScroller.OnScrollEventStarted += MouseDragBeganEvent;
        ContentScroller.OnScrollEventEnded += MouseDragEndEvent;
    }

    protected override void OnDestroy()
    {
        if (_instance == this)
            _instance = null;

        if (TouchInputManager.Instance != null)
        {
            TouchInputManager.Instance.OnTouchBeginEvent -= MouseDragBeganEvent;
            TouchInputManager.Instance.OnTouchEndEvent -= MouseDragEndEvent;
        }

        ContentScroller.OnScrollEventStarted -= MouseDragBeganEvent;
        ContentScroller.OnScrollEventEnded -= MouseDragEndEvent;
        GameCore.OnInputTypeChanged -= InputTypeChanged;
    }

    /// <summary>
    /// Leaving controller mode sends one final touch-end for an active controller drag so listeners
    /// see it finish; leaving mouse mode drops the mouse drag and hover list.
    /// </summary>
    private void InputTypeChanged(GameCore.InputType input)
    {
        if (input != GameCore.InputType.Controller)
        {
            if (_controllerDragging != null)
            {
                _touchInfo.OverrideTargetForController(_controllerSelected, CursorSelectionPoint);
                OnTouchEndEvent?.Invoke(_touchInfo);
            }

            _controllerDragging = null;
        }

        if (input != GameCore.InputType.Mouse)
        {
            _currentDrag = null;
            _mouseOverItems.Clear();
        }
    }

    #endregion

    #region Updating

    protected override void LateUpdate()
    {
        base.LateUpdate();

        // Controller mode returns here, so the mouse hover cleanup and polling below run only in
        // mouse mode.
        if (GameCore.UsingController)
        {
            UpdateFreeCursor();
            return;
        }

        if (GameCore.UsingMouse)
        {
            // Walks backwards so RemoveAt keeps the remaining indices valid; destroyed or inactive
            // objects send no MouseExit, so they are pruned here and the cursor refreshed.
            for (var a = _mouseOverItems.Count - 1; a >= 0; a--)
            {
                if (_mouseOverItems[a] == null || !_mouseOverItems[a].activeSelf)
                {
                    _mouseOverItems.RemoveAt(a);
                    ShowMouseCursor(CurrentMouseCursor);
                }
            }

            UpdateMouseCursor();
        }
    }

    #endregion

    #region CursorHandler

    public void SetCursorVisible(bool isVisible)
    {
        _cursor.SetCursorVisible(isVisible);
    }

    /// <summary>
    /// Removing first keeps each cursor type once in the stack and moves it to the top, e.g. stack
    /// [A, B] with A set again becomes [B, A].
    /// </summary>
    public void SetMouseCursorOverride(CursorConfig.Cursors cursor)
    {
        RemoveMouseCursorOverride(cursor);

        _mouseCursors.Add(_cursorConfig.GetCursor(cursor));

        ShowMouseCursor(CurrentMouseCursor);
    }

    public void SetCursorTransition(CursorConfig.Cursors startCursor, CursorConfig.Cursors endCursor, float value)
    {
        _cursor.SetCursorTransition(
            _cursorConfig.GetCursor(startCursor),
            _cursorConfig.GetCursor(endCursor),
            value);
    }

    /// <summary>
    /// Removes every entry of the given type, then refreshes to whatever is now on top.
    /// </summary>
    public void RemoveMouseCursorOverride(CursorConfig.Cursors cursor)
    {
        if (_mouseCursors.Count == 0)
            return;

        for (var a = _mouseCursors.Count - 1; a >= 0; a--)
            if (_mouseCursors[a].Type == cursor)
            {
                _mouseCursors.RemoveAt(a);
            }

        ShowMouseCursor(CurrentMouseCursor);
    }

    /// <summary>
    /// Duplicates are ignored so one MouseExit call clears an object from the hover list.
    /// </summary>
    public void MouseOver(GameObject hoveredObject)
    {
        if (!GameCore.UsingMouse) return;
        if (!_mouseOverItems.Contains(hoveredObject))
            _mouseOverItems.Add(hoveredObject);

        ShowMouseCursor(CurrentMouseCursor);
    }

    /// <summary>
    /// The cursor is refreshed only once the hover list is empty, and only in mouse mode.
    /// </summary>
    public void MouseExit(GameObject hoveredObject)
    {
        if (_mouseOverItems.Count == 0)
            return;

        _mouseOverItems.Remove(hoveredObject);

        if (_mouseOverItems.Count == 0 && GameCore.UsingMouse)
            ShowMouseCursor(CurrentMouseCursor);
    }

    /// <summary>
    /// Polls the first touch each frame: no touch ends any drag; a touch that is dragging or has a
    /// press target begins one; otherwise it tries to end the current drag.
    /// </summary>
    private void UpdateMouseCursor()
    {
        if (TouchInputManager.Instance == null)
            return;

        if (!TouchInputManager.Instance.IsTouching)
        {
            if (MouseDragging)
            {
                _currentDrag = null;
                ShowMouseCursor(CurrentMouseCursor);
            }

            return;
        }

        var touch = TouchInputManager.Instance.GetTouch(0);
        if (touch != null)
        {
            if (touch.pointerData.dragging || touch.pointerData.pointerPress)
                MouseDragBegan(touch);
            else
                MouseDragEnd(touch);
        }
    }

    public bool MouseDragging => _currentDrag != null;
    private bool MouseHovering => _mouseOverItems.Count > 0;

    private CursorConfig.CursorDetails CurrentMouseCursor =>
        _mouseCursors.Count <= 0 ? _baseMouseCursor : _mouseCursors[_mouseCursors.Count - 1];

    /// <summary>
    /// Art puzzle piece targets are held as the special-case target so intermediate end events for
    /// them do not end the drag.
    /// </summary>
    private void MouseDragBeganEvent(TouchInfo touch)
    {
        if (!GameCore.UsingMouse) return;
        //P32 art puzzle piece dragging causes some odd stronge output in inputs... Pieces are dragged when found via cast and checked.
        if (touch.target != null && touch.target.GetComponent<ArtPuzzlePiece>()) _specialCaseDragTarget = touch.target;
        MouseDragBegan(touch);
    }

    /// <summary>
    /// Overload for ContentScroller events, which pass the scrolled object; that object is always
    /// held as the special-case target.
    /// </summary>
    private void MouseDragBeganEvent(GameObject draggedObject)
    {
        if (!GameCore.UsingMouse) return;
        _specialCaseDragTarget = draggedObject;
        MouseDragBegan(TouchInputManager.Instance.GetTouch(0));
    }

    private void MouseDragEndEvent(TouchInfo touch)
    {
        if (!GameCore.UsingMouse) return;
        // The hold is released only by an end event for the same target, then the end itself is
        // processed.
        if (_specialCaseDragTarget != null && _specialCaseDragTarget == touch.target)
        {
            _specialCaseDragTarget = null;
        }

        MouseDragEnd(touch);
    }

    private void MouseDragEndEvent(GameObject draggedObject)
    {
        if (!GameCore.UsingMouse) return;
        if (_specialCaseDragTarget == draggedObject)
        {
            _specialCaseDragTarget = null;
        }

        MouseDragEnd(TouchInputManager.Instance.GetTouch(0));
    }

    /// <summary>
    /// Only the first begin is recorded; later begins are ignored until the drag ends.
    /// </summary>
    private void MouseDragBegan(TouchInfo touch)
    {
        if (MouseDragging)
            return;

        _currentDrag = touch;

        ShowMouseCursor(CurrentMouseCursor);
    }

    private void MouseDragEnd(TouchInfo touch)
    {
        // An end counts only if a drag is active, the touch target matches the drag's target and
        // no special-case target is pending.
        if (!MouseDragging || touch.target != _currentDrag.target || _specialCaseDragTarget != null)
            return;

        _currentDrag = null;
        ShowMouseCursor(CurrentMouseCursor);
    }

    /// <summary>
    /// State priority is Grab over Point over Open, so dragging shows grab even while hovering.
    /// </summary>
    private void ShowMouseCursor(CursorConfig.CursorDetails cursorDetails)
    {
        if (!GameCore.UsingMouse)
            return;

        _cursor.ShowCursor(cursorDetails, MouseDragging ? CursorSprite.CursorState.Grab :
            MouseHovering ? CursorSprite.CursorState.Point : CursorSprite.CursorState.Open);
    }

    private void OnDrawGizmos()
    {
        if (!_liveTestCursorConfigChanges)
            return;

        Gizmos.color = Color.magenta;
        var position = (Vector3) CursorSelectionPoint;
        // Unity uses the z of a screen point as distance from the camera, so negating the camera z
        // puts the marker on the world plane z = 0.
        position.z = -LevelCamera.Instance.Camera.transform.position.z;
        Gizmos.DrawSphere(LevelCamera.Instance.Camera.ScreenToWorldPoint(position), 0.01f);
    }

    #endregion

    #region ControllerCursor

    /// <summary>
    /// Moves the cursor, raycasts only if it actually moved, then routes the interact button either
    /// to the held object or to a fresh press, release or hover check.
    /// </summary>
    private void UpdateFreeCursor()
    {
        if (!ControllerInputEnabled || !_freeCursor)
            return;

        _raycastUpdateRanThisFrame = false;
        var updatedPosition = false;
        var positionChange = ControllerUtils.LeftAxis * LocalDeltaTime;
        var speed = Mathf.Lerp(CONTROLLER_CURSOR_SPEED, CONTROLLER_CURSOR_SPEED_FAST, ControllerUtils.RightTrigger);
        UpdatePositionAdditive(positionChange * speed);

        if (_cursorDelta != Vector2.zero)
        {
            UpdateControllerCursorRaycast();
            OnControllerCursorMoved?.Invoke(CursorSelectionPoint);
            updatedPosition = true;
        }

        if (_controllerSelected)
        {
            // Releasing sends pointer-up to the held object and clears it; holding and moving
            // updates the touch target, sends drag to a drag handler and raises OnDragEvent.
            if (ControllerUtils.InteractUp)
            {
                HandleButtonChangedEvent(false);

                _cursor.SetState(CursorSprite.CursorState.Open);
            }
            else if (ControllerUtils.Interact && _cursorDelta != Vector2.zero)
            {
                _touchInfo.OverrideTargetForController(_controllerSelected, CursorSelectionPoint);
                _pointerEvent.position = CursorSelectionPoint;
                if (_controllerDragging != null)
                    ExecuteEvents.Execute(_controllerDragging, _pointerEvent,
                        ExecuteEvents.dragHandler);

                OnDragEvent?.Invoke(_touchInfo);
            }
        }
        else
        {
            // With nothing held, a press selects via raycast, and a plain move only refreshes
            // hover.
            if (ControllerUtils.InteractDown)
            {
                HandleButtonChangedEvent(true);
            }
            else if (ControllerUtils.InteractUp)
            {
                HandleButtonChangedEvent(false);
            }
            else if (updatedPosition)
            {
                HandleHoverStateChangedEvent();
            }
        }
    }


    /// <summary>
    /// Makes the cursor visible and enables input without setting the free flag, so
    /// UpdateFreeCursor does nothing and the position changes only through FocusOnItem or
    /// FocusOnPosition.
    /// </summary>
    public void EnableControllerSnappedCursor(CursorConfig.Cursors cursor)
    {
        ControllerInputEnabled = _controllerCursorEnabled = _cursor.Visible = true;

        _controllerSelected = null;
        _shownControllerCursor = _cursorConfig.GetCursor(cursor);

        ShowControllerCursor(_shownControllerCursor);
    }

    public void OverrideCursorAreaBounds(Rect bounds)
    {
        _boundsOverridden = true;
        _areaBoundsOverride = bounds;
    }

    public void ClearCursorAreaBoundsOverride()
    {
        _boundsOverridden = false;
    }

    public void ForceGrabCursor()
    {
        _cursor.SetState(CursorSprite.CursorState.Grab, true);
    }

    public void ShowGrabCursor()
    {
        _cursor.SetState(CursorSprite.CursorState.Grab);
    }

    public void ShowPointCursor()
    {
        _cursor.SetState(CursorSprite.CursorState.Point);
    }

    public void ShowOpenCursor()
    {
        _cursor.SetState(CursorSprite.CursorState.Open);
    }

    public void RemoveForcedControllerState()
    {
        _cursor.RemoveForcedState();
    }

    public void PlayAnimation(int flashCount = 1)
    {
        _cursor.PlayAnimation(_currentControllerCursor, flashCount);
    }

    /// <summary>
    /// The raycaster and free flag are set before delegating because ShowControllerCursor raycasts
    /// at once.
    /// </summary>
    public void EnableControllerFreeCursor(CursorConfig.Cursors cursor, GraphicRaycaster graphicRaycaster = null)
    {
        _graphicRaycaster = graphicRaycaster;
        _freeCursor = true;
        EnableControllerSnappedCursor(cursor);
    }

    /// <summary>
    /// Swaps the sprite without a raycast or hover refresh, unlike ShowControllerCursor.
    /// </summary>
    public void ChangeControllerCursor(CursorConfig.Cursors cursor)
    {
        _shownControllerCursor = _cursorConfig.GetCursor(cursor);
        _currentControllerCursor = _shownControllerCursor;
        _cursor.ShowCursor(_shownControllerCursor, CursorSprite.CursorState.Open);
    }

    private void ShowControllerCursor(CursorConfig.CursorDetails cursorDetails)
    {
        _currentControllerCursor = cursorDetails;

        if (GameCore.UsingController)
        {
            _cursor.enabled = true;
            // Hides the hardware cursor, and locks it only while playing.
            Cursor.visible = false;
            if (Application.isPlaying) Cursor.lockState = CursorLockMode.Locked;
        }

        _cursor.ShowCursor(cursorDetails, CursorSprite.CursorState.Open);

        // Raycasts and refreshes hover at once so the new cursor shows the right state before it
        // moves.
        UpdateControllerCursorRaycast();
        HandleHoverStateChangedEvent();
    }

    public void FocusOnItem(Transform item)
    {
        _focusedItem = item;
        FocusOnPosition(item.position);
    }

    /// <summary>
    /// Caches the level camera on first use and returns if none exists; the offset is added so the
    /// selection point, not the sprite, lands on the target.
    /// </summary>
    public void FocusOnPosition(Vector3 position)
    {
        if (_camera == null)
            _camera = LevelCamera.Instance.Camera;

        if (_camera == null)
            return;

        var currentPosition = _cursor.Position;
        var worldScreenPosition =
            _camera.WorldToScreenPoint(position) +
            new Vector3(ControllerCursorOffset.x, ControllerCursorOffset.y, 0);
        _cursor.SetControllerCursorPosition(worldScreenPosition);
        _cursorDelta = worldScreenPosition - currentPosition;
    }

    /// <summary>
    /// Clamps the selection point, then adds the offset back, e.g. screen width 1920 and offset x
    /// 10: a selection x of 1930 becomes a position x of 1930, so the selection point sits at 1920.
    /// </summary>
    private void UpdatePositionAdditive(Vector2 positionChange)
    {
        var position = _cursor.Position + new Vector3(positionChange.x, positionChange.y, 0);
        var currentPosition = new Vector2(position.x, position.y) - ControllerCursorOffset;

        if (_boundsOverridden)
        {
            if (currentPosition.x < _areaBoundsOverride.x - _areaBoundsOverride.width)
                position.x = _areaBoundsOverride.x - _areaBoundsOverride.width + ControllerCursorOffset.x;

            if (currentPosition.x > _areaBoundsOverride.x + _areaBoundsOverride.width)
                position.x = _areaBoundsOverride.x + _areaBoundsOverride.width + ControllerCursorOffset.x;

            if (currentPosition.y < _areaBoundsOverride.y - _areaBoundsOverride.height)
                position.y = _areaBoundsOverride.y - _areaBoundsOverride.height + ControllerCursorOffset.y;

            if (currentPosition.y > _areaBoundsOverride.y + _areaBoundsOverride.height)
                position.y = _areaBoundsOverride.y + _areaBoundsOverride.height + ControllerCursorOffset.y;
        }
        else
        {
            if (currentPosition.x < 0)
                position.x = ControllerCursorOffset.x;

            if (currentPosition.x > Screen.width)
                position.x = Screen.width + ControllerCursorOffset.x;

            if (currentPosition.y < 0)
                position.y = ControllerCursorOffset.y;

            if (currentPosition.y > Screen.height)
                position.y = Screen.height + ControllerCursorOffset.y;
        }

        // Delta is measured after clamping, so pushing against an edge gives zero and skips the
        // raycast and moved event.
        _cursorDelta = position - _cursor.Position;
        _cursor.SetControllerCursorPosition(position);
    }

    /// <summary>
    /// Resets every controller flag and drops the raycaster and held object before clearing the
    /// drag target.
    /// </summary>
    public void DisableControllerCursor()
    {
        ControllerInputEnabled = _controllerCursorEnabled = _freeCursor = _cursor.Visible = false;
        _graphicRaycaster = null;
        _controllerSelected = null;

        HideControllerCursor();
    }

    /// <summary>
    /// Only clears the drag target; sprite visibility is set by DisableControllerCursor.
    /// </summary>
    public void HideControllerCursor()
    {
        _controllerDragging = null;
    }

    private readonly List<GameObject> _mouseOverItems = new List<GameObject>();

    /// <summary>
    /// The pointer position is always updated, even when the raycast is skipped; UI hits come
    /// first, and the level camera's 2D raycaster is used when they are empty or no UI raycaster is
    /// set.
    /// </summary>
    private void UpdateControllerCursorRaycast()
    {
        if (_raycastUpdateRanThisFrame) return;
        _raycastUpdateRanThisFrame = true;

        _pointerEvent ??= new PointerEventData(EventSystem.current);

        _pointerEvent.position = CursorSelectionPoint;

        // While an object is held, the previous hits stay unchanged so hover and selection do not
        // switch mid-press.
        if (_controllerSelected != null) return;
        if (_raycastResults.Count > 0)
            _raycastResults.Clear();

        if (_graphicRaycaster != null)
            _graphicRaycaster.Raycast(_pointerEvent, _raycastResults);

        if (_raycastResults.Count == 0) LevelCamera.Instance.Raycaster2D.Raycast(_pointerEvent, _raycastResults);
    }

    /// <summary>
    /// A held object gets the event directly; otherwise a raycast picks a new object, and with no
    /// hits or no pick the button event is dropped.
    /// </summary>
    private void HandleButtonChangedEvent(bool buttonDown)
    {
        if (_controllerSelected != null)
        {
            HandleButtonChangedEvent(buttonDown, ref _controllerSelected);
            return;
        }

        UpdateControllerCursorRaycast();

        if (_raycastResults.Count == 0)
            return;

        ProcessRaycastResults();

        if (_controllerSelected == null)
            return;

        HandleButtonChangedEvent(buttonDown, ref _controllerSelected);
    }

    /// <summary>
    /// Runs only for cursors with a hover sprite and uses the front hit; pointer exit goes to the
    /// old object and pointer enter to the new one only when the hit object changes.
    /// </summary>
    private void HandleHoverStateChangedEvent()
    {
        if (_currentControllerCursor.HoverSprite == null) return;

        // Destroyed objects compare equal to null in Unity, so stale hits are removed before
        // reading the front one.
        _raycastResults.RemoveAll(item => !item.gameObject);

        if (_raycastResults.Count == 0)
        {
            _cursor.SetState(CursorSprite.CursorState.Open);

            if (_hoveredItemsExit != null && _hoveredItemsExitObject != null)
                _hoveredItemsExit.OnPointerExit(_pointerEvent);

            _hoveredItem = null;
            _hoveredItemsExit = null;
            _hoveredItemsExitObject = null;
            return;
        }

        var hitObject = _raycastResults[0].gameObject;
        var hoverChanged = hitObject != _hoveredItemsExitObject;
        if (hoverChanged && _hoveredItemsExit != null && _hoveredItemsExitObject != null)
            _hoveredItemsExit.OnPointerExit(_pointerEvent);

        _hoveredItem = hitObject.GetComponent<IPointerEnterHandler>();
        _hoveredItemsExitObject = hitObject;
        _hoveredItemsExit = hitObject.GetComponent<IPointerExitHandler>();

        if (_hoveredItem != null)
        {
            if (hoverChanged)
                _hoveredItem.OnPointerEnter(_pointerEvent);
            _cursor.SetState(CursorSprite.CursorState.Point);
        }
        else
        {
            _cursor.SetState(CursorSprite.CursorState.Open);
        }
    }

    /// <summary>
    /// Prefers the first hit that handles drag; failing that it takes the front hit and clears any
    /// drag target.
    /// </summary>
    private void ProcessRaycastResults()
    {
        foreach (var result in _raycastResults)
            if (ExecuteEvents.CanHandleEvent<IDragHandler>(result.gameObject))
            {
                _controllerSelected = result.gameObject;
                return;
            }

        if (_raycastResults.Count > 0)
        {
            _controllerSelected = _raycastResults[0].gameObject;
            _controllerDragging = null;
        }
    }

    /// <summary>
    /// A press sends pointer-down and then pointer-click at once, raises OnTouchBeginEvent and
    /// marks a drag target; a release sends pointer-up, raises OnTouchEndEvent and clears the held
    /// object.
    /// </summary>
    private void HandleButtonChangedEvent(bool buttonDown, ref GameObject buttonObject)
    {
        if (buttonDown)
        {
            ExecuteEvents.Execute(buttonObject, _pointerEvent, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(buttonObject, _pointerEvent, ExecuteEvents.pointerClickHandler);

            _touchInfo ??= new TouchInfo(0);

            _touchInfo.OverrideTargetForController(buttonObject, CursorSelectionPoint);

            OnTouchBeginEvent?.Invoke(_touchInfo);

            if (ExecuteEvents.CanHandleEvent<IDragHandler>(_controllerSelected))
                _controllerDragging = _controllerSelected;

            // Grab is shown only if the controller cursor has a grab sprite.
            if (_controllerSelected != null && _currentControllerCursor.GrabSprite != null)
                _cursor.SetState(CursorSprite.CursorState.Grab);
        }
        else
        {
            ExecuteEvents.Execute(buttonObject, _pointerEvent, ExecuteEvents.pointerUpHandler);

            _cursor.SetState(buttonObject == null ? CursorSprite.CursorState.Open : CursorSprite.CursorState.Point);

            _touchInfo ??= new TouchInfo(0);

            _touchInfo.OverrideTargetForController(buttonObject, CursorSelectionPoint);

            OnTouchEndEvent?.Invoke(_touchInfo);
            // Passed by reference, so this clears _controllerSelected itself and the next press
            // raycasts again.
            buttonObject = null;
            _controllerDragging = null;
        }
    }

    #endregion


    #region structs

    /// <summary>
    /// Serializable so the scene-to-cursor table can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    private struct BaseMouseCursor
    {
        public Scenes Scene;
        public CursorConfig.Cursors Cursor;
    }

    #endregion
}
