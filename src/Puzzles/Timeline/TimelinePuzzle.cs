/*
 * Puzzle whose only state is a progress value clamped to 0..1. Each Update marks it solved while
 * progress is 1, and unsolved again if progress drops.
 */
using UnityEngine;

namespace Puzzles.Timeline
{
    public class TimelinePuzzle : AbstractPuzzle
    {
        private float _progress;
        public float Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                Clamp();
            }
        }

        protected override void Update()
        {
            base.Update();

            _isSolved = _progress >= 1;
        }

        private void Clamp()
        {
            _progress = Mathf.Clamp01(_progress);
        }
    }
}
