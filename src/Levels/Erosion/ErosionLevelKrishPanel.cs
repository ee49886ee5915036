/*
 * Runs the Krish dream panel. The ContentNode's pre-start sets the hand cursor and its start
 * launches the puzzle. Completing the puzzle reveals the next button. Pressing it locks button and
 * puzzle input, completes the node and tweens the end music's progress parameter over 3 seconds.
 */
using UnityEngine;
using Puzzles.Dream;
using FMODUnity;

namespace Levels.Erosion {
    [RequireComponent(typeof(ContentNode))]
    public class ErosionLevelKrishPanel : AbstractMonoBehaviour {
        [SerializeField]
        private DreamPuzzle _puzzle;
        [SerializeField]
        private NavButton _nextButton;
        [SerializeField]
        private FMODUnity.StudioEventEmitter _bgmEnd;

        private ContentNode _contentNode;

        protected override void Start() {
            base.Start();

            _contentNode = GetComponent<ContentNode>();
            _contentNode.OnStartEvent += () => {
                _puzzle.StartPuzzle();
            };
            // The cursor override is applied during pre-start, before the puzzle begins on
            // OnStartEvent.
            _contentNode.OnPreStart += () => {
                CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.Erosion_KrishHand);
            };
            _puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
            _nextButton.OnClickEvent += OnNextButtonPressed;
            _nextButton.SetStateImmediate(NavButtonState.Hidden);
        }

        /// <summary>
        /// Input is disabled before CompleteNode so neither the button nor the puzzle reacts during
        /// the exit.
        /// </summary>
        private void OnNextButtonPressed() {
            _nextButton.ControllerInputEnabled = false;
            _puzzle.DisableInput();
            _contentNode.CompleteNode();
            TweenValue(3.0f, (float val) => {
                _bgmEnd.SetParameter("progress", val);
            });
        }

        /// <summary>
        /// Controller input is enabled together with the reveal, since Start hid the button.
        /// </summary>
        private void OnPuzzleComplete(AbstractPuzzle puzzle) {
            _nextButton.SetState(NavButtonState.Visible);
            _nextButton.ControllerInputEnabled = true;
        }
    }
}
