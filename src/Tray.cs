/*
 * Keeps a strip of pieces pinned along the bottom of the main camera's view, sized in screen
 * pixels, scrolled sideways by touch, and lets a piece be pulled out by swiping up. Start builds a
 * container, a translucent background quad whose touches are relayed back to this object's
 * Touchable, and one slot transform per Trayable. Each frame UpdateScroll moves the scroll offset,
 * UpdatePosition rescales so one local unit is one pixel, and UpdateSlots lays slotted pieces out
 * left to right and hands each Trayable its slot's world transform. Trayables raise a slot-index
 * event that reorders the list, and that new order becomes their layout order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(Touchable))]
public class Tray : AbstractMonoBehaviour
{
    #region Static
    /// <summary>
    /// Evaluated once from Screen.width when the class is first used, so later resolution or
    /// orientation changes do not update it; a screen 1080 px wide gives 27 px.
    /// </summary>
    private static readonly float OUT_AXIS_THRESSHOLD = Screen.width * 0.025f; 
    /// <summary>
    /// Set by the first Tray to be enabled and cleared only by that same Tray on destroy; Trayable
    /// reads PixelThickness and PieceSize through it.
    /// </summary>
    public static Tray Instance { get; private set; }
    #endregion

    [Header("UI")]
    [SerializeField, Range(0f, 1f)]
    private float _thickness = 0.1f;
    [SerializeField]
    private int _piecesPerPage = 5;
    [SerializeField]
    private float _pieceSize = 0.2f;
    [SerializeField]
    private Material _overrideMaterial;
    [SerializeField]
    private bool _scrolling = true;

    [Header("")]
    [SerializeField]
    private List<Trayable> _trayObjects = new List<Trayable>();

    private Touchable _touchable;
    private Transform _container;
    private Transform _background;
    private Int2 _lastScreenSize;
    private float _scrollVelocity;
    private float _scrollPosition;
    /// <summary>
    /// 0 shows the tray and 1 pushes it down by one full thickness; the Hide and Show tweens drive
    /// it.
    /// </summary>
    private float _hideValue;
    private Vector2 _dragStart;
    private Vector2 _dragDelta;

    private const float SCROLL_FRICTION = 0.8f;
    private const float SCROLL_RETURN_SPEED = 10f;

    public Touchable Touchable { get { return _touchable; } }
    public List<Trayable> TrayObjects { get { return _trayObjects; } }
    /// <summary>
    /// Builds a new array on every access, filtered to Slotted pieces in tray order; indices from
    /// GetClosestSlot and from slot events refer to this array.
    /// </summary>
    public Trayable[] SlottedObjects { get { return _trayObjects.Where((x) => x.CurrentState == Trayable.State.Slotted).ToArray(); } }

    public Axis DragAxis { 
        get 
        { 
            // Reports Y only when vertical movement is at least the horizontal movement and the
            // accumulated drag exceeds OUT_AXIS_THRESHOLD, so short drags always report X.
            return (Mathf.Abs(_dragDelta.y) >= Mathf.Abs(_dragDelta.x) && _dragDelta.magnitude > OUT_AXIS_THRESSHOLD) ? Axis.Y : Axis.X;  
        } 
    }

    public int SlottedCount 
    {
        get
        {
            int count = 0;
            foreach (Trayable trayObject in _trayObjects)
            {
                if (trayObject.CurrentState == Trayable.State.Slotted)
                    count++;
            }
            return count;
        }
    }

    public Camera Camera { get { return Camera.main; } }

    /// <summary>
    /// For example, a screen 1920 px tall at thickness 0.1 gives 192. With a width of 1080 px and 5
    /// pieces per page, PieceSpacing is 216 and CellSize is min(216, 192) = 192, so pieces fit both
    /// the page width and the strip height.
    /// </summary>
    public int PixelThickness { get { return (int)((float)Screen.height * _thickness); } }
    public float PieceSpacing { get { return (float)Screen.width / (float)_piecesPerPage; } }
    public float CellSize { get { return Mathf.Min(PieceSpacing, (float)PixelThickness); } }
    public float PiecesPerPage { get { return _piecesPerPage; } }
    public float PieceSize { get { return _pieceSize; } }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (Instance == null)
            Instance = this;
    }

    protected override void Awake()
    {
        base.Awake();

        _touchable = GetComponent<Touchable>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (Instance == this)
            Instance = null;
    }

    protected override void Start()
    {
        base.Start();

        // Parenting to the camera keeps the tray fixed on screen; the z of 0.1 is the depth that
        // the perspective height calculation in UpdatePosition uses.
        transform.SetParent(Camera.transform, false);
        transform.SetLocalPosition(0f, 0f, 0.1f);

        _container = new GameObject("[Tray Container]").transform;
        _container.SetParent(transform, false);

        _background = new GameObject("[TrayTouchable]").transform;
        _background.transform.SetParent(_container, false);
        _background.ResetLocalTransforms();

        MeshRenderer backgroundRenderer = GameObject.CreatePrimitive(PrimitiveType.Quad).GetComponent<MeshRenderer>();
        // The primitive's own collider is replaced by a BoxCollider below, and TouchableRelay
        // forwards touches on the quad to this tray's Touchable, so the drag handlers receive
        // them.
        Destroy(backgroundRenderer.GetComponent<Collider>());
        backgroundRenderer.transform.SetParent(_background, false);
        backgroundRenderer.transform.ResetLocalTransforms();
        // A quad spans -0.5 to 0.5, so the x offset of 0.5 makes it run from 0 to 1. The
        // background's scale then turns that into 0 to Screen.width, measured from the container's
        // left edge.
        backgroundRenderer.transform.SetLocalPosition(0.5f, 0.5f - _thickness, 0f);
        
        if(_overrideMaterial != null) backgroundRenderer.material = _overrideMaterial;
        else backgroundRenderer.material = Resources.Load<Material>("mat_tray_background");
        
        backgroundRenderer.material.color = new Color(0f, 0f, 0f, 0.3f);
        backgroundRenderer.gameObject.AddComponent<BoxCollider>();
        backgroundRenderer.gameObject.AddComponent<TouchableRelay>().Target = _touchable;

        _scrollVelocity = 0f;
        _scrollPosition = 0f;
        
        _touchable.OnDragBeginEvent += OnDragBegin;
        _touchable.OnDragEvent += OnDrag;
        _touchable.OnDragEndEvent += OnDragEnd;

        // Each slot transform is created under the container so it inherits the pixel scale and
        // the scroll frame.
        for (int i = 0; i < _trayObjects.Count; i++)
        {
            Trayable trayObject = _trayObjects[i];
            trayObject.slotTransform = new GameObject("[TraySlot]").transform;
            trayObject.slotTransform.SetParent(_container);
            trayObject.OnSlotIndexChangeEvent += OnTraySlotIndexChange;
        }

        UpdatePosition();
    }

    protected override void Update()
    {
        base.Update();

        // Scroll runs first so the slots use this frame's scroll position; LateUpdate repeats
        // position and slot layout after all Update calls have run.
        UpdateScroll();
        UpdatePosition();
        UpdateSlots();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        UpdatePosition();
        UpdateSlots();
    }

    private void UpdatePosition()
    {
        if (_lastScreenSize.x == Screen.width && _lastScreenSize.y == Screen.height)
            _container.transform.SetLocalPosition(y: -Screen.height / 2 + PixelThickness / 2 - _hideValue * PixelThickness);

        float height = 0f;

        // Finds the visible world height at the tray's depth: twice the orthographic size, or
        // 2·z·tan(fov/2) for perspective. Dividing by Screen.height makes one local unit equal one
        // pixel; 10 world units over 1920 px gives a scale of about 0.0052.
        if (Camera.orthographic)
        {
            height = Camera.orthographicSize * 2f;
        }
        else
        {
            float cameraDistance = transform.localPosition.z;
            height = 2f * cameraDistance * Mathf.Tan(Mathf.Deg2Rad * (Camera.fieldOfView * 0.5f));
        }
        
        transform.localScale = Vector3.one * (height / Screen.height);
        _container.ResetLocalTransforms();
        // Moves the origin to the screen's left edge and the strip's vertical centre. With a
        // height of 1920 px, thickness 192 and hideValue 0, y = -960 + 96 = -864; hideValue 1
        // lowers it to -1056, below the screen.
        _container.transform.SetLocalPosition(x: -Screen.width / 2, y: -Screen.height / 2 + PixelThickness / 2 - _hideValue * PixelThickness);

        _background.SetLocalPosition(y: -PixelThickness / 2);
        _background.SetScale(Screen.width, PixelThickness);

        _lastScreenSize = new Int2(Screen.width, Screen.height);
    }

    /// <summary>
    /// Returns an index into SlottedObjects, comparing only the screen x of each slot with the
    /// input x. It returns 0 when no piece is slotted, so callers must check the result against the
    /// array length.
    /// </summary>
    public int GetClosestSlot(Vector2 inputPosition)
    {
        int closestIndex = 0;
        float closestDst = int.MaxValue;

        for (int i = 0; i < SlottedObjects.Length; i++)
        {
            if (SlottedObjects[i].CurrentState != Trayable.State.Slotted)
                continue;

            float slotPos = Camera.WorldToScreenPoint(SlottedObjects[i].slotTransform.position).x;
            float dst = Mathf.Abs(inputPosition.x - slotPos);

            if (dst < closestDst)
            {
                closestDst = dst;
                closestIndex = i;
            }
        }

        return closestIndex;
    }

    private void OnDragBegin(TouchInfo touch)
    {
        _dragStart = touch.position;
        _dragDelta = Vector2.zero;
        _scrollVelocity = 0f;
    }

    private void OnDrag(TouchInfo touch)
    {
        _dragDelta += touch.deltaPosition;
        // Uses signed lifetime deltas: the move counts as a scroll when the upward travel is
        // smaller than the rightward travel, or is under 5% of screen height. For example, 100 px
        // up and 20 px right on a 1920 px screen is 0.052 of the height and pulls a piece out,
        // while 80 px up stays a scroll.
        float swipeDistance = touch.lifetimeDeltaPosition.y / Screen.height;

        if (touch.lifetimeDeltaPosition.y < touch.lifetimeDeltaPosition.x || swipeDistance < 0.05f)
        {
            if (_scrolling)
            {
                // The velocity is the negated frame delta so the content follows the finger, and
                // UpdateScroll applies and decays it. With scrolling disabled, a horizontal drag
                // does nothing.
                _scrollVelocity = -touch.deltaPosition.x;
                return;
            }
        }
        else
        {
            // The piece nearest where the touch started, not where it is now, is the one pulled
            // out.
            int index = GetClosestSlot(touch.startPosition);

            // With no slotted piece, GetClosestSlot returns 0, so this branch calls ReTouch and
            // returns without pulling anything.
            if (index >= SlottedObjects.Length)
            {
                touch.ReTouch();
                return;
            }
            
            Trayable trayDrag = SlottedObjects[index];

            if (trayDrag.CurrentState == Trayable.State.Hidden)
            {
                Debug.LogWarning("Tried to drag a hidden object from tray! " + trayDrag.name, trayDrag);
                touch.ReTouch();
                return;
            }

            // Setting NotSlotted moves the piece to the Default layer. The touch is then
            // re-targeted to the piece and restarted as a fresh Began drag, so the piece itself
            // receives the rest of the gesture.
            trayDrag.CurrentState = Trayable.State.NotSlotted;
            trayDrag.FireTrayStateChangedEvent(Trayable.State.NotSlotted);
            touch.ReTouch(trayDrag.gameObject);
            touch.OverrideDrag(TouchInfo.DragState.Began);
        }
    }

    private void OnDragEnd(TouchInfo touch)
    {
    }

    private void UpdateScroll()
    {
        int pieceCount = SlottedCount;
        float minPos = 0f;
        // Scroll range is in pixels: 8 pieces, 5 per page and spacing 216 give 0 to 648. With
        // fewer pieces than a page, both bounds become half the negative overflow. For example, 3
        // pieces give -216, which centres them, since the first slot lands at 108 + 216 = 324.
        float maxPos = ((PieceSpacing * pieceCount) - (PieceSpacing * _piecesPerPage));
        if(maxPos < minPos)
        {
            minPos = (PieceSpacing * pieceCount - PieceSpacing * _piecesPerPage) * 0.5f;
            maxPos = minPos;
        }

        _scrollPosition += _scrollVelocity;
        // Friction is applied per frame, not per second. Overshoot past either bound is eased back
        // by LocalDeltaTime × 10 each frame rather than clamped, which gives a spring-back.
        _scrollVelocity *= SCROLL_FRICTION;

        if (_scrollPosition < minPos)
            _scrollPosition = Mathf.Lerp(_scrollPosition, minPos, LocalDeltaTime * SCROLL_RETURN_SPEED); 

        if (_scrollPosition > maxPos)
            _scrollPosition = Mathf.Lerp(_scrollPosition, maxPos, LocalDeltaTime * SCROLL_RETURN_SPEED);
    }

    private void UpdateSlots()
    {
        int index = 0;

        for (int i = 0; i < _trayObjects.Count; i++)
        {
            Trayable trayObject = _trayObjects[i];

            // Every tray object gets a slot, but the index only advances past Slotted ones, so an
            // unslotted piece shares the position of the next slotted piece. Slot i sits at
            // spacing/2 + spacing·i, minus the scroll.
            float slotPos = PieceSpacing / 2f + (PieceSpacing * index);

            trayObject.slotTransform.SetLocalPosition(slotPos - _scrollPosition, 0f, 0f);
            trayObject.slotTransform.ResetScale();

            // Slot local scale is reset to 1, so lossyScale is the pixel-to-world factor and the
            // piece's world scale equals CellSize × _pieceSize pixels, for example 192 × 0.2 =
            // 38.4 px.
            Vector3 trayScale = trayObject.slotTransform.lossyScale *CellSize * _pieceSize;

            trayObject.SetTrayTransformValues(trayObject.slotTransform.position, trayScale, trayObject.slotTransform.rotation);

            if (trayObject.CurrentState == Trayable.State.Slotted) index++;
        }
    }

    /// <summary>
    /// newSlot indexes SlottedObjects and must lie within it. The moved piece is removed, then
    /// inserted at the full-list index of the piece currently in that slot. For example, in
    /// [A,B,C,D] moving A to C's slot gives [B,C,A,D], after C, while moving D to B's slot gives
    /// [A,D,B,C], before B. With no slotted pieces it goes to index 0.
    /// </summary>
    private void OnTraySlotIndexChange(Trayable trayable, int newSlot)
    {
        int newTrayableIndex = 0;
        Trayable clickedTrayable = null;
        foreach (var Trayable in _trayObjects)
        {
            if (Trayable == trayable)
            {
                clickedTrayable = Trayable;
                break;
            }
        }

        Trayable[] slottedObjects = SlottedObjects;
        if (slottedObjects.Length > 0)
        {
            for (int i = 0; i < this.TrayObjects.Count; i++)
            {
                if (slottedObjects[newSlot] == this.TrayObjects[i])
                {
                    newTrayableIndex = i;
                    break;
                }
            }

            clickedTrayable.slotTransform.SetLocalPosition(y: slottedObjects[newSlot].slotTransform.localPosition.y);
        }
        
        List<Trayable> list = new List<Trayable>(this._trayObjects);
        list.Remove(clickedTrayable);
        list.Insert(newTrayableIndex, clickedTrayable);
        this._trayObjects = new List<Trayable>(list.ToArray());
    }

    public void Hide(float time = 1f, Easing.Type easing = Easing.Type.QuadOut)
    {
        // Tweens _hideValue to 1, then disables the component, so Update and LateUpdate stop and
        // the tray stays parked below the screen.
        TweenValue(_hideValue, 1f, time, easing, SetHideValue, () => { enabled = false; });
    }

    public void Show(float time = 1f, Easing.Type easing = Easing.Type.QuadOut)
    {
        // Enabling first lets Update and LateUpdate run and apply _hideValue while the tween moves
        // it back to 0.
        enabled = true;
        TweenValue(_hideValue, 0f, time, easing, SetHideValue, () => { enabled = true; });
    }

    public IEnumerator Coroutine_Hide(float time = 1f, Easing.Type easing = Easing.Type.QuadOut)
    {
        // These are the yielding variants for coroutines; Coroutine_Show passes no completion
        // callback because it has already enabled the component.
        yield return Easing.tweenValue_cr(_hideValue, 1f, time, easing, SetHideValue, () => { enabled = false; });
    }

    public IEnumerator Coroutine_Show(float time = 1f, Easing.Type easing = Easing.Type.QuadOut)
    {
        enabled = true;
        yield return Easing.tweenValue_cr(_hideValue, 0f, time, easing, SetHideValue);
    }

    private void SetHideValue(float t)
    {
        _hideValue = t;
    }

    /// <summary>
    /// Linear test by reference across all tray objects, whatever their state.
    /// </summary>
    private bool ContainsGroupFor(Trayable trayable)
    {
        for (int i = 0; i < _trayObjects.Count; i++)
            if (_trayObjects[i] == trayable)
                return true;

        return false;
    }
}
