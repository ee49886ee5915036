/*
 * Panel that puts a puzzle at the end of a scroll. While the node is active the player scrolls.
 * Reaching the end disables scrolling, enables the puzzle's collider and starts the puzzle.
 * Solving it shows the nav button, and pressing the button disables puzzle input, raises
 * OnNavButtonPressed and completes the node. Scroller input is turned off when the node completes.
 */
using System;
using Puzzles.Dream;
using UnityEngine;

namespace Game.Levels.Dreams
{
    [RequireComponent(typeof(ContentNode))]
    public class DreamsLevelScrollPuzzlePanel : AbstractDreamsLevelPanel
    {
        [SerializeField]
        private ContentScroller _scroller;
        [SerializeField]
        private DreamPuzzle _puzzle;
        [SerializeField]
        private NavButton _button;
        [SerializeField]
        private CameraRegionComponent _bottomCameraRegion;
        [SerializeField]
        private CameraRegionComponent _topCameraRegion;

        public event Action OnNavButtonPressed;

        private bool _hasScrolled;
        
        protected override void Awake()
        {
            base.Awake();

            _puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
            _button.OnClickEvent += OnButtonActivate;

            _button.SetStateImmediate(NavButtonState.Hidden);

            _scroller.OnScrolledToEnd += OnScrolledToPuzzle;
            // When the scroller comes to rest at its end, it is halted at once rather than left to
            // move.
            _scroller.OnRestedOnEnd += _scroller.StopImmediate;
        }

        protected override void Start()
        {
            base.Start();

            // The puzzle's collider stays off until the scroll reaches the puzzle, so it cannot be
            // touched early. This requires a Collider somewhere in the puzzle's children.
            _puzzle.GetComponentInChildren<Collider>().enabled = false;
        }

        protected override void OnNodeStart()
        {
            base.OnNodeStart();
            _scroller.SetInput(true);
        }

        protected override void OnNodeComplete()
        {
            base.OnNodeComplete();
            _scroller.SetInput(false);
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            _button.SetState(NavButtonState.Visible);
            _button.ControllerInputEnabled = true;
        }

        private void OnButtonActivate()
        {
            _button.ControllerInputEnabled = false;
            
            _puzzle.DisableInput();
            OnNavButtonPressed?.Invoke();
            CompleteNode();
        }

        private void OnScrolledToPuzzle()
        {
            _hasScrolled = true;
            // Scrolling is locked before the puzzle starts, so the view stays on the puzzle while
            // it is played.
            _scroller.SetInput(false);
            _puzzle.GetComponentInChildren<Collider>().enabled = true;
            _puzzle.StartPuzzle();
        }
    }
}
