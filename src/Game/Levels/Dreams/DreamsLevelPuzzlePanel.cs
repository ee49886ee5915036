/*
 * Puzzle panel built on the scroll panel. When the node starts, the puzzle starts. Solving the
 * puzzle reveals the nav button, and pressing that button raises OnNavButtonPressed, stops puzzle
 * input and completes the node.
 */
using System;
using Puzzles.Dream;
using UnityEngine;

namespace Game.Levels.Dreams
{
    [RequireComponent(typeof(ContentNode))]
    public class DreamsLevelPuzzlePanel : DreamsLevelScrollPanel
    {
        [SerializeField] private DreamPuzzle _puzzle;
        
        public event Action OnNavButtonPressed;

        protected override void Awake()
        {
            base.Awake();

            _puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
            _button.OnClickEvent += OnButtonActivate;

            // The button is hidden at load and only becomes visible once the puzzle reports
            // completion.
            _button.SetStateImmediate(NavButtonState.Hidden);
        }

        protected override void OnNodeStart()
        {
            base.OnNodeStart();
            _puzzle.StartPuzzle();
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            _button.ControllerInputEnabled = true;
            _button.SetState(NavButtonState.Visible);
        }

        private void OnButtonActivate()
        {
            // Controller input is switched off here and only switched back on when a puzzle
            // completes.
            _button.ControllerInputEnabled = false;
            
            OnNavButtonPressed?.Invoke();
            _puzzle.DisableInput();
            CompleteNode();
        }
    }
}
