/*
 * Reading-strip panel. Scroll behaviours found among its children stay disabled until the panel
 * starts, when scroller input and the next button are enabled. Clicking next stops the scroller,
 * completes the content node and disables the behaviours. If a stop emitter is set, the click also
 * fades its volume out over 3 s before stopping it. At the transition midpoint, an optional start
 * emitter plays and fades in over 2 s. The mouse cursor override is applied on the node's
 * pre-start event.
 */
using UnityEngine;
using UnityEngine.Events;

using System;

using FMODUnity;

using Renmelor.CSM;

using Puzzles.Dial;

namespace Levels.WakeUp
{
  /// <summary>
  /// Usually associated with an overview panel.
  /// This is a scroller that contains information about a given topic to read.
  /// </summary>
  public class WakeUpLevelPanelStrip : AbstractWakeUpLevelPanel
  {
    #region CONSTANTS

    private const string BGM_VOLUME_PROPERTY = "volume";

    #endregion

    #region SERIALIZABLE PROPERTIES

    [SerializeField]
    private ContentScroller _scroller;

    [SerializeField]
    private NavButton _button;

    [SerializeField]
    private CursorConfig.Cursors _cursor;

    [Header("Audio")]
    [SerializeField]
    private StudioEventEmitter _bgmStart;
    
    [SerializeField]
    private StudioEventEmitter _bgmStop;


    #endregion

    #region PRIVATE PROPERTIES

    private AbstractWakeUpLevelPanelStripScrollBehaviour[] _scrollBehaviours;

    #endregion

    #region OVERRIDE METHODS

    protected override void Start()
    {
      base.Start();

      _button.OnClickEvent += OnNextButtonClicked;

      // Collected once in Start, so only behaviours present at that moment are toggled.
      _scrollBehaviours = GetComponentsInChildren<AbstractWakeUpLevelPanelStripScrollBehaviour>();
      SetScrollBehaviourActive(false);

      var node = GetComponent<ContentNode>();

      if (node != null)
      {
        node.OnPreStart += () => CursorManager.Instance.SetMouseCursorOverride(_cursor);
      }
    }

    #endregion

    #region PRIVATE METHODS

    private void OnNextButtonClicked()
    {
      if (_bgmStop != null)
      {
        // The tween drives the volume parameter from 1 to 0 over 3 s, then calls Stop as its
        // completion callback.
        Easing.TweenValue(1f, 0f, 3f, Easing.Type.Linear, SetBackgroundMusicStopVolume, _bgmStop.Stop);
      }
      
      _button.ControllerInputEnabled = false;

      _scroller.StopImmediate();
      CompleteContentNode();

      SetScrollBehaviourActive(false);
    }

    protected override void OnPanelStart()
    {
      base.OnPanelStart();
      
      _scroller.SetInput(true);

      SetScrollBehaviourActive(true);

      _button.EnableWhenVisible = true;
      _button.ControllerInputEnabled = true;
    }

    internal override void OnTransitionMidpoint()
    {
      base.OnTransitionMidpoint();

      if (_bgmStart != null)
      {
        _bgmStart.Play();
        // Plays first, then ramps the volume parameter from 0 to 1 over 2 s.
        Easing.TweenValue(0f, 1f, 2f, Easing.Type.Linear, SetBackgroundMusicStartVolume);
      }
    }

    private void SetBackgroundMusicStartVolume(float volume)
    {
      _bgmStart.SetParameter(BGM_VOLUME_PROPERTY, volume);
    }

    private void SetBackgroundMusicStopVolume(float volume)
    {
      _bgmStop.SetParameter(BGM_VOLUME_PROPERTY, volume);
    }

    private void SetScrollBehaviourActive(bool active)
    {
      foreach (var behaviour in _scrollBehaviours)
      {
        behaviour.enabled = active;
      }
    }

    #endregion
  }
}
