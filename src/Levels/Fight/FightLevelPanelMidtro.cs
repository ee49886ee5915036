/*
 * Runs a content panel that, when its ContentNode starts, applies a cursor override and shows its
 * next button one second later. A click on that button disables its controller input and completes
 * the node.
 */
using UnityEngine;

namespace Levels.Fight
{
    [RequireComponent(typeof(ContentNode))]
    public class FightLevelPanelMidtro : AbstractMonoBehaviour
    {
        [SerializeField] private NavButton _nextButton;
        [SerializeField] private CursorConfig.Cursors _cursor;

        private ContentNode _contentNode;
        
        /// <summary>
        /// Subscribes in Awake so that a start event raised before this component's Start is not
        /// missed.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _contentNode = GetComponent<ContentNode>();
            _contentNode.OnStartEvent += OnNodeStart;
        }

        protected override void Start()
        {
            base.Start();
            // Hides the button at once; OnNodeStart fades it in later.
            _nextButton.SetStateImmediate(NavButtonState.Hidden);
            _nextButton.OnClickEvent += OnNextButtonClick;
        }

        private void OnNextButtonClick()
        {
            // Stops controller input from triggering the button again while the node completes.
            _nextButton.ControllerInputEnabled = false;
            _contentNode.CompleteNode();
        }

        private void OnNodeStart()
        {
            CursorManager.Instance.SetMouseCursorOverride(_cursor);
            
            TimeDelayedCallback(1f, () =>
            {
                _nextButton.SetState(NavButtonState.Visible);
                _nextButton.ControllerInputEnabled = true;
            });
        }
    }
}
