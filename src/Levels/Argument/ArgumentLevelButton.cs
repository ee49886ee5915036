/*
 * Hides a nav button at start and reveals it after a delay when a chosen content node starts or
 * completes. Pressing the button completes that node and can also advance the scene's content
 * sequence.
 */
using UnityEngine;

namespace Levels.Argument
{
    [RequireComponent(typeof(NavButton))]
    public class ArgumentLevelButton : AbstractMonoBehaviour
    {
        [SerializeField] private bool _hideOnStart = true;
        [SerializeField] private ContentNode _contentNode = null;
        [SerializeField] private bool _showOnContentNodeStart = default(bool);
        [SerializeField] private bool _showOnContentNodeComplete = default(bool);
        [SerializeField] private float _showDelay = default(float);
        [SerializeField] private bool _moveContentSequenceNext = false;

        private NavButton _navButton;
        private ContentSequence _contentSequence;

        protected override void Awake()
        {
            base.Awake();

            _navButton = GetComponent<NavButton>();
            _navButton.OnClickEvent += OnPress;

            // Takes the first ContentSequence found in the scene; it is used only when
            // _moveContentSequenceNext is set.
            _contentSequence = FindObjectOfType<ContentSequence>();

            // _contentNode must be assigned whenever either show flag is set or the button can be
            // pressed.
            if(_showOnContentNodeStart)
            {
                _contentNode.OnStartEvent += OnContentNodeEvent;
            }

            if(_showOnContentNodeComplete)
            {
                _contentNode.OnCompleteEvent += OnContentNodeEvent;
            }

            if(_hideOnStart)
            {
                _navButton.SetStateImmediate(NavButtonState.Hidden);
            }
        }

        void OnContentNodeEvent()
        {
            TimeDelayedCallback(_showDelay, () => {
                _navButton.SetState(NavButtonState.Visible);
                // Revealing the button through a node event also enables controller input, which
                // ShowButton leaves unchanged.
                _navButton.ControllerInputEnabled = _navButton.EnableWhenVisible = true;
            });
        }

        public void ShowButton()
        {
            _navButton.SetState(NavButtonState.Visible);
        }

        void OnPress()
        {
            // Controller input is turned off first; only OnContentNodeEvent turns it back on.
            _navButton.ControllerInputEnabled = false;
            _contentNode.CompleteNode();

            if(_moveContentSequenceNext)
            {
                _contentSequence.Next();
            }
        }
    }
}
