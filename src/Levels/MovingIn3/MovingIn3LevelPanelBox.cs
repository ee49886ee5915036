/*
 * Box panel for the third moving-in level. Just before its node starts, the mouse cursor is
 * overridden with the generic moving-in cursor. When the node starts, the box puzzle receives the
 * two touch hints and its input is enabled. Solving the puzzle completes the node, and the
 * OnNodeComplete override disables puzzle input again.
 */
namespace Levels.MovingIn3 {
    using System.Collections;
    using Puzzles.Box;
    using UnityEngine;

    /// <summary>
    /// This class handles the logic for the box panel in the moving in level 3
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingIn3LevelPanelBox : AbstractMovingIn3LevelPanel {

        [SerializeField]
        private BoxPuzzle _boxPuzzle;

        [SerializeField]
        private TouchHint _hintLeft;

        [SerializeField]
        private TouchHint _hintRight;

        private bool _complete;

        protected override void Awake() {
            base.Awake();
            this._boxPuzzle.OnPuzzleCompleteEvent += this.OnBoxPuzzleComplete;
            var contentNode = this.GetComponent<ContentNode>();

            // Without a ContentNode, no cursor override is attached to the pre-start event.
            if (contentNode != null) {
                contentNode.OnPreStart += () => {
                    CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.MovingIn_GenericCursor);
                };
            }
        }

        protected override void OnNodeStart() {
            base.OnNodeStart();

            this._boxPuzzle.SetupHints(this._hintLeft, this._hintRight, 0.4f);
            this._boxPuzzle.SetInputEnabled(true);
        }

        /// <summary>
        /// Waits three seconds. If the flap's greatest distance from its start is still under 0.3,
        /// the hint plays until that distance reaches 0.3 and then stops. For example, a flap moved
        /// only 0.1 keeps the hint playing.
        /// </summary>
        private IEnumerator coroutine_ShowTip(TouchHint hint, BoxPuzzleFlap flap) {
            yield return this.WaitForSeconds(3.0f);
            if (flap.GreatestDistanceFromStart < 0.3f) {
                hint.Play();
                while (flap.GreatestDistanceFromStart < 0.3f) {
                    yield return null;
                }
                hint.Stop();
            }
        }

        protected override void OnNodeComplete() {
            base.OnNodeComplete();
            // Input is disabled after base completion handling, so the puzzle takes no further
            // input once the node has completed.
            this._boxPuzzle.SetInputEnabled(false);
            this._complete = true;
        }

        private void OnBoxPuzzleComplete(AbstractPuzzle puzzle) {
            this._contentNode.CompleteNode();
        }
    }
}
