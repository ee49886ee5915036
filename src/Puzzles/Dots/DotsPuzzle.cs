/*
 * Decides solving when a touch ends: once the interaction layer's current index reaches its last
 * dot, the solved flag latches true and is never reset.
 */
using Puzzles.Dots;
using UnityEngine;

namespace Puzzles.Dots
{
    public class DotsPuzzle : AbstractPuzzle
    {
        [Header("Dots Puzzle Properties")]
        [SerializeField] private DotsPuzzleInteractionLayer _interactionLayer;
        [SerializeField] private DotsPuzzleImageLayer _revealLayer;

        private bool _isSolvedOnTouchEnd;

        public override bool IsSolved
        {
            get { return this._isSolvedOnTouchEnd; }
        }

        protected override void Start()
        {
            base.Start();

            // The touch manager is global, so any touch ending anywhere triggers the check.
            TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (TouchInputManager.Instance != null)
            {
                TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
            }
        }

        private void OnTouchEnd(TouchInfo touch)
        {
            if (!this._isSolvedOnTouchEnd)
            {
                // With 10 dots, CurrentIndex 9 meets 9 and solves; 8 does not.
                this._isSolvedOnTouchEnd = this._interactionLayer.CurrentIndex >= this._interactionLayer._dots.Count - 1;
            }
        }
    }
}
