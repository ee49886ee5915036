using Puzzles.Timeline;
using UnityEngine;

namespace Levels.Clock
{
    // Plays the scene's animation at the point in time the timeline puzzle has been turned to
    [RequireComponent(typeof(Animator))]
    public abstract class AbstractClockLevelAnimation : AbstractMonoBehaviour
    {
        [SerializeField] private string _stateName = "anim";

        private TimelinePuzzle _puzzle;
        private Animator _animator;

        public void Init(TimelinePuzzle puzzle)
        {
            _puzzle = puzzle;
            _animator = GetComponent<Animator>();
            _animator.speed = 0f;
        }

        protected override void Update()
        {
            base.Update();

            if (_puzzle == null)
                return;

            _animator.Play(_stateName, 0, _puzzle.Progress);
        }
    }
}
