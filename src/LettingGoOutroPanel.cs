/*
 * When the sibling ContentNode starts, this raises OnNodeStartEvent, then enables input on the
 * assigned ContentScroller.
 */
using UnityEngine;

public class LettingGoOutroPanel : AbstractMonoBehaviour
{
    public System.Action OnNodeStartEvent;

    [SerializeField]
    private ContentScroller _scroller;

    private ContentNode _node;

    protected override void Awake()
    {
        base.Awake();
        _node = GetComponent<ContentNode>();
        _node.OnStartEvent += OnNodeStart;
    }

    private void OnNodeStart()
    {
        // The event fires only when something has subscribed; input is enabled either way.
        if (OnNodeStartEvent != null)
        {
            OnNodeStartEvent();
        }
        _scroller.SetInput(true);
    }
}
