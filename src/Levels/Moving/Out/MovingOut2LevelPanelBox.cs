namespace Levels.Moving.Out {
    using Puzzles.Box;
    using UnityEngine;

    /// <summary>
    /// This class handles the logic for the box panel in the moving out level 2
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingOut2LevelPanelBox : AbstractMovingLevelPanel {

        [SerializeField]
        private BoxPuzzle _boxPuzzle;

        protected override void Awake() {
            base.Awake();
            this._boxPuzzle.OnPuzzleCompleteEvent += this.OnBoxPuzzleComplete;
        }

        private void OnBoxPuzzleComplete(AbstractPuzzle puzzle) {
            this._contentNode.CompleteNode();
        }
    }
}
