/*
 * Plays a snooze sequence in which each child of _framesParent is one frame. coroutine_Next fades
 * the fader to opaque and waits. It then switches to the frame matching the interaction count and
 * fades back to clear. After ALARM_DELAY it re-enables interaction and shows the alarm. Each
 * accepted alarm interaction plays a snooze sound and starts the next frame. After as many
 * interactions as there are frames, input is disabled and the node completes one second later.
 * FMOD emitters play the beep on alarm shakes and the snooze on interactions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using System.Linq;

namespace Levels.Together
{
  public class TogetherLevelPanelSleepingMorning : AbstractTogetherLevelInteractivePanel 
  {
    const float ALARM_DELAY = 0.5f;

    [Header("Panel")]

    [SerializeField]
    CanvasGroup _fader;

    [SerializeField]
    GameObject _framesParent;

    [SerializeField]
    TogetherLevelGameAlarm _alarm;

    [Header("Audio")]

    [SerializeField]
    StudioEventEmitter _sfxBeep;

    [SerializeField]
    StudioEventEmitter _sfxSnooze;

    /// <summary>
    /// Frames in child order. The index shown always equals the current interaction count.
    /// </summary>
    GameObject[] _frames;

    bool _interactable;
    bool _showing;
    int _interactionCount;
    bool _isPanelComplete;

    /// <summary>
    /// Wait before each frame switch: 0.5 s for the first frame and 1 s after any interaction.
    /// </summary>
    float _firstDelay;

    protected override void Awake()
    {
      base.Awake();
      _alarm.OnInteractionEvent += OnInteraction;
      _alarm.OnShakeEvent += OnAlarmShake;

      // Starts fully opaque, so nothing shows until the first coroutine_Next reveals a frame.
      _fader.alpha = 1;

      List<GameObject> frameList = new List<GameObject>();
      foreach(Transform t in _framesParent.transform)
      {
        frameList.Add(t.gameObject);
      }

      _frames = frameList.ToArray();
    }

    protected override void Update()
    {
      base.Update();
      // Clears at rate 2 while showing and turns opaque faster, at rate 10, while hidden.
      _fader.alpha = Mathf.Lerp(_fader.alpha, _showing ? 0 : 1, LocalDeltaTime * (_showing ? 2 : 10));
    }

    protected override void OnPanelStart()
    {
      base.OnPanelStart();
      _firstDelay = ALARM_DELAY;
      StartCoroutine(coroutine_Next());
      _alarm.ControllerInputEnabled = true;
    }

    void OnInteraction()
    {
      // Interactions are ignored while a frame transition runs, so several quick presses count
      // only once.
      if (!_interactable) return;

      if (_isPanelComplete) return;

      _sfxSnooze.Play();

      _interactionCount += 1;

      // Complete panel if all interactions are met
      if(_interactionCount >= _frames.Length)
      {
        // With 3 frames, the third interaction ends here, so SetFrame is never asked for index 3,
        // which is past the end of the array.
        CompletePanel();
        return;
      }

      // Extend delay
      _firstDelay = 1;

      // Show Next
      ShowNext();
    }

    void OnAlarmShake()
    {
      _sfxBeep.Play();
    }

    void ShowNext()
    {
      StartCoroutine(coroutine_Next());
    }

    void CompletePanel()
    {
      _isPanelComplete = true;
      _alarm.ControllerInputEnabled = false;
      StartCoroutine(coroutine_Complete());
    }

    void SetFrame(int frame)
    {
      for(int i = 0; i < _frames.Length; i ++)
      {
        _frames[i].SetActive(false);
      }

      // Every frame is hidden first, so only the requested frame stays active.
      _frames[frame].SetActive(true);
    }

    IEnumerator coroutine_Next()
    {
      _showing = false;
      _interactable = false;
      yield return WaitForSeconds(_firstDelay);
      _showing = true;
      SetFrame(_interactionCount);
      yield return WaitForSeconds(ALARM_DELAY);
      _interactable = true;
      _alarm.Show();
    }

    IEnumerator coroutine_Complete()
    {
      _alarm.CanvasGroup.interactable = false;
      // Sets the fader to clear so the last frame stays visible while the node completes.
      _showing = true;
      yield return WaitForSeconds(1);
      CompleteContentNode();
    }
  }
}
