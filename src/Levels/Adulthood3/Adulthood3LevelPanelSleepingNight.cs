/*
 * Keeps the nav button hidden until the panel starts, then shows it and enables its controller
 * input, and disables that input when the content node completes.
 */
using UnityEngine;

namespace Levels.Adulthood3 {
    public class Adulthood3LevelPanelSleepingNight : AbstractAdulthood3LevelInteractivePanel {
        [SerializeField] private NavButton _navButton;

        protected override void Start() {
            base.Start();

            _navButton.SetStateImmediate(NavButtonState.Hidden);
        }

        protected override void OnPanelStart() {
            base.OnPanelStart();

            _navButton.SetState(NavButtonState.Visible);
            _navButton.ControllerInputEnabled = true;
        }

        protected override void OnNodeComplete() {
            _navButton.ControllerInputEnabled = false;
        }
    }
}
