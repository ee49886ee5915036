/*
 * Couch panel for the third moving-in level. The next button starts hidden. When the node starts,
 * the button becomes visible with controller input on and the tray object is deactivated. Pressing
 * the button completes the node, turns controller input off again, and switches the mouse cursor
 * override.
 */
namespace Levels.MovingIn3 {
    using UnityEngine;
    using UnityEngine.Events;

    [RequireComponent(typeof(ContentNode))]
    public class MovingIn3LevelPanelCouch : AbstractMovingIn3LevelPanel {
        [SerializeField]
        private NavButton _nextButton;

        protected override void Start() {
            base.Start();
            this._nextButton.OnClickEvent += this.OnNextPressed;
            this._nextButton.SetStateImmediate(NavButtonState.Hidden);
        }

        protected override void OnNodeStart() {
            base.OnNodeStart();

            this._nextButton.SetState(NavButtonState.Visible);
            this._nextButton.ControllerInputEnabled = true;

            this._tray.gameObject.SetActive(false);
        }

        private void OnNextPressed() {
            this._contentNode.CompleteNode();
            this._nextButton.ControllerInputEnabled = false;

            CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.Dreams_FlorenceHand);
        }
    }
}
