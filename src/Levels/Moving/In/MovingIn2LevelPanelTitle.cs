namespace Levels.Moving.In {
    using Puzzles.Box;
    using UnityEngine;

    /// <summary>
    /// This class handles the logic for the box panel in the moving in level 2
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingIn2LevelPanelTitle : AbstractMonoBehaviour {

        [SerializeField]
        private BoxPuzzle _boxPuzzle;

        //Components
        private ContentNode _contentNode;

        /// <summary>
        /// <see cref="MonoBehaviour"/>
        /// </summary>
        protected override void Awake() {
            base.Awake();
            this._contentNode = this.GetComponent<ContentNode>();

            this._boxPuzzle.OnPuzzleCompleteEvent += this.OnBoxPuzzleComplete;
        }

        private void OnBoxPuzzleComplete(AbstractPuzzle puzzle) {
            this._contentNode.CompleteNode();
        }
    }
}
