/*
 * When the JigsawPuzzle on the same object reports completion, every direct child that carries a
 * JigsawPuzzlePiece is tweened back to its solution offset with zero rotation, and its piece
 * component is switched off. If _disableTouchables is set, the Touchable on every piece in the
 * puzzle's Pieces list is also disabled.
 */
using System.Linq;

using UnityEngine;

using Puzzles.Jigsaw;


namespace Puzzles.Jigsaw
{
    public class RecenterPiecesOnComplete : AbstractMonoBehaviour
    {
        private JigsawPuzzle _puzzle;

        public float moveTime = 1f;
        public float rotateTime = .1f;
        [SerializeField] private bool _disableTouchables = true;

        protected override void Awake()
        {
            base.Awake();

            // The puzzle is looked up in Awake and subscribed to in Start, so JigsawPuzzle must
            // sit on this same GameObject.
            this._puzzle = GetComponent<JigsawPuzzle>();
        }

        protected override void Start()
        {
            base.Start();
        
            this._puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            // Only direct children are walked; a child without a JigsawPuzzlePiece gives null here
            // and is skipped below.
            foreach (JigsawPuzzlePiece piece in this._puzzle.transform.Cast<Transform>().Select(p => p.GetComponent<JigsawPuzzlePiece>()))
            {
                if (piece == null)
                    continue;

                // Move this piece to its solution offset
                piece.transform.TweenLocalPosition(piece.transform.localPosition, piece.SolutionOffset, this.moveTime);
                // With the default rotateTime of 0.1 the rotation settles well before the 1 second
                // move.
                piece.transform.TweenLocalEulerAngles(piece.transform.localRotation.eulerAngles, new Nullable3(0f, 0f, 0f), this.rotateTime);
                piece.enabled = false;
            }

            foreach (JigsawPuzzlePiece piece in this._puzzle.Pieces)
            {
                // Every piece in Pieces must carry a Touchable while this flag is on.
                if (this._disableTouchables)
                    piece.GetComponent<Touchable>().enabled = false;
            }
        }
    }
}
