/*
 * Shows a start button 1.5 seconds after the title node starts, with its controller input enabled
 * from the node's start. Pressing it completes the content node and turns that input off, and
 * Start hides the button immediately.
 */
using UnityEngine;

namespace Levels.Adulthood3 {
    public class Adulthood3LevelTitlePanel : AbstractAdulthood3LevelPanel {
        [SerializeField] private NavButton _navButton;

        protected override void Start() {
            base.Start();

            _navButton.SetStateImmediate(NavButtonState.Hidden);
            _navButton.OnClickEvent += OnStartButtonPressed;
        }

        private void OnStartButtonPressed() {
            CompleteContentNode();

            _navButton.ControllerInputEnabled = false;
        }

        protected override void OnNodeStart() {
            base.OnNodeStart();

            _navButton.ControllerInputEnabled = true;

            TimeDelayedCallback(1.5f, () => {
                _navButton.SetState(NavButtonState.Visible);
            });
        }
    }
}
