/*
 * One row in the language picker. `Setup` stores the language key, hooks the click that switches
 * I2 Localization to that language and saves it to the settings data, and renders the native name
 * in its own font and text direction. Each frame the background and text colors ease toward the
 * active, hovered or inactive colors. A pointer or controller press nudges the label down and back
 * with two timed coroutines. Hovering decides whether this row handles the controller Confirm
 * button.
 */
using I2.Loc;
using RektTransform;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuPanelSettingsLanguagesButton : ControllerInputMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    #region Events
    /// <summary>
    /// Raised after a click whether or not the language could be set.
    /// </summary>
    public event Action OnClickEvent;
    #endregion

    #region Constants
    // COLORS
    private static readonly Color COLOR_INACTIVE = Color.white;
    private static readonly Color COLOR_ACTIVE = new Color32(9, 10, 70, 255);
    private static readonly Color COLOR_HOVER = new Color32(255, 241, 000, 255);

    // HOVER PRESS/RELEASE
    private const float PRESS_TIME = 0.1f;
    private const Easing.Type PRESS_EASE = Easing.Type.CubicOut;
    private const float RELEASE_TIME = 0.2f;
    private const Easing.Type RELEASE_EASE = Easing.Type.CubicOut;
    #endregion

    #region Inspector Variables
    [SerializeField] private Text _text = null;
    [SerializeField] private Image _background = null;
    #endregion

    #region Public Variables
    public string LanguageKey => _languageKey;
    /// <summary>
    /// Looked up once, then cached.
    /// </summary>
    public RectTransform RectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = GetComponent<RectTransform>();
            }
            return _rectTransform;
        }
    }
    #endregion

    #region Private Variables
    /// <summary>
    /// Assigned only in `Setup`, which must run before a controller Confirm release invokes it.
    /// </summary>
    private Button _button = null;
    private string _languageKey = null;

    private RectTransform _rectTransform = null;
    private Vector2 _startAnchoredPosition;
    /// <summary>
    /// The pressed label position is 5% of the label height lower; a label 40 units tall moves down
    /// by 2.
    /// </summary>
    private Vector2 _pressedAnchoredPosition;

    private bool _hovered = false;
    private bool _active = false;

    private IEnumerator _scaleCoroutine = null;
    #endregion

    #region MonoBehaviour Messages
    protected override void Awake()
    {
        base.Awake();

        _startAnchoredPosition = _text.rectTransform.anchoredPosition;
        _pressedAnchoredPosition = _startAnchoredPosition;
        _pressedAnchoredPosition.y -= _text.rectTransform.GetHeight() * 0.05f;
    }

    protected override void Update()
    {
        base.Update();

        // Active takes priority over hovered.
        Color backgroundStartColor = _active ? COLOR_ACTIVE : _hovered ? COLOR_HOVER : COLOR_INACTIVE;
        // The color moves a fixed share of the remaining gap each frame: at 60 fps, t ≈ 0.083, so
        // about 8% of the distance closes per frame.
        _background.color = Color.Lerp(_background.color, backgroundStartColor, LocalDeltaTime * 5f);

        // Text uses the opposite color pair, so an active row shows white text.
        Color textStartColor = _active ? COLOR_INACTIVE : COLOR_ACTIVE;
        _text.color = Color.Lerp(_text.color, textStartColor, LocalDeltaTime * 5f);
    }

    protected override void LateUpdate()
    {
        if (!ControllerInputEnabled)
        {
            return;
        }

        // Confirm press and release replay the pointer handlers with no event data; the release
        // also fires the click, which sets the language.
        if (ControllerUtils.GetButtonDown(ControllerUtils.Button.Confirm))
        {
            OnPointerDown(null);
        }
        if (ControllerUtils.GetButtonUp(ControllerUtils.Button.Confirm))
        {
            OnPointerUp(null);
            _button.onClick.Invoke();
        }
    }
    #endregion

    #region Public Methods
    public void Setup(string text, string languageKey, string font)
    {
        _languageKey = languageKey;
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnButtonPress);

        DoLocalize(text, languageKey, font);
    }

    public void SetActive(bool isActive)
    {
        _active = isActive;
    }
    #endregion

    #region Button Methods
    private void OnButtonPress()
    {
        // Set the language.
        if (LocalizationManager.HasLanguage(_languageKey))
        {
            LocalizationManager.CurrentLanguage = _languageKey;
            SettingsData.Data.Language = _languageKey;
        }
        else
        {
            Debug.LogError($"Language '{_languageKey}' does is not included in the loc table");
        }

        // Extra event.
        OnClickEvent?.Invoke();
    }
    #endregion

    #region Updating Methods
    private void DoLocalize(string text, string languageKey, string font)
    {
        // Do font.
        var newFont = LocalizationManager.FindAsset(font) as Font;
        if (newFont == null)
        {
            newFont = ResourceManager.pInstance.GetAsset<Font>(font);
        }

        if (newFont != null && newFont != _text.font)
        {
            _text.font = newFont;
        }

        // Main Text.
        if (LocalizationManager.IsRTL(LocalizationManager.GetLanguageCode(languageKey)))
        {
            text = LocalizationManager.ApplyRTLfix(text);
        }
        _text.text = text;

        // Marks the label's mesh for rebuild.
        _text.SetVerticesDirty();
    }
    #endregion

    #region Pointer Methods
    public void OnPointerDown(PointerEventData eventData)
    {
        HapticFeedback.Trigger(HapticFeedbackPattern.ImpactHeavy);
        StartScaleCoroutine(coroutine_Press());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
        StartScaleCoroutine(coroutine_Release());
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        CursorManager.Instance.MouseOver(gameObject);
        SetHovered(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        CursorManager.Instance.MouseExit(gameObject);
        SetHovered(false);
    }
    #endregion

    public void SetHovered(bool isHovered)
    {
        _hovered = isHovered;

        // With a controller, hovering turns Confirm handling on. With a mouse, hover never turns
        // it on, but leaving a row always turns it off.
        if (GameCore.UsingController || !isHovered)
        {
            ControllerInputEnabled = isHovered;
        }
    }

    #region Animation
    protected void StopScaleCoroutine()
    {
        if (_scaleCoroutine != null)
        {
            StopCoroutine(_scaleCoroutine);
            _scaleCoroutine = null;
        }
    }

    /// <summary>
    /// Only one animation runs at a time. A release that interrupts a press starts from the full
    /// pressed position, so the label can jump.
    /// </summary>
    protected void StartScaleCoroutine(IEnumerator coroutine)
    {
        StopScaleCoroutine();
        _scaleCoroutine = coroutine;
        StartCoroutine(_scaleCoroutine);
    }

    private IEnumerator coroutine_Press()
    {
        float timer = 0f;
        // Progress stays below 1 inside the loop; the final assignment lands exactly on the
        // target. At 60 fps, 0.1 s is about 6 frames.
        while (timer < PRESS_TIME)
        {
            float progress = timer / PRESS_TIME;
            _text.rectTransform.anchoredPosition = Easing.Vector2Ease(Easing.Type.CubicOut, _startAnchoredPosition, _pressedAnchoredPosition, progress);

            timer += LocalDeltaTime;
            yield return null;
        }
        _text.rectTransform.anchoredPosition = _pressedAnchoredPosition;
    }

    private IEnumerator coroutine_Release()
    {
        float timer = 0f;
        while (timer < RELEASE_TIME)
        {
            float progress = timer / RELEASE_TIME;
            // Release eases back over 0.2 s, twice as long as the press.
            _text.rectTransform.anchoredPosition = Easing.Vector3Ease(Easing.Type.CubicOut, _pressedAnchoredPosition, _startAnchoredPosition, progress);

            timer += LocalDeltaTime;
            yield return null;
        }
        _text.rectTransform.anchoredPosition = _startAnchoredPosition;
    }
    #endregion
}
