/*
 * Year panel for the third moving-in level. The node completes on the first touch to end, or on
 * the first LateUpdate where the controller interact input is active. The flag makes later input
 * do nothing.
 */
namespace Levels.MovingIn3 {
    using Rewired;
    using UnityEngine;

    [RequireComponent(typeof(ContentNode))]
    public class MovingIn3LevelPanelYear : AbstractMovingIn3LevelPanel {
        private bool _isComplete;

        protected override void Start() {
            base.Start();
            TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;
        }

        protected override void OnDestroy() {
            base.OnDestroy();

            if (TouchInputManager.Instance != null) {
                TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
            }
        }

        protected override void LateUpdate() {
            base.LateUpdate();
            if (this._isComplete) {
                return;
            }

            if (ControllerUtils.Interact) {
                // null is passed because OnTouchEnd never reads its argument.
                this.OnTouchEnd(null);
            }
        }
        private void OnTouchEnd(TouchInfo touch) {
            if (this._isComplete) {
                return;
            }

            this._isComplete = true;
            this._contentNode.CompleteNode();
        }
    }
}
