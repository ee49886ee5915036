/*
 * Intro panel for the third moving-in level. The next button is hidden at Start but takes
 * controller input from then on. It becomes visible one second after the node starts. Pressing it
 * completes the node and turns controller input off.
 */
namespace Levels.MovingIn3 {
    using UnityEngine;

    public class MovingIn3LevelPanelIntro : AbstractMovingIn3LevelPanel {
        [SerializeField]
        private NavButton _nextButton;

        protected override void Start() {
            base.Start();
            this._nextButton.OnClickEvent += this.OnNextButtonClicked;
            this._nextButton.SetStateImmediate(NavButtonState.Hidden);
            this._nextButton.ControllerInputEnabled = true;
        }

        private void OnNextButtonClicked() {
            this._contentNode.CompleteNode();
            this._nextButton.ControllerInputEnabled = false;
        }

        protected override void OnNodeStart() {
            base.OnNodeStart();
            this.TimeDelayedCallback(1.0f, () => {
                this._nextButton.SetState(NavButtonState.Visible);
            });
        }
    }
}
