namespace Levels.Moving.Out {
    using UnityEngine;

    /// <summary>
    /// This is the logic for the moving out second level
    /// </summary>
    public class MovingOut2Level : AbstractLevel {

        [Header("Outro")]
        [SerializeField]
        private NavButton _nextLevelButton;

        protected override void Start() {
            base.Start();
            this._nextLevelButton.OnClickEvent += this.OnNextLevelPressed;
        }

        private void OnNextLevelPressed() {
            this.CompleteLevel();
        }
    }
}
