/*
 * Title panel whose nav button starts hidden, appears after a delay of 1 as RunDelayed counts it,
 * and completes the node when pressed.
 */
using UnityEngine;

namespace Game.Levels.Dreams
{
    [RequireComponent(typeof(ContentNode))]
    public class DreamsLevelTitlePanel : AbstractDreamsLevelPanel
    {
        [SerializeField]
        protected NavButton _button;
        
        protected override void Awake()
        {
            base.Awake();

            _button.OnClickEvent += OnButtonActivate;
            _button.SetStateImmediate(NavButtonState.Hidden);
            // The delay is scheduled in Awake rather than on node start, so it counts from load.
            this.RunDelayed(() =>
            {
                _button.SetState(NavButtonState.Visible);
            }, 1);
        }

        private void OnButtonActivate()
        {
            CompleteNode();
        }
    }
}
