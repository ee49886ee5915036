/*
 * Title panel whose nav button starts hidden, appears when the node starts and completes the node
 * when clicked.
 */
using UnityEngine;

namespace Levels.Faded
{
    public class FadedLevelTitlePanel : AbstractFadedLevelPanel
    {
        [SerializeField]
        private NavButton _navButton;

        public override bool ControllerInputEnabled
        {
            // Controller input is toggled on the panel and the button together.
            set => base.ControllerInputEnabled = _navButton.ControllerInputEnabled = value;
        }

        protected override void Start()
        {
            base.Start();

            _navButton.SetStateImmediate(NavButtonState.Hidden);
            _navButton.OnClickEvent += OnStartButtonPressed;
        }

        private void OnStartButtonPressed()
        {
            CompleteContentNode();
        }

        protected override void OnNodeStart()
        {
            base.OnNodeStart();

            _navButton.SetState(NavButtonState.Visible);
        }
    }
}
