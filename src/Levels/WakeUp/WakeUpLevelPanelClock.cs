/*
 * Runs the clock panel. Turning the analog clock advances a timeline that crossfades a series of
 * frames and blends the cursor between per-frame cursors. OnClockChange accumulates rate-limited
 * input into _timelineValue, and HandleClockInput reads it every frame until it reaches the frame
 * count, then fades the clock out and shows the next button. Background music fades in at the
 * transition midpoint and fades out when the next button is pressed, while a coroutine toggles the
 * arm animators at random intervals.
 */
using UnityEngine;
using System.Collections;
using System;
using Levels.Minigames.AnalogClock;
using FMODUnity;

namespace Levels.WakeUp
{
  public class WakeUpLevelPanelClock : AbstractWakeUpLevelPanel
  {
    private const string BGM_VOLUME_PROPERTY = "volume";
    private const string ANIMATOR_PROPERTY = "Animation";
    /// <summary>
    /// Bounds in seconds for the random wait between arm animation toggles.
    /// </summary>
    private const int PERIOD_MIN = 1;
    private const int PERIOD_MAX = 2;

    [Header("Properties")]
    [SerializeField]
    private float _maxRotationsPerSecond = 1f;
    [SerializeField]
    private float _speed = 1f;
    /// <summary>
    /// Fraction of one frame's share of the timeline over which neighbouring frames blend.
    /// </summary>
    [SerializeField, Range(0f, 1f)]
    private float _crossfadeDistance = 0.4f;

    [Header("References")]
    [SerializeField]
    private AnalogClockMinigame _clock;
    [SerializeField]
    private CanvasGroup[] _frames;
    /// <summary>
    /// Indexed like _frames; the first is set before the node starts and the last once the timeline
    /// completes.
    /// </summary>
    [SerializeField]
    private CursorConfig.Cursors[] _cursors;
    [SerializeField]
    private NavButton _nextButton;

    [Header("Animations")]
    [SerializeField]
    private Animator[] _armAnimators;

    [Header("Audio")]
    [SerializeField]
    private StudioEventEmitter _bgm;

    private bool _isComplete;
    /// <summary>
    /// Progress in frame units; it never goes below zero, and reaching _frames.Length completes the
    /// panel.
    /// </summary>
    private float _timelineValue;
    private SpriteRenderer[] _faders;
    private bool _started;

    protected override void Start()
    {
      base.Start();
      _clock.OnChangedEvent += OnClockChange;
      _nextButton.OnClickEvent += OnNextButtonClick;
      _nextButton.SetStateImmediate(NavButtonState.Hidden);
      _faders = _clock.GetComponentsInChildren<SpriteRenderer>();

      ContentNode node = GetComponent<ContentNode>();
      if (node != null)
      {
        node.OnStartEvent += () => { _clock.ControllerInputEnabled = true; _started = true; };
        node.OnPreStart += () => { CursorManager.Instance.SetMouseCursorOverride(_cursors[0]); };
      }
    }

    protected override void Update()
    {
      base.Update();
      HandleClockInput();
    }

    protected override void OnEnable()
    {
      base.OnEnable();
      StartCoroutine(coroutine_ArmAnimation());
    }

    private void HandleClockInput()
    {
      // Disable input when complete
      if (_isComplete)
      {
        return;
      }

      // Normalises progress to 0..1; for example, 4 frames and a timeline of 2.6 give 0.65.
      float percentage = Mathf.Clamp01(_timelineValue / _frames.Length);
      if (percentage >= 1f)
      {
        CursorManager.Instance.SetMouseCursorOverride(_cursors[_cursors.Length - 1]);
        OnComplete();
        return;
      }

      float sequenceWidth = 1f / _frames.Length;
      float midpointOffset = sequenceWidth * _crossfadeDistance * 0.5f;
      // Current frame index; with 4 frames and 0.65, Lerp(0, 3, 0.65) = 1.95 truncates to 1. Only
      // frames within one of it are evaluated below, and the rest keep the zero alpha set next.
      int index = (int)Mathf.Lerp(0, _frames.Length - 1, percentage);

      for (int i = 0; i < _frames.Length; ++i)
      {
        SetSpriteAlpha(_frames[i], 0f);
      }

      CursorConfig.Cursors sourceCursor = _cursors[0];
      CursorConfig.Cursors destCursor = _cursors[_cursors.Length - 1];
      // Stays negative until the first visible frame sets it, so that frame's cursor and the next
      // are blended by how far the frame has faded out.
      float cursorTransition = -1f;
      for (int i = 0; i < _frames.Length; ++i)
      {
        if (i < index - 1 || i > index + 1)
        {
          continue;
        }

        float alpha = 0f;
        MinMax seq = new MinMax(sequenceWidth * i, sequenceWidth * (i + 1));
        MinMax seqFadeIn = new MinMax(seq.min - midpointOffset, seq.min + midpointOffset);
        MinMax seqFadeOut = new MinMax(seq.max - midpointOffset, seq.max + midpointOffset);

        float fadeInAlpha = 0f;
        float fadeOutAlpha = 0f;

        // The first frame starts fully visible and the last stays fully visible, so neither end of
        // the timeline fades to an empty panel.
        if (i == 0)
          fadeInAlpha = 1f;

        if (i == _frames.Length - 1)
          fadeOutAlpha = 1f;

        // With 4 frames and a crossfade of 0.4, the width is 0.25 and the offset 0.05. Frame 1
        // spans 0.25..0.5, fading in over 0.2..0.3 and out over 0.45..0.55, so at 0.65 it is past
        // its fade-out and gets 0, while frame 2 sits in its middle at 1.
        if (percentage < seqFadeIn.min)
        {
          // The value is outside of the target range
          alpha = fadeInAlpha;
        }
        else if (percentage > seqFadeOut.max)
        {
          // Reset the alpha to 0
          alpha = fadeOutAlpha;
        }
        else if (seqFadeIn.Contains(percentage))
        {
          // Interpolate between 0% -> 100% alpha
          alpha = Mathf.Lerp(fadeInAlpha, 1f, seqFadeIn.GetPercentage(percentage));
        }
        else if (seqFadeOut.Contains(percentage))
        {
          // Interpolate between 100% -> 0% alpha, when out of range
          alpha = Mathf.Lerp(1f, fadeOutAlpha, seqFadeOut.GetPercentage(percentage));
        }
        else
        {
          // Set alpha to 100%
          alpha = 1f;
        }

        SetSpriteAlpha(_frames[i], alpha);

        if (alpha > 0f && cursorTransition < 0f)
        {
          cursorTransition = 1f - alpha;
          sourceCursor = _cursors[i];
          destCursor = i != _frames.Length - 1 ? _cursors[i + 1] : _cursors[i];
        }
      }

      // The cursor blend is applied only after the node has started.
      if (_started)
        CursorManager.Instance.SetCursorTransition(sourceCursor, destCursor, cursorTransition);
    }

    internal override void OnTransitionMidpoint()
    {
      base.OnTransitionMidpoint();
      _bgm.Play();
      // Fades the music from silent to full over 3 seconds through the emitter's volume parameter.
      Easing.TweenValue(0f, 1f, 3f, Easing.Type.Linear, SetBackgroundMusicVolume);
    }

    private void OnNextButtonClick()
    {
      _nextButton.ControllerInputEnabled = false;
      CompleteContentNode();
      Easing.TweenValue(1f, 0f, 2f, Easing.Type.Linear, SetBackgroundMusicVolume, () =>
      {
        _bgm.Stop();
      });
    }

    private void OnComplete()
    {
      // Setting this flag stops HandleClockInput, so completion runs once.
      _isComplete = true;
      _clock.ControllerInputEnabled = false;
      Hide();
    }

    private void OnClockChange(float delta)
    {
      // Caps the change per frame; at 1 rotation per second and 60 fps, each step is at most about
      // 0.0167 frame units.
      var maxValue = _maxRotationsPerSecond * Time.deltaTime;
      _timelineValue += Mathf.Clamp(delta * _speed, -maxValue, maxValue);
      _timelineValue = Mathf.Max(_timelineValue, 0f);
    }

    private void Hide()
    {
      StartCoroutine(coroutine_Hide());
    }

    private void SetClockAlpha(float alpha)
    {
      foreach (SpriteRenderer spriteRenderer in _faders)
      {
        spriteRenderer.color = spriteRenderer.color.ToAlpha(alpha);
      }
    }

    private void SetSpriteAlpha(CanvasGroup canvasGroup, float alpha)
    {
      canvasGroup.alpha = alpha;
    }

    private void SetBackgroundMusicVolume(float volume)
    {
      _bgm.SetParameter(BGM_VOLUME_PROPERTY, volume);
    }

    private IEnumerator coroutine_Hide()
    {
      // Waits for the clock sprites to fade out over one second before disabling the clock and
      // revealing the next button.
      yield return Easing.TweenValue(1f, 0f, 1f, Easing.Type.Linear, SetClockAlpha);
      _clock.SetInteractable(false);
      _clock.GetComponent<Collider2D>().enabled = false;
      _nextButton.SetState(NavButtonState.Visible);
      _nextButton.ControllerInputEnabled = true;
    }

    private IEnumerator coroutine_ArmAnimation()
    {
      int animationIndex = 0;
      while (true)
      {
        foreach (Animator animator in _armAnimators)
        {
          animator.SetInteger(ANIMATOR_PROPERTY, animationIndex);
        }
        // Alternates the animator parameter between 0 and 1.
        animationIndex = (animationIndex + 1) % 2;
        yield return new WaitForSeconds(UnityEngine.Random.Range((float)PERIOD_MIN, (float)PERIOD_MAX));
      }
    }
  }
}
