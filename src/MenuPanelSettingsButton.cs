/*
 * Animates one settings row button: it tweens its colour and scale on hover, nudges it down while
 * pressed and lets a controller press it. Pointer events from the EventSystem and the Confirm
 * button polled in LateUpdate both go through OnPointerDown and OnPointerUp. Those start press and
 * release position tweens through one shared coroutine slot. The panel moves controller focus by
 * calling SetHoveredState, which turns on this button's controller input, so only the highlighted
 * row reacts to Confirm.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using RektTransform;

[RequireComponent(typeof(Button))]
public class MenuPanelSettingsButton : ControllerInputMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    Button _button;

    #region Inspector Fields

    [Header("Hover Animations")]
    [SerializeField] Color _baseColour = Color.white;
    [SerializeField] Color _hoverColour = new Color(1, 0.94f, 0);
    /// <summary>
    /// Multiplier on the scale captured in Awake; 1.1 makes a hovered row 10% larger.
    /// </summary>
    [SerializeField] float _hoverScale = 1.1f;

    #endregion

    private RectTransform _rectTransform;
    private Graphic _graphic;
    private Vector3 _startScale;

    private Vector2 _startAnchoredPosition;
    private Vector2 _pressedAnchoredPosition;
    private Coroutine _hoverCoroutine;

    #region Unity

    protected override void Awake()
    {
        base.Awake();

        _rectTransform = GetComponent<RectTransform>();
        _graphic = GetComponent<Image>();
        _button = GetComponent<Button>();

        _startScale = transform.localScale;

        _startAnchoredPosition = _rectTransform.anchoredPosition;
        _pressedAnchoredPosition = _startAnchoredPosition;
        // The pressed position sits lower by 5% of the rect height; with a height of 80 the row
        // moves down 4 units.
        _pressedAnchoredPosition.y -= _rectTransform.GetHeight() * 0.05f;

        GameCore.OnInputTypeChanged += InputTypeChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameCore.OnInputTypeChanged -= InputTypeChanged;
    }

    #endregion

    /// <summary>
    /// Does nothing while the component is disabled. Otherwise the button is clickable only under
    /// mouse and keyboard, because under a controller its interactability is set per row by
    /// SetHoveredState.
    /// </summary>
    void InputTypeChanged(GameCore.InputType inputType)
    {
        if (!enabled)
            return;

        _button.interactable = inputType == GameCore.InputType.MouseKeyboard;
    }

    /// <summary>
    /// When Confirm is released, onClick is invoked before the release tween starts, so the panel's
    /// handler runs in the same frame the key goes up.
    /// </summary>
    protected override void LateUpdate()
    {
        if (!ControllerInputEnabled)
            return;

        if (ControllerUtils.GetButtonDown(ControllerUtils.Button.Confirm))
            OnPointerDown(null);

        if (ControllerUtils.GetButtonUp(ControllerUtils.Button.Confirm))
        {
            _button.onClick.Invoke();

            OnPointerUp(null);
        }
    }

    #region Event Callbacks

    public void OnPointerDown(PointerEventData eventData)
    {
        StartScaleCoroutine(coroutine_Press());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StartScaleCoroutine(coroutine_Release());

        HapticFeedback.Trigger(HapticFeedbackPattern.ImpactHeavy);
    }

    #endregion

    #region Scale Control

    protected void StopScaleCoroutine()
    {
        if (_scaleCoroutine != null)
        {
            StopCoroutine(_scaleCoroutine);

            _scaleCoroutine = null;
        }
    }

    /// <summary>
    /// Stops any running press or release tween first so two tweens never drive anchoredPosition at
    /// the same time.
    /// </summary>
    protected void StartScaleCoroutine(IEnumerator coroutine)
    {
        StopScaleCoroutine();

        _scaleCoroutine = coroutine;

        StartCoroutine(_scaleCoroutine);
    }

    #region Pressed

    const float PRESS_TIME = 0.1f;
    const Easing.Type PRESS_EASE = Easing.Type.CubicOut;

    IEnumerator _scaleCoroutine;

    IEnumerator coroutine_Press()
    {
        var t = 0f;

        // Time advances by LocalDeltaTime, and the last eased step stops short of lerp 1, so the
        // assignment after the loop snaps to the exact target.
        while (t < PRESS_TIME)
        {
            float lerp = t / PRESS_TIME;

            _rectTransform.anchoredPosition = Easing.Vector2Ease(PRESS_EASE, _startAnchoredPosition, _pressedAnchoredPosition, lerp);

            t += LocalDeltaTime;

            yield return null;
        }

        _rectTransform.anchoredPosition = _pressedAnchoredPosition;
    }

    #endregion

    #region Released

    const float RELEASE_TIME = 0.2f;
    const Easing.Type RELEASE_EASE = Easing.Type.CubicOut;

    IEnumerator coroutine_Release()
    {
        float t = 0f;

        while (t < RELEASE_TIME)
        {
            float lerp = t / RELEASE_TIME;

            _rectTransform.anchoredPosition = Easing.Vector3Ease(RELEASE_EASE, _pressedAnchoredPosition, _startAnchoredPosition, lerp);

            t += LocalDeltaTime;

            yield return null;
        }

        _rectTransform.anchoredPosition = _startAnchoredPosition;
    }

    #endregion

    #endregion

    #region Event Callbacks

    public void OnPointerEnter(PointerEventData eventData)
    {
        CursorManager.Instance.MouseOver(gameObject);
        
        SetHoveredState(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        CursorManager.Instance.MouseExit(gameObject);

        SetHoveredState(false);
    }

    #endregion

    /// <summary>
    /// With a controller, hovering turns both controller input and interactability on or off; with
    /// a mouse, hovering never enables controller input, but leaving still disables it.
    /// </summary>
    public void SetHoveredState(bool isHovered)
    {
        if (GameCore.UsingController || !isHovered)
            ControllerInputEnabled = isHovered;

        if (GameCore.UsingController)
        {
            _button.interactable = isHovered;
        }    

        // A coroutine can't start on an inactive GameObject, so the visual tween is skipped then.
        // Otherwise any earlier tween is stopped before the new one starts, and the new tween's
        // completion callback clears the handle.
        if (_graphic == null || !gameObject.activeSelf)
            return;

        if (_hoverCoroutine != null)
            StopCoroutine(_hoverCoroutine);

        _hoverCoroutine = StartCoroutine(UIUtilities.coroutine_ChangeColourAndScale(
                                                transform, 
                                                _graphic, 
                                                isHovered ? _hoverColour : _baseColour, 
                                                isHovered ? _startScale * _hoverScale : _startScale,
                                                () => { _hoverCoroutine = null; }));
    }
}
