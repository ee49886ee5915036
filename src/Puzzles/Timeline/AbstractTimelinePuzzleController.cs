/*
 * Base for components that drive a TimelinePuzzle. Setting Progress stores the value and pushes it
 * to the assigned puzzle, which clamps it.
 */
using UnityEngine;

namespace Puzzles.Timeline
{
    public abstract class AbstractTimelinePuzzleController : AbstractMonoBehaviour
    {
        [SerializeField] protected TimelinePuzzle _timelinePuzzle;
        
        private TimelinePuzzle TimelinePuzzle
        {
            get { return _timelinePuzzle; }
        }

        private float _progress;
        public float Progress
        {
            get { return _progress; }
            protected set
            {
                // Only the puzzle's copy is clamped; here Progress can read 1.5 while the puzzle
                // holds 1.
                _progress = value;
                if (_timelinePuzzle != null)
                {
                    _timelinePuzzle.Progress = _progress;
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Written through the field rather than the setter, so the puzzle is not touched
            // during Awake.
            _progress = 0;
        }
    }
}
