/*
 * One answer button in the conversation minigame. Setup places it by its position index, fills two
 * Text fields from a localization term and plays a grow-in animation, after which it accepts
 * input. A pointer or controller press shrinks it, marks it selected and reports its position
 * through OnPointerDownEvent. The release reports OnInteractionEvent and springs it back to size,
 * and Hide fades its text. Each method that starts an animation first stops all running
 * coroutines, so only the latest animation runs.
 */
using System;
using System.Collections;
using RektTransform;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Levels.Minigames.MomTalking {
  public class MomTalkingMinigameChoice : AbstractMonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    [SerializeField]               private RectTransform _container;
    [SerializeField]               private Text          _top;
    [SerializeField]               private Text          _bottom;

    private Image _image;

    private RectTransform     _rectTransform;
    private IEnumerator       _scaleCoroutine;
    /// <summary>
    /// Position in the pair, -1 until Setup runs; this is the value both events report.
    /// </summary>
    private                       int               _index = -1;
    private                       Vector3           _startScale;
    private                       bool              _isInteractive;
    private                       bool              _isSelected;
    /// <summary>
    /// Blend between the inactive and selected colours, updated every frame in Update.
    /// </summary>
    private                       float             _selectedInfluence;
    /// <summary>
    /// Index of the term in the parent's key list, used for response counting.
    /// </summary>
    private                       int               _keyIndex;

    /// <summary>
    /// Pressed size as a fraction of the starting scale.
    /// </summary>
    private const float PRESSED_SCALE = 0.8f;

    public bool IsPressed { get; private set; }

    public bool IsHovered { get; set; }

    public int KeyIndex => _keyIndex;

    public event Action<int> OnInteractionEvent;
    public event Action<int> OnPointerDownEvent;

    public bool IsInteractive {
      get => _isInteractive;
      set => _isInteractive = value;
    }

    protected override void Awake() {
      base.Awake();

      _rectTransform = GetComponent<RectTransform>();
      _image         = GetComponent<Image>();
      // All scale animations work relative to this starting scale of the container.
      _startScale    = _container.localScale;
    }

    private static readonly Color COLOR_BG_INACTIVE   = new Color32(255, 255, 255, 0);
    private static readonly Color COLOR_BG_SELECTED   = new Color32(109, 208, 247, 255);
    private static readonly Color COLOR_TEXT_INACTIVE = new Color32(0, 0, 0, 255);
    private static readonly Color COLOR_TEXT_SELECTED = new Color32(255, 255, 255, 255);

    protected override void Update() {
      base.Update();

      // The blend value goes through MathUtils.FrameLerp with the selected flag each frame.
      // Colours are written only while selected, so an unselected choice keeps whatever colours it
      // already has.
      _selectedInfluence = MathUtils.FrameLerp(_selectedInfluence, 0.3f, _isSelected);

      if (_isSelected) {
        _image.color  = Color.Lerp(COLOR_BG_INACTIVE,   COLOR_BG_SELECTED,   _selectedInfluence);
        _top.color    = Color.Lerp(COLOR_TEXT_INACTIVE, COLOR_TEXT_SELECTED, _selectedInfluence);
        _bottom.color = Color.Lerp(COLOR_TEXT_INACTIVE, COLOR_TEXT_SELECTED, _selectedInfluence);
      }
    }

    public void Setup(int index, string locKey, int locKeyIndex) {
      gameObject.SetActive(true);
      _index     = index;
      _keyIndex  = locKeyIndex;
      // Stacks choices downward: position 1 sits one full height below position 0.
      _rectTransform.anchoredPosition = new Vector2(0, -index * _rectTransform.GetHeight());

      var term = I2.Loc.LocalizationManager.GetTermData(locKey);
      var allLang = I2.Loc.LocalizationManager.GetAllLanguages(false);
      // fonts/normal is a localization term whose translation names the font asset to load.
      var fontTerm = I2.Loc.LocalizationManager.GetTermTranslation("fonts/normal", true);

      string log = "\r\n-----\r\nTranslation Info: " + term.Term + "\r\n-----\r\n";
      log +=  "Translations: " + term.Languages.Length;
      foreach (var lang in term.Languages) {
        log += "\r\n  - " + lang;
      }
      
      log += "\r\n\r\nAvailable Languages: ";
      log +=  allLang.Count + "\r\n-----";
      foreach (var lang in allLang) {
        log += "\r\n  - " + lang;
      }

      log += "\r\n\r\n";
      Debug.Log("[LOC]".Colored(MoreColors.OrangeRed) + " Finding localiztion terms for " + "MomTalkingMinigame".Bold().Italics().Colored(MoreColors.CornflowerBlue) + log);
      
      int indexEng, indexTrad, indexLanguage;
      indexEng = 0;
      indexTrad = 0;
      indexLanguage = 0;
      // Finds the indices of English, Traditional Chinese and the current language. A language
      // that is not found keeps index 0, and a later matching name overrides an earlier one.
      for (int i = 0; i < allLang.Count; i++) {
        if (allLang[i].ToLower() == "english")
        {
          indexEng = i;
        }
        if (allLang[i].ToLower() == "chinese traditional")
        {
          indexTrad = i;
        }
        if ( allLang[i].ToLower() == I2.Loc.LocalizationManager.CurrentLanguage.ToLower())
        {
          indexLanguage = i;
        }
      }

      string translationEng = term.GetTranslation(indexEng, I2.Loc.eTransTag_Input.Any, I2.Loc.eTransTag_Plural.Any);
      string translationTrad = term.GetTranslation(indexTrad, I2.Loc.eTransTag_Input.Any, I2.Loc.eTransTag_Plural.Any);
      string translationLocal = term.GetTranslation(indexLanguage, I2.Loc.eTransTag_Input.Any, I2.Loc.eTransTag_Plural.Any);
      // Only the current-language text gets right-to-left fixing.
      translationLocal = I2.Loc.LocalizationManager.FixRTL_IfNeeded(translationLocal);

      Font fontGlobal = I2.Loc.LocalizationManager.FindAsset(fontTerm) as Font;

      // Falls back to the resource manager when the asset lookup returns nothing.
      if (fontGlobal == null)
        fontGlobal = I2.Loc.ResourceManager.pInstance.GetAsset<Font>(fontTerm);
      
      _top.font = fontGlobal;
        _bottom.font = fontGlobal;

        // For any Chinese language the local text goes on top, with English in brackets below.
        // Otherwise the Traditional Chinese text goes on top, with the local text in brackets
        // below.
        if (I2.Loc.LocalizationManager.CurrentLanguage.ToLower().Contains("chinese")) {
          _top.text = translationLocal;
          _bottom.text = "(" + translationEng + ")";
        }
        else {
          if (I2.Loc.LocalizationManager.CurrentLanguage.ToLower().Contains("arabic"))
          {
            // Arabic gets a taller bottom field, 120 units high.
            _bottom.rectTransform.sizeDelta = new Vector2(_bottom.rectTransform.sizeDelta.x, 120f);
          }
          
          _top.alignByGeometry = true;
          _top.text = translationTrad;
          _bottom.text = "(" + translationLocal + ")";
        }
      

      // Cancels any animation left from earlier use before growing in.
      StopAllCoroutines();
      StartCoroutine(coroutine_Setup());
    }

    public void Hide() {
      StopAllCoroutines();
      StartCoroutine(coroutine_Hide());
    }

    public void OnPointerDown(PointerEventData eventData) {
      // A press is ignored while the choice is already pressed or before the grow-in has enabled
      // input, and each accepted press disables further presses on this choice.
      if (IsPressed || !_isInteractive) return;

      IsPressed      = true;
      _isInteractive = false;

      _isSelected = true;

      if (OnPointerDownEvent != null) OnPointerDownEvent.Invoke(_index);

      Press();
    }

    public void OnPointerUp(PointerEventData eventData) {
      // Only a release that follows a press on this choice counts as an interaction.
      if (!IsPressed) return;

      IsPressed = false;

      if (OnInteractionEvent != null) OnInteractionEvent.Invoke(_index);

      Release();
    }

    private void Press() {
      StopAllCoroutines();
      StartCoroutine(coroutine_Press());
    }

    private void Release() {
      StopAllCoroutines();
      StartCoroutine(coroutine_Release());
    }

    private IEnumerator coroutine_Press() {
      float   t     = 0f;
      Vector3 start = _startScale;
      Vector3 end   = _startScale * PRESSED_SCALE;

      // Shrinks over 0.1 seconds of LocalDeltaTime. The assignment after the loop lands exactly on
      // the end scale, because the loop can stop before n reaches 1.
      while (t < 0.1f) {
        float n = t / 0.1f;
        _container.localScale =  Easing.Vector3Ease(Easing.Type.SineOut, start, end, n);
        t                     += LocalDeltaTime;
        yield return null;
      }

      _container.localScale = end;
    }

    private IEnumerator coroutine_Release() {
      float   t     = 0f;
      Vector3 start = _startScale * PRESSED_SCALE;
      Vector3 end   = _startScale;

      while (t < 0.5f) {
        float n = t / 0.5f;
        // BackOut overshoots slightly before settling at full size over 0.5 seconds.
        _container.localScale =  Easing.Vector3Ease(Easing.Type.BackOut, start, end, n);
        t                     += LocalDeltaTime;
        yield return null;
      }

      _container.localScale = end;
    }

    private IEnumerator coroutine_Setup() {
      float t = 0f;

      // Input opens 0.15 seconds in, halfway through the 0.3-second grow from half size.
      TimeDelayedCallback(0.15f, () => { _isInteractive = true; });

      Vector3 start = _startScale * 0.5f;
      Vector3 end   = _startScale;

      while (t < 0.3f) {
        float n = t / 0.3f;
        _container.localScale =  Easing.Vector3Ease(Easing.Type.QuartOut, start, end, n);
        t                     += LocalDeltaTime;
        yield return null;
      }

      _container.localScale = end;
    }

    private IEnumerator coroutine_Hide() {
      float   t          = 0f;
      Vector3 startScale = _startScale;
      Vector3 endScale   = _startScale * 0.9f;

      // Both texts fade from the top text's colour to that same colour at 0.25 alpha over 0.2
      // seconds.
      Color colorStart = _top.color;
      Color colorEnd = colorStart.ToAlpha(0.25f);

      // Clearing interaction before the fade stops a late press during it.
      _isInteractive = false;

      while (t < 0.2f) {
        float n = t / 0.2f;
        _top.color    =  Color.Lerp(colorStart, colorEnd, n);
        _bottom.color =  Color.Lerp(colorStart, colorEnd, n);
        t             += LocalDeltaTime;
        yield return null;
      }
    }
  }
}
