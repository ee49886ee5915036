/*
 * Coordinates the tear-away pieces. At start it links every piece to itself, pins the static
 * pieces, keeps the rest as active pieces, builds the drag plane, and sets the hand cursor when
 * its node is about to start. Each piece calls CheckSolution once it is torn off, and the puzzle
 * counts as solved when every active piece reports solved.
 */
using System.Linq;
using UnityEngine;

namespace Puzzles.TearAway
{
    public class TearAwayPuzzle : AbstractPuzzle
    {
        [SerializeField] 
        private TearAwayPuzzlePiece[] _staticPieces;
        [SerializeField, HideInInspector]
        private TearAwayPuzzlePiece[] _pieces;
        [SerializeField]
        private float _dragDistance = 0.1f;

        private TearAwayPuzzlePiece[] _activePieces;

        public Plane Plane { get; private set; }
        public float DragDistance
        {
            get { return _dragDistance; }
        }

        protected override void Start()
        {
            base.Start();
            foreach (var piece in _pieces)
            {
                piece.Init(this);
            }

            foreach (var piece in _staticPieces)
            {
                piece.SetStatic();
            }

            // Active pieces are the entries of _pieces that are not listed as static. Except also
            // removes duplicate entries.
            _activePieces = _pieces.Except(_staticPieces).ToArray();

            // Plane through the puzzle origin, facing its forward axis; pieces project screen
            // points onto it while dragging.
            Plane = new Plane(transform.forward, transform.position);
            
            var node = GetComponent<ContentNode>();
            if (node != null)
            {
                node.OnPreStart += () =>
                {
                    CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.Fragments_FlorenceSketchHand);
                    CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Fragments_FlorenceSketchHand);
                };
            }
        }

        public void CheckSolution()
        {
            // If there are no active pieces, the loop finds nothing unsolved and the puzzle is
            // solved on the first check.
            foreach (var piece in _activePieces)
            {
                if (!piece.IsSolved)
                {
                    return;
                }
            }

            _isSolved = true;
            CursorManager.Instance.DisableControllerCursor();
        }
    }
}
