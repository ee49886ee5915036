/*
 * Puzzle solved by a single touch. When a touch on the accept Touchable ends, the puzzle marks
 * itself solved and disables whichever 2D or 3D collider that object has.
 */
using UnityEngine;

namespace Puzzles.TapToContinuePuzzle
{
    public class TapToContinuePuzzle : AbstractPuzzle
    {
        [SerializeField] private Touchable _accept;

        protected override void Awake()
        {
            base.Awake();
            _accept.OnTouchEndEvent += OnAccept;
        }

        private void OnAccept(TouchInfo touch)
        {
            _isSolved = true;

            var collider2D = _accept.GetComponent<Collider2D>();
            if (collider2D != null)
            {
                collider2D.enabled = false;
            }

            var collider = _accept.GetComponent<Collider>();
            if (collider != null)
            {
                collider.enabled = false;
            }
        }
    }
}
