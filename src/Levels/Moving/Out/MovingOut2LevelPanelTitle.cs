namespace Levels.Moving.Out {
    using UnityEngine;

    /// <summary>
    /// This is the title panel logic for MovingOut2
    /// </summary>
    public class MovingOut2LevelPanelTitle : AbstractMovingLevelPanel {

        [SerializeField]
        private NavButton _nextButton;

        protected override void Start() {
            base.Start();
            this._nextButton.OnClickEvent += this.OnButtonPressed;
        }

        private void OnButtonPressed() {
            this._contentNode.CompleteNode();
        }
    }
}
