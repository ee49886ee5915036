/*
 * Drives a level built from a ContentSequence. Awake hooks every node's outgoing transition so the
 * main camera background fades toward the next panel's colour. It also sets the initial background
 * and registers a "painting" transition that eases the level camera between node regions over a
 * set time. The start button advances the sequence and the end button completes the level. The
 * colour fields are shared by the transition start, update and end handlers, which rely on running
 * in that order.
 */
using System;

using System.Linq;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Renmelor.CSM;

namespace Levels.Together
{
  public class TogetherLevel : AbstractLevel
  {
    #region SERIALIZABLE PROPERTIES
    
    [Header("Object references")]

    [SerializeField]
    private ContentSequence _contentSequence;

    [SerializeField]
    private NavButton _startButton;

    [SerializeField]
    private NavButton _endButton;

    [Header("Animation")]

    [SerializeField]
    private AnimationCurve _paintingCameraAnimationCurve;

    [SerializeField]
    private float _paintingCameraAnimationTime = 8f;

    #endregion

    #region OVERRIDE METHODS

    protected override void Awake()
    {
      base.Awake();

      var nodes = _contentSequence.Nodes;

      foreach(var node in nodes)
      {
        node.ToNext.OnStartEvent.AddListener(OnNodeTransitionStart);
        node.ToNext.OnUpdateEvent.AddListener(OnNodeTransitionUpdate);
        node.ToNext.OnEndEvent.AddListener(OnNodeTransitionEnd);
      }

      for (int i = 0; i < nodes.Length; i++)
      {
        var panel = nodes[i].node.GetComponent<AbstractTogetherLevelPanel>();

        // Nodes are checked in sequence order and only the first panel with an enabled colour sets
        // the initial background; if none qualifies, the camera keeps its own colour.
        if (panel != null && panel.BackgroundColor.enabled)
        {
          Camera.main.backgroundColor = panel.BackgroundColor.value;
          break;
        }
      }
      
      _contentSequence.SetCustomOverride("painting", (from, to, updateCallback) => 
        HandleTransitionHandler(from, to, updateCallback));
    }

    protected override void Start()
    {
      base.Start();

      _startButton.OnClickEvent += OnStartButtonPressed;
      _endButton.OnClickEvent += OnEndButtonPressed;
    }

    #endregion

    #region PRIVATE METHODS

    private void OnStartButtonPressed()
    {
      _contentSequence.Next();
    }

    private void OnEndButtonPressed()
    {
      CompleteLevel();
    }

    private bool _lerpColor;
    private Color _startColor;
    private Color _endColor;

    private void OnNodeTransitionStart(TransitionEventInfo transitionInfo)
    {
      var panel = transitionInfo.to.GetComponent<AbstractTogetherLevelPanel>();

      if (panel != null)
      {
        _startColor = Camera.main.backgroundColor;
        _endColor = panel.BackgroundColor.value;

        // _endColor is stored even when the colour is disabled, but lerping only switches on when
        // it is enabled; a target without a panel leaves the flag as it was.
        if (panel.BackgroundColor.enabled)
        {
          _lerpColor = true;
        }
      }
    }

    private void OnNodeTransitionUpdate(TransitionEventInfo transitionInfo)
    {
      if (!_lerpColor)
      {
        return;
      }

      // t is the transition's progress, so t = 0.5 sets the colour halfway between the old
      // background and the panel's colour.
      Camera.main.backgroundColor = Color.Lerp(_startColor, _endColor, transitionInfo.t);
    }

    private void OnNodeTransitionEnd(TransitionEventInfo transitionInfo)
    {      
      _lerpColor = false;
    }

    private IEnumerator HandleTransitionHandler(ContentNode from, ContentNode to, Action<float> updateCallback)
    {
      var startTime = Time.time;
      var endTime = startTime + _paintingCameraAnimationTime;

      // Progress is wall-clock based: with the default 8 s, t is 0.25 at 2 s in, and the curve
      // maps t to the camera blend. The loop exits before t reaches exactly 1, so the final Set
      // snaps the camera to the target region.
      while (Time.time < endTime)
      {
        var t = Mathf.InverseLerp(startTime, endTime, Time.time);
        var position = _paintingCameraAnimationCurve.Evaluate(t);

        LevelCamera.Instance.Lerp(from.CameraRegion, to.CameraRegion, position);
        updateCallback(t);

        yield return null;
      }

      LevelCamera.Instance.Set(to.CameraRegion);

      yield break;
    }

    #endregion
  }
}
