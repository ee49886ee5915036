/*
 * Couples a push minigame's progress value to the scene. As the value goes from 0 to 1, the camera
 * background blends between two colours, the title card fades out and a character moves along a
 * ranged height. Starting the panel starts the minigame. On completion the minigame button's
 * sprite fades and the minigame is hidden, then the eyelids are hidden after a one-second gap.
 * After another second the next button is shown and enabled, and clicking it completes the content
 * node.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System;
using System.Collections;

using I2.Loc;

using FMODUnity;

using Renmelor.CSM;

using Puzzles.Dial;
using Levels.Minigames.Push;
using System.Collections.Generic;
using System.Linq;

using Colorful;

namespace Levels.WakeUp
{
  /// <summary>
  /// Contains all the functionality for the push and pull panel thing.
  /// </summary>
  public class WakeUpLevelPanelPush : AbstractWakeUpLevelPanel
  {
    #region SERIALIZABLE PROPERTIES
    
    [Header("Panel properties")]
    
    [SerializeField]
    private PushMinigame _minigame;
    
    [SerializeField]
    private NavButton _button;
    
    [SerializeField]
    private Color _startColor;
    
    [SerializeField]
    private Color _endColor;
    
    [SerializeField]
    private Transform _florence;
    
    [SerializeField]
    private Image _eyelids;

    [SerializeField]
    private RangedFloat  _position;

    [SerializeField]
    private CanvasGroup _titleCard;

    #endregion
    
    #region PRIVATE PROPERTIES

    private Outline _titleCardArabicOutline;

    #endregion

    #region OVERRIDE METHODS
    
    protected override void Start()
    {
      base.Start();

      _minigame.OnCompleteEvent += OnMinigameComplete;
      _minigame.OnValueChangedEvent += OnMinigameValueChanged;
      _button.OnClickEvent += OnNextButtonClick;
    }

    protected override void OnPanelStart()
    {
      base.OnPanelStart();

      _minigame.StartMinigame();

      // HACK: Make arabic text way less poppin
      _titleCardArabicOutline = _titleCard.GetComponentInChildren<Outline>();

      // For a language whose name contains "arabic", the title card's first child Image is widened
      // to 300 units and keeps its height.
      if (LocalizationManager.CurrentLanguage.ToLower().Contains("arabic")) {
        var image = _titleCard.GetComponentInChildren<Image>();
        
        if (image != null)
        {
          image.rectTransform.sizeDelta = new Vector2(300f, image.rectTransform.sizeDelta.y);
        }
      }
    }

    #endregion

    #region PRIVATE METHODS

    private void OnNextButtonClick()
    {
      // Input is turned off first so further clicks cannot complete the node again.
      _button.ControllerInputEnabled = false;

      CompleteContentNode();
    }

    private void OnMinigameValueChanged(float value)
    {
      var bgColor = Color.Lerp(_startColor, _endColor, value);
      LevelCamera.Instance.SetBackgroundColor(bgColor);

      // The outline is only looked up in OnPanelStart, so before that it is null and skipped;
      // matching its colour to the background lets it blend in.
      if (_titleCardArabicOutline != null)
      {
        _titleCardArabicOutline.effectColor = bgColor;
      }

      // The squared fade keeps the card visible early on: at value 0.5 alpha is 0.75, and at 1 it
      // is 0.
      _titleCard.alpha = 1f - (value * value);

      _florence.SetPosition(y: _position.Evaluate(value));
    }

    private void OnMinigameComplete()
    {
      StartCoroutine(coroutine_EndAnimation());
    }

    private IEnumerator coroutine_EndAnimation()
    {
      var button = _minigame.GetComponentInChildren<UISimpleButton>();
      var sprite = button.GetComponent<SpriteRenderer>();

      // Fades the minigame button sprite's alpha from 1 to 0 over 0.5 s before the minigame is
      // deactivated.
      yield return Easing.TweenValue(1f, 0f, 0.5f, Easing.Type.Linear, (t) => sprite.color = sprite.color.ToAlpha(t));
      _minigame.gameObject.SetActive(false);
      yield return new WaitForSeconds(1f);
      _eyelids.enabled = false;
      yield return new WaitForSeconds(1f);

      _button.SetState(NavButtonState.Visible);
      _button.ControllerInputEnabled = true;

      yield break;
    }

    #endregion
  }
}
