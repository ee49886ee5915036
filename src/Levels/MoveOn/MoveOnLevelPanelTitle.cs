/*
 * Shows a next button two seconds after start, and when it is clicked completes the node and turns
 * the button's controller input off again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Levels.MoveOn
{
    public class MoveOnLevelPanelTitle : AbstractMoveOnLevelPanel
    {
        [SerializeField]
        private NavButton _nextButton;

        protected override void Start()
        {
            base.Start();

            _nextButton.OnClickEvent += delegate ()
            {
                CompleteContentNode();
                _nextButton.ControllerInputEnabled = false;
            };

            TimeDelayedCallback(2, delegate ()
            {
                _nextButton.SetState(NavButtonState.Visible);
                _nextButton.ControllerInputEnabled = true;
            });
        }
    }
}
