/*
 * Shows an animated hint sprite that demonstrates a drag gesture, with separate sprites and clips
 * for touch and controller input. TouchHint loads clips by enum name from Resources at Start and
 * anchors itself to an edge of the level camera's view. It also updates its Alpha each frame from
 * the playing state and loops the active sprite's clip with a delay while playing. TouchHintHelper
 * builds one from a prefab, picks animation, anchor and distance from a drag delta, and plays it
 * after a fixed delay. TouchHintSprite applies its position and alpha, scaled by the parent's
 * Distance and Alpha, in every LateUpdate.
 */
using System.Collections;
using UnityEngine;

[SelectionBase]
public class TouchHint : AbstractMonoBehaviour
{
    /// <summary>
    /// The enum name, lowercased, forms the clip resource name, so renaming a value changes which
    /// clip loads.
    /// </summary>
    public enum Animation
    {
        None = 0,
        Drag_HorizontalLeft = 1000,
        Drag_HorizontalRight = 1050,
        Drag_Vertical = 1100,
    }

    /// <summary>
    /// Selects when AnchorToCameraBounds runs: Always runs it in every LateUpdate, while OnPlay and
    /// OnAnyStateChange run it on each Play call. Never matches no caller.
    /// </summary>
    public enum UpdateMode
    {
        Never = -1,
        Always = 0,
        OnPlay = 100,
        OnAnyStateChange = 200
    }

    /// <summary>
    /// Drag_Vertical loads "anim_touchHint_drag_vertical". A missing clip logs an error and returns
    /// null.
    /// </summary>
    private static AnimationClip GetClip(Animation animation)
    {
        var clip = Resources.Load<AnimationClip>("anim_touchHint_" + animation.ToString().ToLower());
        if (clip == null)
        {
            Debug.LogError("[TouchHint] Animation." + animation + " has not been configured");
        }
        return clip;
    }

    /// <summary>
    /// Performs the same lookup with a "stick_" infix for controller clips, e.g.
    /// "anim_touchHint_stick_drag_vertical".
    /// </summary>
    private static AnimationClip GetControllerClip(Animation animation)
    {
        var clip = Resources.Load<AnimationClip>("anim_touchHint_stick_" + animation.ToString().ToLower());
        if (clip == null)
        {
            Debug.LogError("[TouchHint] Controller Animation." + animation + " has not been configured");
        }
        return clip;
    }
    [SerializeField] private TouchHintSprite _hintSprite;
    [SerializeField] private TouchHintSprite _controllerHintSprite;

    [Header("Animation")]
    [SerializeField] private Animation _animation;
    [SerializeField] private Animation _controllerAnimation;
    [SerializeField] private float _delay;
    [SerializeField] private bool _isPlaying;

    [Header("Master Values")]
    [SerializeField] private float _distance = .2f;

    [Header("Anchoring")]
    [SerializeField] private UpdateMode _updateMode = UpdateMode.OnPlay;
    [SerializeField] private ScreenAnchor.VerticalPosition _playAnchorVertical = ScreenAnchor.VerticalPosition.Middle;
    [SerializeField] private ScreenAnchor.HorizontalPosition _playAnchorHorizontal = ScreenAnchor.HorizontalPosition.Center;

    private Color _color = Color.white;
    private float _alpha;

    private Vector3 _localOffset;

    public bool IsPlaying { get { return _isPlaying; } }
    public float Distance { get { return _distance; } set { _distance = value; } }
    public float Alpha { get { return _alpha; } set { _alpha = value; } }

    /// <summary>
    /// The sprite used for playback and sizing follows the live input type, so a switch during a
    /// loop affects the next cycle.
    /// </summary>
    private TouchHintSprite HintSprite
    {
        get { return GameCore.UsingController ? _controllerHintSprite : _hintSprite; }
    }

    protected override void Awake()
    {
        base.Awake();
        _alpha = 0f;
    }

    protected override void Start()
    {
        base.Start();
        // Clips are read from _animation and _controllerAnimation here, so SetProperties must run
        // before Start; TouchHintHelper calls it right after instantiating.
        _hintSprite.Setup(this, GetClip(_animation), _distance, true);
        _controllerHintSprite.Setup(this, GetControllerClip(_controllerAnimation), _distance, false);
        StartCoroutine(Coroutine_Animation());
        _hintSprite.gameObject.SetActive(!GameCore.UsingController);
        _controllerHintSprite.gameObject.SetActive(GameCore.UsingController);
        // Keeps the visible sprite matched to the input type; the handler is removed in OnDestroy.
        GameCore.OnInputTypeChanged += InputTypeChanges;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameCore.OnInputTypeChanged -= InputTypeChanges;
    }

    private void InputTypeChanges(GameCore.InputType input)
    {
        _hintSprite.gameObject.SetActive(!GameCore.UsingController);
        _controllerHintSprite.gameObject.SetActive(GameCore.UsingController);
    }

    protected override void Update()
    {
        base.Update();
        // Alpha is updated every frame by MathUtils.FrameLerp with rate .3 and the playing flag as
        // input. The sprites multiply their own alpha by it.
        _alpha = MathUtils.FrameLerp(_alpha, .3f, _isPlaying);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        CheckForAnchorUpdate(UpdateMode.Always);
    }

    public void Play()
    {
        _isPlaying = true;
        // At most one of these can match, since _updateMode holds a single value.
        CheckForAnchorUpdate(UpdateMode.OnPlay);
        CheckForAnchorUpdate(UpdateMode.OnAnyStateChange);
    }

    /// <summary>
    /// Stop does not cut the current clip: the loop lets it finish, waits the delay, then idles
    /// until Play.
    /// </summary>
    public void Stop()
    {
        _isPlaying = false;
    }

    /// <summary>
    /// Projects the top-right and bottom-left corners of the sprite bounds to screen space and
    /// returns the absolute width and height in pixels.
    /// </summary>
    private Vector2 GetPixelSize(Camera camera)
    {
        var bounds = HintSprite.SpriteRenderer.bounds;
        var WT = bounds.center + new Vector3(bounds.extents.x, bounds.extents.y);
        var BL = bounds.center - new Vector3(bounds.extents.x, bounds.extents.y);

        var screenWT = camera.WorldToScreenPoint(WT);
        var screenBL = camera.WorldToScreenPoint(BL);

        return new Vector2(Mathf.Abs(screenBL.x - screenWT.x), Mathf.Abs(screenBL.y - screenWT.y));
    }

    private void CheckForAnchorUpdate(UpdateMode mode)
    {
        if (_updateMode == mode)
        {
            AnchorToCameraBounds(_playAnchorVertical, _playAnchorHorizontal);
        }
    }

    /// <summary>
    /// The pixel offset pushes the anchor point inward by one sprite size: Bottom and Left add it,
    /// Top and Right subtract it, and Middle and Center add nothing. The computed z is replaced
    /// with the hint's own z before _localOffset is added.
    /// </summary>
    public void AnchorToCameraBounds(ScreenAnchor.VerticalPosition v, ScreenAnchor.HorizontalPosition h)
    {
        var camera = LevelCamera.Instance.Camera;
        var pixelSize = GetPixelSize(camera);
        var zDistance = ScreenAnchor.GetZDistanceFromCamera(transform.position.z, camera);
        
        Vector2 pixelOffset = Vector3.zero;
        if (v == ScreenAnchor.VerticalPosition.Bottom)
        {
            pixelOffset.y = pixelSize.y;
        }
        else if (v == ScreenAnchor.VerticalPosition.Top)
        {
            pixelOffset.y = -pixelSize.y;
        }

        if (h == ScreenAnchor.HorizontalPosition.Left)
        {
            pixelOffset.x = pixelSize.x;
        }
        else if (h == ScreenAnchor.HorizontalPosition.Right)
        {
            pixelOffset.x = -pixelSize.x;
        }

        Vector3 position = ScreenAnchor.GetPosition(camera, zDistance, v, h, pixelOffset);
        position.z = transform.position.z;
        transform.position = position + _localOffset;
    }

    public void SetProperties(Animation animation, Animation contorllerAnimation, UpdateMode updateMode, ScreenAnchor.HorizontalPosition anchorHorizontal, ScreenAnchor.VerticalPosition anchorVertical, float distance)
    {
        _animation = animation;
        _controllerAnimation = contorllerAnimation;
        _updateMode = updateMode;
        _playAnchorHorizontal = anchorHorizontal;
        _playAnchorVertical = anchorVertical;
        _distance = distance;
    }

    /// <summary>
    /// The offset moves the hint immediately and is also stored, so later anchoring adds it on top
    /// of the anchored position.
    /// </summary>
    public void SetOffset(Vector3 offset)
    {
        _localOffset = offset;
        transform.localPosition += offset;
    }

    /// <summary>
    /// Runs for the life of the component. It waits until playing, plays the active sprite's clip,
    /// waits for the clip to finish, then waits _delay seconds before checking again.
    /// </summary>
    private IEnumerator Coroutine_Animation()
    {
        while (true)
        {
            while (!_isPlaying)
            {
                yield return null;
            }
            HintSprite.Play();

            while (HintSprite.IsPlaying)
            {
                yield return null;
            }

            yield return WaitForSeconds(_delay);
        }
    }
}

/// <summary>
/// Wraps a TouchHint instantiated from the "UI/TouchHint" resource and configures it from a drag
/// direction.
/// </summary>
public class TouchHintHelper
{
    private const float TOUCH_HINT_DELAY = 3f;

    private readonly AbstractMonoBehaviour _behaviour;
    public TouchHint TouchHint { get; }

    public TouchHintHelper(AbstractMonoBehaviour behaviour, float deltaX, float deltaY, bool controllerSameDirection = false)
    {
        _behaviour = behaviour;

        TouchHint = (Object.Instantiate(Resources.Load("UI/TouchHint")) as GameObject).GetComponent<TouchHint>();
        TouchHint.Animation animation = TouchHint.Animation.None;
        TouchHint.Animation controllerAnimation = TouchHint.Animation.None;
        TouchHint.UpdateMode updateMode = TouchHint.UpdateMode.OnPlay;
        ScreenAnchor.HorizontalPosition hor = ScreenAnchor.HorizontalPosition.Right;
        ScreenAnchor.VerticalPosition ver = ScreenAnchor.VerticalPosition.Bottom;
        float distance = .2f;
        
        // Horizontal is chosen only when |deltaX| is strictly larger, so ties go vertical. For
        // example, deltaX -5 and deltaY 2 give Drag_HorizontalRight, a Left-Bottom anchor and
        // distance .2, with Drag_HorizontalLeft for the controller unless controllerSameDirection
        // is set. deltaX 5 gives Drag_HorizontalLeft, a Right-Bottom anchor and distance -.2.
        if (Mathf.Abs(deltaX) > Mathf.Abs(deltaY))
        {
            animation = deltaX < 0 ? TouchHint.Animation.Drag_HorizontalRight : TouchHint.Animation.Drag_HorizontalLeft;
            if (deltaX > 0)
            {
                distance *= -1;
            }
            else
            {
                hor = ScreenAnchor.HorizontalPosition.Left;
            }

            if (controllerSameDirection)
            {
                controllerAnimation = animation;
            }
            else
            {
                controllerAnimation = animation == TouchHint.Animation.Drag_HorizontalLeft ? TouchHint.Animation.Drag_HorizontalRight : TouchHint.Animation.Drag_HorizontalLeft;
            }
        }
        else
        {
            animation = TouchHint.Animation.Drag_Vertical;
            controllerAnimation = TouchHint.Animation.Drag_Vertical;
            // Positive deltaY anchors Top with distance -.2; otherwise the anchor stays Bottom
            // with .2. The horizontal anchor stays Right in both cases.
            if (deltaY > 0)
            {
                distance *= -1;
                ver = ScreenAnchor.VerticalPosition.Top;
            }
        }
        TouchHint.SetProperties(animation, controllerAnimation, updateMode, hor, ver, distance);
    }

    /// <summary>
    /// Scheduled on the owning behaviour to fire after 3 seconds. A null predicate always plays;
    /// otherwise the predicate is evaluated when the delay ends.
    /// </summary>
    public void PlayTouchHint(System.Func<bool> shouldPlay)
    {
        _behaviour.TimeDelayedCallback(TOUCH_HINT_DELAY, delegate
        {
            if (shouldPlay == null || shouldPlay())
            {
                TouchHint.Play();
            }
        });
    }
}

/// <summary>
/// Sprite part of a hint: its own Animation component plays one clip, and the public position and
/// alpha fields become its local position and renderer alpha.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class TouchHintSprite : AbstractMonoBehaviour
{
    public SpriteRenderer SpriteRenderer { get; private set; }
    public float alpha = 1f;
    public Vector3 position = Vector3.zero;
    private TouchHint _parent;
    private Animation _animation;
    private SpriteRenderer _childRenderer;

    public bool IsPlaying
    {
        get { return _animation.isPlaying; }
    }

    protected override void Awake()
    {
        base.Awake();

        SpriteRenderer = GetComponent<SpriteRenderer>();
        if (transform.childCount > 0)
        {
            _childRenderer = transform.GetChild(0).GetComponent<SpriteRenderer>();
        }

        _animation = GetComponent<Animation>();

        // Any existing Animation is replaced with a fresh one that does not auto-play, so its
        // clips come from Setup.
        if (_animation != null)
        {
            DestroyImmediate(_animation);
        }
        _animation = gameObject.AddComponent<Animation>();

        _animation.playAutomatically = false;

        SetProperties();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Each enable starts invisible. The guard skips applying until Awake has cached the
        // renderer.
        alpha = 0;
        if (SpriteRenderer != null)
        {
            SetProperties();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (_animation != null)
        {
            _animation.Stop();
        }
    }

    /// <summary>
    /// The clip becomes the default and is registered under its own name, which Play uses to start
    /// it.
    /// </summary>
    public void Setup(TouchHint parent, AnimationClip clip, float distance, bool touchHint)
    {
        _parent = parent;
        _animation.clip = clip;
        _animation.AddClip(clip, clip.name);
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        if (gameObject.activeSelf)
        {
            SetProperties();
        }
    }

    public void Play()
    {
        _animation.Play(_animation.clip.name);
    }

    /// <summary>
    /// For example, position (1,0,0) with parent Distance -.2 gives local x -.2, and alpha 1 with
    /// parent Alpha .5 gives .5 on this renderer and on the first child's. Before Setup there is no
    /// parent, so the raw values apply.
    /// </summary>
    private void SetProperties()
    {
        Vector3 localPosition = position;
        Color color = SpriteRenderer.color;
        Color childColor = _childRenderer != null ? _childRenderer.color : Color.white;
        color.a = childColor.a = alpha;

        if (_parent != null)
        {
            localPosition *= _parent.Distance;
            color.a *= _parent.Alpha;
            childColor.a *= _parent.Alpha;
        }

        transform.localPosition = localPosition;
        SpriteRenderer.color = color;
        if (_childRenderer != null)
        {
            _childRenderer.color = childColor;
        }
    }
}
