/*
 * Joins several sub-puzzles into one puzzle that counts as solved only after all of them are
 * solved. Start subscribes to each sub-puzzle's completion and to each piece's interaction and
 * hover events; a piece's hover cursor depends on whether its puzzle's name contains "florence".
 * Once CheckPuzzles sees every sub-puzzle solved, Update waits until the player stops touching
 * while the first two puzzles' sides line up, or until 10 s have passed. It then marks the group
 * solved and shrinks the camera region. Pieces are also kept in a hover order in which the most
 * recently interacted piece gets the highest HoverIndex.
 */
using System.Linq;
using UnityEngine;
using Puzzles.Jigsaw;
using System.Collections.Generic;

namespace Levels.Fight
{
    public class FightLevelCompoundPuzzle : AbstractPuzzle
    {
        private const float SOLVE_DISTANCE = 0.1f;
        private const float SOLVE_TIMEOUT = 10f;
        
        [SerializeField] private AbstractPuzzle[] _puzzles;

        private bool _isComplete = false;
        
        private float _initialCameraRegionHeight;
        private float _initialCameraRegionOffset;
        private JigsawPuzzlePiece[] _finalPieces;
        private float _timeCompleted;

        /// <summary>
        /// Every piece from every sub-puzzle, ordered from the least to the most recently
        /// interacted.
        /// </summary>
        private List<JigsawPuzzlePiece> _hoverList;

        protected override void Start()
        {
            base.Start();

            _hoverList = new List<JigsawPuzzlePiece>();
            
            foreach (var puzzle in _puzzles)
            {
                puzzle.OnPuzzleCompleteEvent += CheckPuzzles;
                var puzzleCursor = puzzle.Name.ToLower().Contains("florence") ? CursorConfig.Cursors.Fight_FlorenceHandMonochrome : CursorConfig.Cursors.Fight_KrishHandMonochrome;

                if(puzzle is JigsawPuzzle jp) jp.DisableControllerCursor = false;
                
                foreach (var child in puzzle.GetComponentsInChildren<JigsawPuzzlePiece>())
                {
                    child.OnInteractionEvent += OnPieceInteraction;
                    child.OnHovered += () =>
                    {
                        CursorManager.Instance.EnableControllerFreeCursor(puzzleCursor);
                        CursorManager.Instance.SetMouseCursorOverride(puzzleCursor);
                    };
                    _hoverList.Add(child);
                }
            }

            // Gives the initial indices 1..n in subscription order.
            CalculatePieceHover();
            
            // Baseline height and offset that SetCameraRegion scales from.
            _initialCameraRegionHeight = CameraRegion.Size.y;
            _initialCameraRegionOffset = CameraRegion.Offset.y;
        }

        protected override void Update()
        {
            base.Update();
            
            // Runs between full completion and the group being marked solved; after that the block
            // is skipped.
            if (_isComplete && !_isSolved)
            {
                if ((!TouchInputManager.Instance.IsTouching && IsTryingToMergePuzzleSides())
                    || Time.time > _timeCompleted + SOLVE_TIMEOUT)
                {
                    OnPuzzleGroupComplete();
                }
            }
        }

        /// <summary>
        /// Each entry in _puzzles must be a JigsawPuzzle, or the cast throws.
        /// </summary>
        public void EnableInput()
        {
            foreach (var puzzle in _puzzles)
            {
                ((JigsawPuzzle)puzzle).draggingEnabled = true;
            }
            CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Fight_FlorenceHandMonochrome);
        }

        public void DisableInput()
        {
            foreach (var puzzle in _puzzles)
            {
                ((JigsawPuzzle)puzzle).draggingEnabled = false;
            }
            CursorManager.Instance.DisableControllerCursor();
        }

        /// <summary>
        /// Ignores calls once complete and returns while any sub-puzzle is unsolved. On completion
        /// it keeps the first piece found under each puzzle for the alignment check and starts the
        /// timeout clock.
        /// </summary>
        private void CheckPuzzles(AbstractPuzzle completedPuzzle)
        {
            if (_isComplete) return;
            foreach (var puzzle in _puzzles) if (!puzzle.IsSolved) return;
            
            _finalPieces = new JigsawPuzzlePiece[_puzzles.Length];
            for (int i = 0; i < _puzzles.Length; i++)
                _finalPieces[i] = _puzzles[i].GetComponentInChildren<JigsawPuzzlePiece>();
            
            _isComplete = true;
            _timeCompleted = Time.time;
        }

        private void OnPuzzleGroupComplete()
        {
            ResizeCameraRegion();
            _isSolved = true;
        }
        
        private void OnPieceInteraction(JigsawPuzzlePiece piece)
        {
            UpdateHoverOrder(piece);
            CalculatePieceHover();
        }

        public void MovePieceToHoverOrderTop(JigsawPuzzlePiece piece)
        {
            UpdateHoverOrder(piece);
            CalculatePieceHover();
        }

        /// <summary>
        /// Removes any earlier entry before appending, so each piece appears once and ends at the
        /// top.
        /// </summary>
        private void UpdateHoverOrder(JigsawPuzzlePiece piece)
        {
            if(_hoverList.Contains(piece)) _hoverList.Remove(piece);
            _hoverList.Add(piece);
        }

        private void CalculatePieceHover()
        {
            for (int i = 0; i < _hoverList.Count; i++)
            {
                _hoverList[i].HoverIndex = i + 1;
            }
        }

        /// <summary>
        /// Tweens every direct child piece to its solution offset over 2 s, tweens its rotation
        /// back to zero and disables the piece component.
        /// </summary>
        private void CenterPieces(JigsawPuzzle puzzle)
        {
            foreach (var piece in puzzle.transform.Cast<Transform>().Select(p => p.GetComponent<JigsawPuzzlePiece>()))
            {
                if (piece == null) continue;
                piece.transform.TweenLocalPosition(piece.transform.localPosition, piece.SolutionOffset, 2f, Easing.Type.QuadOut);
                piece.transform.TweenLocalEulerAngles(piece.transform.localRotation.eulerAngles, new Vector3(0f, 0f, 0f), SOLVE_DISTANCE, Easing.Type.QuadOut);
                piece.enabled = false;
            }
        }
        
        /// <summary>
        /// Scales the initial height by the factor and raises the offset by half the removed
        /// height; with a height of 10, an offset of 0 and a factor of 0.9, the size becomes 9 and
        /// the offset 0.5.
        /// </summary>
        private void SetCameraRegion(float height)
        {
            var size = _initialCameraRegionHeight * height;
            _cameraRegion.region.Size = new Vector2(_cameraRegion.region.Size.x, size);
            _cameraRegion.region.Offset = new Vector2(_cameraRegion.region.Offset.x, _initialCameraRegionOffset + ((_initialCameraRegionHeight - size) / 2f));
            _cameraRegion.region.Recalculate();
        }

        private void ResizeCameraRegion()
        {
            Easing.TweenValue(1f, 0.9f, 2.5f, Easing.Type.QuadOut, SetCameraRegion);
        }

        /// <summary>
        /// Uses only the first two puzzles and their recorded pieces, and returns false when fewer
        /// exist, so then only the timeout completes the group. It adds the separation between the
        /// two roots to piece 0's solution offset and compares the result with piece 1's offset
        /// within 0.1. For example, with roots at x 0 and 1 and solution positions at x 0.5 and
        /// 2.5, both sides give 1.5, so the check passes.
        /// </summary>
        private bool IsTryingToMergePuzzleSides()
        {
            if (_finalPieces == null || _finalPieces.Length < 2)
            {
                return false;
            }
            
            var puzzleDistance = _puzzles[1].transform.localPosition - _puzzles[0].transform.localPosition;

            var puzzleOffset0 = _finalPieces[0].LocalSolutionPosition - _puzzles[0].transform.localPosition;
            var puzzleOffset1 = _finalPieces[1].LocalSolutionPosition - _puzzles[1].transform.localPosition;

            return Vector3.Distance(puzzleOffset0 + puzzleDistance, puzzleOffset1) < SOLVE_DISTANCE;
        }
    }
}
