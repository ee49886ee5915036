/*
 * Panel whose nav button completes the node. While the node is active, an optional ContentScroller
 * accepts input, and it is stopped immediately when the node completes.
 */
using UnityEngine;

namespace Game.Levels.Dreams
{
    public class DreamsLevelScrollPanel : AbstractDreamsLevelPanel
    {
        [SerializeField]
        protected ContentScroller _scroller;
        [SerializeField]
        protected NavButton _button;

        protected override void Awake()
        {
            base.Awake();
            _button.OnClickEvent += OnButtonActivate;
        }

        protected override void OnNodeStart()
        {
            base.OnNodeStart();

            // The scroller is optional for this class, so both places that use it check for a
            // missing reference first.
            if (_scroller != null)
            {
                _scroller.SetInput(true);
            }
        }

        protected override void OnNodeComplete()
        {
            base.OnNodeComplete();

            if(_scroller != null)
            {
                _scroller.StopImmediate();
            }
        }

        private void OnButtonActivate()
        {
            CompleteNode();
        }
    }
}
