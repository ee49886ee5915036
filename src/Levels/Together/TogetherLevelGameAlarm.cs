/*
 * Alarm UI element that shakes with haptics until it is pressed, shrinks while held and slides off
 * screen on release. Show resets the transform, activates one alarm panel chosen by how many
 * dismissals have happened, and starts an endless shake coroutine; a press stops it. A release
 * raises OnInteractionEvent and advances the panel index. Each frame Update sets scale from the
 * press influence and position from _wasPressed. Controller interact input is fed into the same
 * pointer handlers.
 */
using System;

using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Levels.Together
{
  [RequireComponent(typeof(CanvasGroup))]
  public class TogetherLevelGameAlarm : ControllerInputMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
  {
    #region SERIALIZABLE PROPERTIES

    [SerializeField]
    private GameObject[] _alarmPanels;

    #endregion

    private RectTransform _rectTransform;
    private CanvasGroup _canvasGroup;

    private bool _isBeingPressed;
    private bool _wasPressed;

    private int _panelIndex;
    private Vector2 _startAnchorPosition;
    private Vector2 _outAnchoredPosition;
    private Vector3 _startScale;

    private float _pressInfluence;
    private float _positionInfluence;

    #region PUBLIC PROPERTIES

    public CanvasGroup CanvasGroup
    {
      get { return _canvasGroup; }
    }

    #endregion

    public event Action OnInteractionEvent;

    public event Action OnShakeEvent;

    protected override void Awake()
    {
      base.Awake();

      _rectTransform = GetComponent<RectTransform>();
      _canvasGroup = GetComponent<CanvasGroup>();

      _startAnchorPosition = _rectTransform.anchoredPosition;
      _startScale = _rectTransform.localScale;
      // The out position sits 1000 units below the rest position. _wasPressed starts true so
      // presses are ignored until Show clears it.
      _outAnchoredPosition = _startAnchorPosition + new Vector2(0f, -1000f);
      _wasPressed = true;
    }

    protected override void Update()
    {
      base.Update();
      
      if (ControllerInputEnabled)
      {
        if (ControllerUtils.InteractDown)
        {
          // Null event data is passed; the pointer handlers never read it.
          OnPointerDown(null);
        }
        else if (ControllerUtils.InteractUp)
        {
          OnPointerUp(null);
        }
      }

      if (_isBeingPressed)
      {
        _pressInfluence = MathUtils.FrameLerp(_pressInfluence, 0.1f, forward: true);
        // While held, the scale heads toward 80% of the start scale with ExpoOut easing; after
        // release an ElasticIn ease is used on the way back.
        _rectTransform.localScale = Vector3.LerpUnclamped(_startScale, _startScale * 0.8f, Easing.Ease(Easing.Type.ExpoOut, 0f, 1f, _pressInfluence));
      }
      else
      {
        _pressInfluence = MathUtils.FrameLerp(_pressInfluence, 0.8f, forward: false);
        _rectTransform.localScale = Vector3.LerpUnclamped(_startScale, _startScale * 0.8f, Easing.Ease(Easing.Type.ElasticIn, 0f, 1f, _pressInfluence));
      }

      // _wasPressed picks the direction: after a release the element eases toward the out
      // position, and Show's reset puts it back at rest.
      _positionInfluence = MathUtils.FrameLerp(_positionInfluence, 0.3f, forward: _wasPressed);
      _rectTransform.anchoredPosition = Easing.Vector2Ease(Easing.Type.QuintIn, _startAnchorPosition, _outAnchoredPosition, _positionInfluence);
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();

      if (LevelUI.Instance != null)
      {
        // Removes the StopAllCoroutines subscription that Show adds, so the level UI stops
        // referencing this object.
        LevelUI.Instance.OnHomeYesClickedAction -= StopAllCoroutines;
      }
    }

    #region PUBLIC METHODS

    public void Show()
    {
      StopAllCoroutines();
      ResetTransform();

      foreach (var panel in _alarmPanels)
      {
        panel.SetActive(false);
      }

      // Clamping reuses the last panel once dismissals exceed the array; e.g. with 3 panels and
      // _panelIndex 5, index 2 is shown.
      _alarmPanels[Mathf.Clamp(_panelIndex, 0, _alarmPanels.Length - 1)].SetActive(true);

      StartCoroutine(coroutine_Shake());

      // Going home while the alarm is showing stops its shake coroutine.
      LevelUI.Instance.OnHomeYesClickedAction += StopAllCoroutines;
    }

    #endregion

    #region PRIVATE METHODS

    private void ResetTransform()
    {
      _wasPressed = false;
      _rectTransform.anchoredPosition = _startAnchorPosition;
      _rectTransform.localScale = _startScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
      // Presses are ignored until Show has re-armed the alarm, so each Show allows one dismissal.
      if (_wasPressed)
      {
        return;
      }

      StopAllCoroutines();
      HapticFeedback.Halt();
      LevelUI.Instance.OnHomeYesClickedAction -= StopAllCoroutines;

      _isBeingPressed = true;
      // Starting the influence at 1 puts the scale straight at the pressed size.
      _pressInfluence = 1f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
      // A release without an accepted press before it is ignored.
      if (!_isBeingPressed)
      {
        return;
      }

      _isBeingPressed = false;
      _wasPressed = true;
      // The next Show displays the following alarm panel.
      ++_panelIndex;

      if (OnInteractionEvent != null)
      {
        OnInteractionEvent();
      }

      HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
    }

    public void OnPointerClick(PointerEventData eventData) { }

    private IEnumerator coroutine_Shake()
    {
      while (true)
      {
        if (OnShakeEvent != null)
        {
          OnShakeEvent();
        }

        var t = 0f;

        HapticFeedback.Trigger(HapticFeedbackPattern.NotificationFailure);

        while (t < 0.45f)
        {
          // The offset is random within ±25 per axis and shrinks linearly over 0.45 s; e.g. at t =
          // 0.3 the range is ±25 × (1 − 0.3/0.45) ≈ ±8.3.
          _rectTransform.anchoredPosition = _startAnchorPosition + new Vector2(UnityEngine.Random.Range(-25f, 25f), UnityEngine.Random.Range(-25f, 25f)) * (1f - (t / 0.45f));

          t += LocalDeltaTime;

          yield return null;
        }

        // Each cycle is roughly a 0.45 s decaying shake and a 0.05 s pause, then a new shake event
        // and haptic, until the coroutines are stopped.
        yield return new WaitForSeconds(0.05f);
      }
    }

    #endregion
  }
}
