/*
 * Base class for the Dreams level panels. In Awake it hooks into the sibling ContentNode and
 * forwards the node's start and complete events to the overridable OnNodeStart and OnNodeComplete,
 * and subclasses finish the node through CompleteNode.
 */
using UnityEngine;

namespace Game.Levels.Dreams
{
    [RequireComponent(typeof(ContentNode))]
    public abstract class AbstractDreamsLevelPanel : AbstractMonoBehaviour
    {
        private ContentNode _contentNode;

        protected override void Awake()
        {
            base.Awake();
            // Subclasses must call base.Awake, because this field stays null until it runs and
            // CompleteNode depends on it.
            _contentNode = GetComponent<ContentNode>();
            _contentNode.OnStartEvent += OnNodeStart;
            _contentNode.OnCompleteEvent += OnNodeComplete;
        }

        protected virtual void OnNodeStart() {}
        protected virtual void OnNodeComplete() {}
        
        /// <summary>
        /// Tells the <see cref="ContentNode"/> that we're done
        /// </summary>
        protected void CompleteNode()
        {
            _contentNode.CompleteNode();
        }
    }
}
