/*
 * Year panel that completes its content node on the first touch to end anywhere, as reported by
 * the global touch input manager. The flag makes every later touch do nothing.
 */
namespace Levels.Moving.In {
    using UnityEngine;

    [RequireComponent(typeof(ContentNode))]
    public class MovingIn2LevelPanelYear : AbstractMonoBehaviour {

        private ContentNode _contentNode;
        private bool _isComplete;

        protected override void Awake() {
            base.Awake();
            this._contentNode = this.GetComponent<ContentNode>();
        }

        protected override void Start() {
            base.Start();
            // Subscribed in Start rather than when the node starts, so touches count from this
            // object's Start on.
            TouchInputManager.Instance.OnTouchEndEvent += this.OnTouchEnd;
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            // Checked first, so unsubscribing is skipped when the manager no longer exists.
            if (TouchInputManager.Instance != null) {
                TouchInputManager.Instance.OnTouchEndEvent -= this.OnTouchEnd;
            }
        }

        private void OnTouchEnd(TouchInfo touch) {
            if(this._isComplete) {
                return;
            }

            this._isComplete = true;
            this._contentNode.CompleteNode();
        }
    }
}
