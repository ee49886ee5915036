/*
 * Window panel combining a scroller with a dial puzzle. Starting the panel enables scroll input
 * and starts the puzzle, and scrolling to the end turns input off and shows the puzzle. Resting on
 * the end stops the scroller at once, and completing the puzzle reveals the end-level button. At
 * the transition midpoint the music plays and its volume parameter ramps from 0 to 1 over 1 s.
 */
using System;


using UnityEngine;

using FMODUnity;
using Puzzles.Dial;

namespace Levels.WakeUp
{
  /// <summary>
  /// Contains all the functionality for the window panel interaction.
  /// </summary>
  public class WakeUpLevelPanelWindow : AbstractWakeUpLevelPanel
  {
    #region CONSTANTS

    private const string BGM_VOLUME_PROPERTY = "volume";

    #endregion

    #region SERIALIZABLE PROPERTIES

    [SerializeField]
    private ContentScroller _scroller;

    [SerializeField]
    private DialPuzzle _puzzle;
    
    [SerializeField]
    private NavButton _endLevelButton;

    [Header("Audio")]

    [SerializeField]
    private StudioEventEmitter _bgm;

    #endregion

    #region OVERRIDE METHODS

    protected override void Start()
    {
      base.Start();

      _puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;

      _scroller.OnScrolledToEnd += OnScrolledToEnd;
      _scroller.OnRestedOnEnd += OnRestedOnEnd;
    }
    
    private void OnRestedOnEnd()
    {
      _scroller.StopImmediate();
    }

    private void OnScrolledToEnd()
    {
      _scroller.SetInput(false);
      _puzzle.ShowPuzzle();
    }

    protected override void OnPanelStart()
    {
      base.OnPanelStart();

      _scroller.SetInput(true);

      _puzzle.StartPuzzle();
    }

    internal override void OnTransitionMidpoint()
    {
      base.OnTransitionMidpoint();

      // The music emitter is used without a null check, so it must be assigned.
      _bgm.Play();
      Easing.TweenValue(0f, 1f, 1f, Easing.Type.Linear, SetBackgroundMusicVolume);
    }

    private void OnPuzzleComplete(AbstractPuzzle puzzle)
    {
      _endLevelButton.SetState(NavButtonState.Visible);
    }

    private void SetBackgroundMusicVolume(float volume)
    {
      _bgm.SetParameter(BGM_VOLUME_PROPERTY, volume);
    }

    #endregion
  }
}
