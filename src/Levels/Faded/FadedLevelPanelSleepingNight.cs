/*
 * Panel that completes its node as soon as it starts and reveals a nav button. Its
 * ControllerInputEnabled setter ignores every value.
 */
using Levels.Minigames;
using Levels.Minigames.Social;
using UnityEngine;

namespace Levels.Faded
{
    public class FadedLevelPanelSleepingNight : AbstractFadedLevelInteractivePanel
    {
        [SerializeField]
        private NavButton _navButton;

        public override bool ControllerInputEnabled
        {
            // Assigning this property has no effect, including the assignment made in the button's
            // click handler.
            set
            {
                // Don't do anything - we don't want controller input
            }
        }

        protected override void Start()
        {
            base.Start();

            _navButton.SetStateImmediate(NavButtonState.Hidden);
        }

        protected override void OnPanelStart()
        {
            base.OnPanelStart();

            _navButton.SetState(NavButtonState.Visible);
            _navButton.ControllerInputEnabled = true;
            _navButton.OnClickEvent += () => { ControllerInputEnabled = false; };
            
            // Just immediately complete
            CompleteContentNode();
        }
    }
}
