/*
 * Base for panels driven by a required ContentNode. Awake subscribes to the node's start and
 * complete events, routing node start to the OnPanelStart hook and completion to OnNodeComplete,
 * both of which subclasses override. Subclasses call CompleteContentNode to finish their node, and
 * read the current level lazily through Level.
 */
using UnityEngine;

namespace Levels.Together
{
  [RequireComponent(typeof(ContentNode))]
  public abstract class AbstractTogetherLevelPanel : ControllerInputMonoBehaviour
  {
    #region SERIALIZABLE PROPERTIES
    
    [Header("Frame Properties")]

    [SerializeField]
    private ToggleColor _bgColor = new ToggleColor(false, Color.white);

    #endregion

    #region PRIVATE PROPERTIES

    private ContentNode _contentNode;

    private TogetherLevel _level;

    #endregion
    
    #region PUBLIC PROPERTIES
    
    public TogetherLevel Level
    {
      get
      {
        // Cached on first read; if the current level is not a TogetherLevel the cast yields null,
        // so every later read retries it.
        if (_level == null)
        {
          _level = LevelManager.CurrentLevel as TogetherLevel;
        }

        return _level;
      }
    }

    public ToggleColor BackgroundColor
    {
      get { return _bgColor; }
    }

    public ContentNode.State ContentNodeState
    {
      get { return _contentNode.CurrentState; }
    }

    #endregion

    #region OVERRIDE METHODS

    protected override void Awake()
    {
      base.Awake();
      
      _contentNode = GetComponent<ContentNode>();

      _contentNode.OnStartEvent += OnNodeStart;
      _contentNode.OnCompleteEvent += OnNodeComplete;
    }
    
    #endregion

    protected virtual void OnPanelStart() { }

    protected virtual void OnNodeComplete() { }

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
