/*
 * Runs an automatic solve of a set of jigsaw pieces. Start hands every piece the shared easing
 * curve and then hides the object. coroutine_Show reactivates it and slides it into place, and
 * coroutine_Solve starts each piece's own solve coroutine one at a time, waiting for that piece to
 * report solved before starting the next. Interrupt sets a flag that the solve loop polls every
 * frame and tells each piece to shrink away. OnPuzzleCompleteEvent is raised only when the loop
 * finishes every piece without seeing that flag.
 */
using System.Collections;

using UnityEngine;

namespace Puzzles.AIJigsaw
{
    public class AIJigsawPuzzle : AbstractMonoBehaviour
    {



        [Header("References")]
        [SerializeField]
	    private AIJigsawPuzzlePiece[] _pieces;

        /// <summary>
        /// Each piece uses this as the duration of its move in seconds, so larger values mean a
        /// slower solve; SetSolveTime overwrites it.
        /// </summary>
        [SerializeField]
        private float _solveSpeed = 0.5f;
        [Header("Properties")]
        [SerializeField]
        private AnimationCurve _easing;

        public AIJigsawPuzzlePiece[] Pieces { get { return _pieces; } }
        public bool IsSolved { get; private set; }

        private IEnumerator _coroutine;

        /// <summary>
        /// Only Interrupt sets this; coroutine_Solve checks it on every frame while it waits on a
        /// piece.
        /// </summary>
        private bool _interrupted;

        public delegate void PuzzleAction(AIJigsawPuzzle puzzle);
        public PuzzleAction OnPuzzleCompleteEvent;

        protected override void Start()
        {
            base.Start();

            foreach (AIJigsawPuzzlePiece piece in _pieces)
            {
                piece.Setup(_easing);
            }
            // Hidden only after every piece has its curve; coroutine_Show turns it back on.
            gameObject.SetActive(false);
        }

        [Button]
        public void Solve()
        {
            // StartCoroutine runs on this component, so the solve stops if this GameObject is
            // deactivated.
            StartCoroutine(coroutine_Solve());
        }
        [Button]
        public void Interrupt()
        {
            _interrupted = true;
            foreach (AIJigsawPuzzlePiece piece in _pieces)
            {
                piece.Interrupt();
            }
        }

        public void SetSolveTime(float time)
        {
            _solveSpeed = time;
        }

        public IEnumerator coroutine_Show()
        {
            var startPosition = transform.localPosition;
            gameObject.SetActive(true);
            // Activates first so the tween can run, then rises 0.5 units from below into the
            // position it had when called, over 0.5 s.
            yield return Easing.TweenLocalPosition(transform, startPosition + Vector3.down * 0.5f, startPosition, 0.5f, Easing.Type.ExpoOut);
        }

        public IEnumerator coroutine_Solve()
        {
           _pieces.SortRandom();

            foreach (var piece in _pieces)
            {
                StartCoroutine(piece.coroutine_Solve(_easing, _solveSpeed));
                // Waiting here makes the pieces move strictly one after another rather than all at
                // once.
                while (!piece.IsSolved)
                {
                    if (_interrupted)
                    {
                            // An interrupted solve still reports IsSolved as true but returns
                            // before the completion event is raised.
                            IsSolved = true;
                            yield break;
                    }
                    yield return null;
                    }
            }

            IsSolved = true;
            // Reached only after every piece in the array has finished its own tween.
            if (OnPuzzleCompleteEvent != null) OnPuzzleCompleteEvent(this);

        
        }

        public IEnumerator coroutine_Hide()
        {
            var startScale = transform.localScale;
            // Shrinks from the current scale to zero over 0.7 s; BackIn first grows slightly
            // before collapsing.
            yield return Easing.TweenScale(transform, startScale, Vector3.zero, 0.7f, Easing.Type.BackIn);
        }

        private IEnumerator coroutine_FadeOut()
        {
            yield break;
        }

    }
}
