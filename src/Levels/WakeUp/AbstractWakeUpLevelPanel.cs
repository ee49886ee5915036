/*
 * Base for the wake-up level's panels: Awake caches the ContentNode on the same object and routes
 * its start and complete events into overridable hooks, with node start forwarding to
 * OnPanelStart. WakeUpLevel calls the internal transition hooks, and subclasses call
 * CompleteContentNode to finish their node.
 */
using Renmelor.CSM;
using UnityEngine;
using Levels;

namespace Levels.WakeUp
{
  [RequireComponent(typeof(ContentNode))]
  public abstract class AbstractWakeUpLevelPanel : AbstractMonoBehaviour
  {
    [Header("Frame Properties")]
    [SerializeField]
    private ToggleColor _bgColor = new ToggleColor(false, Color.white);

    private ContentNode _contentNode;
    private WakeUpLevel _level;
    public WakeUpLevel Level
    {
      get
      {
        // Resolved on first read and then cached; while the current level is not a WakeUpLevel the
        // result is null and the lookup repeats on the next read.
        if (_level == null)
        {
          _level = LevelManager.CurrentLevel as WakeUpLevel;
        }
        return _level;
      }
    }

    public ToggleColor BackgroundColor
    {
      get
      {
        return _bgColor;
      }
    }

    public ContentNode.State ContentNodeState
    {
      get
      {
        return _contentNode.CurrentState;
      }
    }

    protected override void Awake()
    {
      base.Awake();
      _contentNode = GetComponent<ContentNode>();
      _contentNode.OnStartEvent += OnNodeStart;
      _contentNode.OnCompleteEvent += OnNodeComplete;
    }

    internal virtual void OnTransitionMidpoint()
    {
      // Empty
    }

    internal virtual void OnTransitionStart()
    {
      // Empty
    }

    protected virtual void OnPanelStart()
    {
      // Empty
    }

    protected virtual void OnNodeComplete()
    {
      // Empty
    }

    protected virtual void OnNodeStart()
    {
      OnPanelStart();
    }

    protected void CompleteContentNode()
    {
      _contentNode.CompleteNode();
    }
  }
}
