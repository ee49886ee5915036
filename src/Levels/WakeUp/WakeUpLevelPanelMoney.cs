/*
 * Runs the money panel. Each interaction with the work minigame plays a typing sound and briefly
 * shows a typing overlay, and each solved selection is counted. When the count reaches
 * _requiredMatches, the game is locked and completed, its canvas fades out, and the nav button is
 * shown.
 */
using UnityEngine;
using System;
using System.Collections;
using Levels.Minigames.Work;

namespace Levels.WakeUp
{
  public class WakeUpLevelPanelMoney : AbstractWakeUpLevelPanel
  {
    private const string BGM_VOLUME_PROPERTY = "volume";

    [Header("Game")]
    [SerializeField]
    private WorkMinigame _workGame;
    [SerializeField]
    private int _requiredMatches = 4;

    [Header("Visual Components")]
    [SerializeField]
    private CanvasGroup _typingCanvasGroup;
    [SerializeField]
    private CanvasGroup _gameCanvasGroup;

    [Header("Button")]
    [SerializeField]
    private NavButton _button;

    [Header("Audio")]
    [SerializeField]
    private FMODUnity.StudioEventEmitter _sfxTyping;

    private int _matches;

    protected override void Awake()
    {
      base.Awake();
      _workGame.OnSelectionSolved += OnSelectionSolved;
      _workGame.OnInteractionEvent += OnInteraction;
      // The overlay starts hidden and appears only during interactions.
      _typingCanvasGroup.alpha = 0f;
    }

    protected override void OnPanelStart()
    {
      base.OnPanelStart();
      _workGame.StartGame();

      ContentNode node = GetComponent<ContentNode>();
      if (node != null)
      {
        node.OnPreStart += () => { CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.WakeUp_FlorenceHandClock_4); };
        node.OnStartEvent += () => { _workGame.ControllerInputEnabled = true; };
      }
    }

    private void OnInteraction()
    {
      _sfxTyping.Play();
      _typingCanvasGroup.alpha = 1f;
      // Hides the overlay again after 0.3 seconds.
      TimeDelayedCallback(0.3f, () =>
      {
        _typingCanvasGroup.alpha = 0f;
      });
    }

    private void OnSelectionSolved()
    {
      _matches++;
      // With the default of 4, the fourth solved selection starts completion.
      if (_matches >= _requiredMatches)
      {
        StartCoroutine(coroutine_Complete());
      }
    }

    private IEnumerator coroutine_Complete()
    {
      _workGame.ControllerInputEnabled = false;
      // Stops the game canvas from receiving raycasts while it fades out.
      _gameCanvasGroup.blocksRaycasts = false;
      _workGame.CompleteGame();
      // A half-second pause, then a half-second fade of the game canvas, before the button becomes
      // visible and usable.
      yield return WaitForSeconds(0.5f);
      yield return Easing.TweenValue(1f, 0f, 0.5f, Easing.Type.Linear, value =>
      {
        _gameCanvasGroup.alpha = value;
      });

      _button.SetState(NavButtonState.Visible);
      _button.ControllerInputEnabled = true;
    }
  }
}
