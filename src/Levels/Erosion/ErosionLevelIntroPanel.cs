/*
 * Reveals the next button one second after start and completes the sibling ContentNode when it is
 * pressed. Controller input on the button is turned off at that point and on only once the button
 * shows.
 */
using UnityEngine;
using FMODUnity;

namespace Levels.Erosion {
    [RequireComponent(typeof(ContentNode))]
    public class ErosionLevelIntroPanel : AbstractMonoBehaviour {
        [SerializeField]
        private NavButton _nextButton;

        private ContentNode _contentNode;

        protected override void Start() {
            base.Start();

            _contentNode = GetComponent<ContentNode>();

            _nextButton.OnClickEvent += OnNextButtonPressed;
            _nextButton.SetStateImmediate(NavButtonState.Hidden);
            TimeDelayedCallback(1.0f, () => {
                _nextButton.SetState(NavButtonState.Visible);
                _nextButton.ControllerInputEnabled = true;
            });
        }

        private void OnNextButtonPressed() {
            // Turned off before completing so the controller cannot trigger completion again.
            _nextButton.ControllerInputEnabled = false;
            _contentNode.CompleteNode();
        }
    }
}
