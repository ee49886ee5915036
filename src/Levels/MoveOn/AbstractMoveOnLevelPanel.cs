/*
 * Base for the panels of a move-on level. It binds to the ContentNode on the same object and turns
 * the node's start and complete events into overridable hooks. The level calls the internal
 * transition hooks while moving between nodes. Subclasses finish the panel through
 * CompleteContentNode.
 */
namespace Levels.MoveOn {
    using UnityEngine;

    [RequireComponent(typeof(ContentNode))]
    public abstract class AbstractMoveOnLevelPanel : AbstractMonoBehaviour {
        private ContentNode _contentNode;
        private MoveOnLevel _level;

        public MoveOnLevel Level {
            get {
                if (this._level == null) {
                    // If the current level is not a MoveOnLevel, the cast yields null and nothing
                    // is cached, so the lookup runs again on the next access.
                    this._level = LevelManager.CurrentLevel as MoveOnLevel;
                }
                return this._level;
            }
        }

        public ContentNode.State ContentNodeState {
            get { return this._contentNode.CurrentState; }
        }

        protected override void Awake() {
            base.Awake();
            this._contentNode = this.GetComponent<ContentNode>();
            this._contentNode.OnStartEvent += this.OnNodeStart;
            this._contentNode.OnCompleteEvent += this.OnNodeComplete;
        }

        internal virtual void OnTransitionStart() { }
        internal virtual void OnTransitionMidpoint() { }

        protected virtual void OnPanelStart() { }
        protected virtual void OnNodeComplete() { }
        protected virtual void OnNodeStart() { this.OnPanelStart(); }

        protected void CompleteContentNode() {
            this._contentNode.CompleteNode();
        }
    }
}
