/*
 * Sets up the wake-up level by wiring the end button to CompleteLevel and listening to every
 * content-sequence transition. The first node's panel colour is applied at start. Each later
 * node's colour is applied once, when the transition into it passes halfway, and that panel's
 * midpoint hook runs at the same moment.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Levels.WakeUp
{
  public class WakeUpLevel : AbstractLevel
  {
    [SerializeField]
    private ContentSequence _contentSequence;
    [SerializeField]
    private NavButton _endLevelButton;

    /// <summary>
    /// Per node, whether its midpoint handling has already run, so later transition updates past
    /// halfway do nothing.
    /// </summary>
    private Dictionary<ContentNode, bool> _backgroundColors;

    protected override void Start()
    {
      base.Start();
      _endLevelButton.OnClickEvent += CompleteLevel;
      _backgroundColors = new Dictionary<ContentNode, bool>();
      
      ContentSequence.NodeProperties[] nodes = _contentSequence.Nodes;
      foreach (ContentSequence.NodeProperties node in nodes)
      {
        node.ToNext.OnUpdateEvent.AddListener(OnNodeTransitionUpdate);
        node.ToNext.OnStartEvent.AddListener(OnNodeTransitionStart);
        // Dictionary.Add throws if the same node appears twice in the sequence.
        _backgroundColors.Add(node.node, false);
      }
      // The first panel's colour is applied whatever its enabled flag; later panels apply theirs
      // only when it is enabled.
      LevelCamera.Instance.SetBackgroundColor(nodes[0].node.GetComponent<AbstractWakeUpLevelPanel>().BackgroundColor.value);
    }

    private void OnNodeTransitionStart(Renmelor.CSM.TransitionEventInfo transitionInfo)
    {
      transitionInfo.to.GetComponent<AbstractWakeUpLevelPanel>().OnTransitionStart();
    }

    private void OnNodeTransitionUpdate(Renmelor.CSM.TransitionEventInfo transitionInfo)
    {
      if (_backgroundColors[transitionInfo.to])
      {
        return;
      }

      if (transitionInfo.t >= 0.5f)
      {
        _backgroundColors[transitionInfo.to] = true;
        var panel = transitionInfo.to.GetComponent<AbstractWakeUpLevelPanel>();
        if (panel.BackgroundColor.enabled)
        {
          LevelCamera.Instance.SetBackgroundColor(panel.BackgroundColor.value);
        }
        panel.OnTransitionMidpoint();
      }
    }
  }
}
