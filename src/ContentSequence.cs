/*
 * Runs an ordered list of content nodes one at a time, playing a transition between them. Start
 * gives each entry its list index and, when configured, begins the sequence after a delay;
 * StartSequence snaps the camera to the first enabled node and starts it. Next and Previous act
 * only in the Running state and switch to Transition while a TransitionProperties transition
 * plays. When it ends, StartNode selects the target, starts it if still Waiting and may hook
 * auto-continue. Custom transitions can be swapped by ID at run time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Renmelor.CSM;
using UnityEngine;

public class ContentSequence : AbstractMonoBehaviour
{
    public enum State
    {
        Inactive,
        Running,
        Transition
    }
    
    /// <summary>
    /// Override for CSM from and to transition functions. 
    /// ContentNode "from": Previous node
    /// ContentNode "to": Next node
    /// System.Action "updateCallback": Returns the motion value of the transition. Brackets are [0-1], reaching 1 triggers the new node to begin.
    /// </summary>
    public delegate IEnumerator TransitionHandler(ContentNode from, ContentNode to, Action<float> updateCallback);
    
    /// <summary>
    /// Per-entry settings: whether the entry is skipped, whether it advances by itself after
    /// completing and after what delay, whether it allows going back, and its transition in each
    /// direction.
    /// </summary>
    [Serializable]
    public class NodeProperties
    {
        public ContentNode node;
        
        [SerializeField] private bool _enabled = true;
        [SerializeField] private bool _autoContinue = true;
        [SerializeField] private float _autoContinueDelay;
        [SerializeField] private bool _canGoBack;
        /// <summary>
        /// When set, going back from this node replays the previous node's forward transition
        /// instead of this node's ToPrevious.
        /// </summary>
        [SerializeField] private bool _inheritPrevious = true;
        [SerializeField] private TransitionProperties _transitionToPrevious = new();
        [SerializeField] private TransitionProperties _transitionToNext = new();

        public TransitionProperties ToPrevious => _transitionToPrevious;
        public TransitionProperties ToNext => _transitionToNext;
        public bool Enabled => _enabled;
        public bool CanGoBack => _canGoBack;
        public bool PreviousInheritsLast => _inheritPrevious;
        public bool AutoContinue => _autoContinue;
        public float AutoContinueDelay => _autoContinueDelay;

        /// <summary>
        /// Entries built in code start enabled; the one-argument form leaves going back off.
        /// </summary>
        public NodeProperties(ContentNode node)
        {
            this.node = node;
            _enabled = true;
        }
        public NodeProperties(ContentNode node, bool canGoBack)
        {
            this.node = node;
            _canGoBack = canGoBack;
            _enabled = true;
        }
        
        public void Setup(int index)
        {
            node.Setup(index);
        }
    }
    
    [SerializeField] private bool _startAutomatically = true;
    [SerializeField] private float _startDelay;
    [SerializeField] private List<NodeProperties> _nodes = new();
    
    private int _currentNodeIndex;
    
    public State CurrentState { get; private set; }
    private NodeProperties CurrentNodeProperties => _nodes[_currentNodeIndex];
    private NodeProperties NextNodeProperties
    {
        get
        {
            // Skips null and disabled entries; null when no enabled entry follows.
            for (int i = _currentNodeIndex + 1; i < _nodes.Count; i++)
            {
                if (_nodes[i] != null && _nodes[i].Enabled)
                    return _nodes[i];
            }
            return null;
        }
    }
    private NodeProperties PreviousNodeProperties
    {
        get
        {
            // Backward counterpart of NextNodeProperties.
            for (int i = _currentNodeIndex - 1; i >= 0; i--)
            {
                if (_nodes[i] != null && _nodes[i].Enabled)
                    return _nodes[i];
            }
            return null;
        }
    }
    
    public NodeProperties[] Nodes => _nodes.ToArray();
    public ContentNode CurrentNode => CurrentNodeProperties.node;
    /// <summary>
    /// Both compare raw list positions, so disabled entries still count; IsLast is false when only
    /// disabled entries follow.
    /// </summary>
    public bool IsFirst => _currentNodeIndex == 0;
    public bool IsLast => _currentNodeIndex == _nodes.Count - 1;
    public bool IsCurrentComplete => CurrentNodeProperties.node.CurrentState == ContentNode.State.Complete;
    public bool CanGoBack
    {
        get
        {
            // Needs an enabled earlier entry as well as the current entry's own flag.
            if (PreviousNodeProperties == null)
                return false;
            return CurrentNodeProperties.CanGoBack;
        }
    }
    public bool CanGoForward
    {
        get
        {
            // Checks only completion; whether an enabled next entry exists is left to Next.
            return CurrentNodeProperties.node.CurrentState == ContentNode.State.Complete;
        }
    }

    protected override void Start()
    {
        base.Start();
        
        // Fewer than two entries stops setup entirely, so no node gets an index and nothing
        // auto-starts.
        if (_nodes.Count < 2)
        {
            Debug.LogError("[ContentSequence] CSM must contain at least two nnnnnnodes");
            return;
        }

        for (int i = 0; i < _nodes.Count; i++)
        {
            // The index is the raw list position, disabled entries included.
            _nodes[i].Setup(i);
        }
        
        if (_startAutomatically)
            StartCoroutine(coroutine_AutoStart(_startDelay));
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
    
    protected override void Update()
    {
        base.Update();
        
    }
    
    public void StartSequence()
    {
        // Already Started
        if (CurrentState != State.Inactive)
        {
            Debug.LogWarning("[ContentSequence] CSM has already been started");
            return;
        }
        
        Debug.Log($"[ContentSequence] Positioning Camera" + "\r\nThis happens automatically when a ContentSequence is started".Colored(MoreColors.DimGray));
     
        // If no entry is enabled the loop ends on the last one, which still gets the camera and is
        // started.
        int index = 0;
        for (int i = 0; i < _nodes.Count; i++)
        {
            // Start from first enabled
            index = i;
            if (_nodes[i].Enabled)
                break;
        }
        
        // Set camera
        LevelCamera.Instance.Set(_nodes[index].node.CameraRegion);
        
        // Start with first node
        StartNode(_nodes[index], index);
    }

    /// <summary>
    /// The state is checked only before waiting; a manual start during the delay makes
    /// StartSequence log its already-started warning.
    /// </summary>
    private IEnumerator coroutine_AutoStart(float delay)
    {
        if (CurrentState == State.Inactive)
        {
            yield return new WaitForSeconds(delay);
            StartSequence();
        }
    }

    /// <summary>
    /// Rejected unless Running, the current entry allows going back and an enabled earlier entry
    /// exists.
    /// </summary>
    public void Previous()
    {
        if (CurrentState != State.Running)
        {
            // Wait for running state
            return;
        }

        if (!CurrentNodeProperties.CanGoBack)
        {
            Debug.Log($"[ContentSequence] Current Node is flagged as {"CantGoBack".Colored(MoreColors.OrangeRed)}");
            return;
        }

        if (PreviousNodeProperties == null)
            return;
        
        // Disable current node
        
        foreach (var node in _nodes)
            node.node.IsActiveNode = false;
        
        // Start transition
        AbstractTransition transition = null;

        // Either way the transition runs from the current node to the previous one; only the
        // settings object that supplies it differs.
        if (CurrentNodeProperties.PreviousInheritsLast)
            transition = PreviousNodeProperties.ToNext.Start(this, CurrentNodeProperties.node, PreviousNodeProperties.node);
        else
            transition = CurrentNodeProperties.ToPrevious.Start(this, CurrentNodeProperties.node, PreviousNodeProperties.node);
        
        CurrentState = State.Transition;
        // PreviousNodeProperties is read when the transition ends; the index stays on the current
        // entry until StartNode, so it still resolves to the intended target.
        transition.OnEndEvent += () =>
        {
            // Start previous node
            StartNode(PreviousNodeProperties, _currentNodeIndex - 1);
        };
    }
    
    /// <summary>
    /// The last-position check logs; the later checks silently ignore calls during transitions,
    /// before completion or when no enabled entry follows.
    /// </summary>
    public void Next()
    {
        // Check if at the last node
        if (IsLast)
        {
            Debug.Log($"[ContentSequence] {"No more nodes!".Colored(MoreColors.OrangeRed)}");
            return;
        }
        
        // Already running transition
        if (CurrentState != State.Running)
            return;
        
        // Not complete
        if (CurrentNodeProperties.node.CurrentState != ContentNode.State.Complete)
            return;
        
        // Sanity Check
        if (NextNodeProperties == null)
            return;
        
        // Disable current node
        foreach (var node in _nodes)
            node.node.IsActiveNode = false;
        
        // Start transition
        var transition = CurrentNodeProperties.ToNext.Start(this, CurrentNodeProperties.node, NextNodeProperties.node);
        CurrentState = State.Transition;
        // Halfway through, the upcoming node gets PreStart before it is started at the end; going
        // back raises no PreStart.
        transition.OnReachedMidway += NextNodeProperties.node.PreStart;
        transition.OnEndEvent += () =>
        {
            // Start next node
            StartNode(NextNodeProperties, _currentNodeIndex + 1);
        };
    }
    
    /// <summary>
    /// Finds the entry by reference to set the current index; if it is not in the list the index
    /// stays unchanged.
    /// </summary>
    private void StartNode(NodeProperties node, int newIndex)
    {
        for (int i = 0; i < _nodes.Count; i++)
        {
            if (_nodes[i] == node)
            {
                _currentNodeIndex = i;
                break;
            }
        }
        // Only the new node is marked active; Next and Previous cleared the flag on all nodes
        // before their transition.
        CurrentState = State.Running;
        // A node revisited after it started or completed is not restarted, since StartNode is
        // called only from Waiting.
        CurrentNodeProperties.node.IsActiveNode = true;
        
        // Auto Start
        if (CurrentNodeProperties.node.CurrentState == ContentNode.State.Waiting)
            CurrentNodeProperties.node.StartNode();
        
        // Auto Continue
        if (CurrentNodeProperties.node.CurrentState != ContentNode.State.Complete && CurrentNodeProperties.AutoContinue)
        {
            // The handler re-reads the current entry when completion fires and calls Next after
            // its delay; Next repeats its own checks, so a call during a transition is ignored.
            CurrentNodeProperties.node.OnCompleteEvent += () => TimeDelayedCallback(CurrentNodeProperties.AutoContinueDelay, Next);
        }
    }

    #region Override
    /// <summary>Overrides all 'custom' transitions with matching IDs.</summary>
    public void SetCustomOverride(string id, TransitionHandler transitionCoroutine)
    {
        // Every matching ID in both directions of every entry is replaced, not only the first; the
        // warning appears only when nothing matched.
        bool success = false;
        
        foreach (var node in _nodes)
        {
            if (node.ToNext.Custom.ID == id)
            {
                node.ToNext.Custom.SetOverride(transitionCoroutine);
                success = true;
            }
            if (node.ToPrevious.Custom.ID == id)
            {
                node.ToPrevious.Custom.SetOverride(transitionCoroutine);
                success = true;
            }
        }
        
        if (!success)
            Debug.LogWarning($"[ContentSequence] No Custom transition found with ID '{id}'");
    }
    
    /// <summary>
    /// Same matching rules, but installs a ready transition object instead of a coroutine handler.
    /// </summary>
    public void SetCustomOverride(string id, AbstractTransition transitionObject)
    {
        bool success = false;
        
        foreach (var node in _nodes)
        {
            if (node.ToNext.Custom.ID == id)
            {
                node.ToNext.Custom.SetOverride(transitionObject);
                success = true;
            }
            if (node.ToPrevious.Custom.ID == id)
            {
                node.ToPrevious.Custom.SetOverride(transitionObject);
                success = true;
            }
        }
        
        if (!success)
            Debug.LogWarning($"[ContentSequence] No Custom transition found with ID '{id}'");
    }
    #endregion
}
