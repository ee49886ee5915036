/*
 * Holds the jigsaw pieces and the settings they read, and reports solved only when every piece
 * reports solved. On Awake it subscribes to each piece's interaction event, adds the piece to a
 * hover list and passes itself to the piece's Init. Whenever a piece interacts, or
 * MovePieceToHoverOrderTop is called, that piece moves to the end of the list and every piece's
 * HoverIndex is rewritten from its list position. The other public methods change the pieces'
 * local transforms directly: they reset pieces to their solution offsets, push them outward, swap
 * their positions, set random rotations in whole increments, or tween a connected piece into place
 * relative to its parent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Puzzles.Jigsaw
{
    public class JigsawPuzzle : AbstractPuzzle
    {
        #region INSPECTOR EDITABLE PROPERTIES

        [Header("Rotation Properties")]
        public bool rotationEnabled;

        public bool requireRotation;

        [Header("Position Properties")]
        public bool draggingEnabled = true;

        public bool snapToPosition = true;

        public bool requirePosition = true;

        public float positionDistance = 0.1f;

        [Range(0, 360)]
        public float rotationIncrement = 90;

        [Header("Merging Properties")]
        public bool mergingEnabled;

        public bool requireMerged;

        public float mergingDistance = 0.1f;

        [Header("Piece Overlap Prevention")]
        public float floatingHeight = 0.01f;

        public float draggingHeight = 0.05f;

        public float stackingHeight = 0.002f;

        [Header("Bounds")]
        [SerializeField]
        private CameraRegionComponent _cameraRegionOverride;

        public bool useScreenAsBounds;

        public bool useRendererAsPieceBounds;
        public bool limitPiecesToBounds = true;

        public float boundsReturnSpeed = 10;

        [Header("Flash Properties")]
        public bool flashOnSolve = true;

        public float flashFadeInTime = 0.3f;

        public float flashFadeOutTime = 0.6f;

        public Easing.Type flashEase = Easing.Type.QuadOut;
        public Color flashColor = Color.white;

        #endregion

        [SerializeField, HideInInspector]
        private JigsawPuzzlePiece[] _pieces;

        private List<JigsawPuzzlePiece> _hoverList;

        private bool _overridePieceBounds;

        private Bounds _pieceBounds;

        #region READ-ONLY PROPERTIES

        public bool DisableControllerCursor { get; set; } = true;

        public Plane Plane => transform.GetAxisPlane(Axis.Z);

        public JigsawPuzzlePiece[] Pieces => _pieces;

        /// <summary>
        /// An empty piece array counts as solved, because the loop finds no unsolved piece.
        /// </summary>
        public override bool IsSolved
        {
            get
            {
                foreach (JigsawPuzzlePiece piece in _pieces)
                {
                    if (!piece.IsSolved)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        public Bounds PieceBounds => _pieceBounds;

        public bool OverridePieceBounds => _overridePieceBounds;

        #endregion

        #region UNITY EVENTS

        protected override void Awake()
        {
            base.Awake();

            // A serialized override, when set, replaces the camera region inherited from the base
            // class; otherwise the inherited value stays.
            if (_cameraRegionOverride != null)
            {
                _cameraRegion = _cameraRegionOverride;
            }

            _hoverList = new List<JigsawPuzzlePiece>();

            // The hover list starts in array order, so pieces later in the array begin with higher
            // HoverIndex values.
            for (int i = 0; i < _pieces.Length; i++)
            {
                _pieces[i].OnInteractionEvent += OnPieceInteraction;
                _hoverList.Add(_pieces[i]);

                _pieces[i].Init(this);
            }

            // Numbers the initial order so that every piece has a HoverIndex from 1 up to the
            // piece count before any interaction happens.
            CalculatePieceHover();
        }

        protected override void OnPuzzleComplete()
        {
            if (DisableControllerCursor)
            {
                CursorManager.Instance.DisableControllerCursor();
            }
        }

        #endregion

        #region CALLBACK METHODS

        private void OnPieceInteraction(JigsawPuzzlePiece piece)
        {
            UpdateHoverOrder(piece);
            CalculatePieceHover();
        }

        #endregion

        #region PUBLIC API

        /// <summary>
        /// Once this is called, OverridePieceBounds stays true, because nothing in this class sets
        /// it back to false.
        /// </summary>
        public void SetPieceBounds(Bounds bounds)
        {
            _overridePieceBounds = true;
            _pieceBounds = bounds;
        }

        public void MovePieceToHoverOrderTop(JigsawPuzzlePiece piece)
        {
            UpdateHoverOrder(piece);
            CalculatePieceHover();
        }

        #endregion

        #region PRIVATE API

        /// <summary>
        /// Removing the piece first keeps each piece in the list only once, and the re-added piece
        /// lands last, so CalculatePieceHover gives it the highest index. For example, a list [A,
        /// B, C] becomes [B, C, A] after A interacts, which gives B 1, C 2 and A 3.
        /// </summary>
        private void UpdateHoverOrder(JigsawPuzzlePiece piece)
        {
            if (_hoverList.Contains(piece))
            {
                _hoverList.Remove(piece);
            }
            _hoverList.Add(piece);
        }

        /// <summary>
        /// The indices are 1-based, so the list's first element gets 1 and its last element gets
        /// the count.
        /// </summary>
        private void CalculatePieceHover()
        {
            for (int i = 0; i < _hoverList.Count; i++)
            {
                _hoverList[i].HoverIndex = i + 1;
            }
        }

        /// <summary>
        /// Each piece's positions are applied instantly before the object is deactivated, and Show
        /// applies them again after reactivation.
        /// </summary>
        public void Hide()
        {
            foreach (JigsawPuzzlePiece piece in _pieces)
            {
                piece.SetPositionsInstantly();
            }

            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);

            foreach (JigsawPuzzlePiece piece in _pieces)
            {
                piece.SetPositionsInstantly();
            }
        }

        public void ResetPieces()
        {
            ResetPositions();
            ResetRotations();
        }

        [Button("Position")]
        public void ResetPositions()
        {
            foreach (JigsawPuzzlePiece piece in _pieces)
            {
                // Puts every piece at its SolutionOffset, the same offset that OnPieceConnected
                // uses when it computes a piece's target relative to its parent.
                piece.transform.localPosition = piece.SolutionOffset;
            }
        }

        [Button("Position")]
        public void PushPieces()
        {
            PushPieces(0.1f);
        }

        /// <summary>
        /// Moves each piece away from the puzzle's local origin by distance and clears its
        /// rotation. A piece exactly at the origin has a zero normalized vector, so it does not
        /// move.
        /// </summary>
        public void PushPieces(float distance)
        {
            foreach (JigsawPuzzlePiece piece in _pieces)
            {
                piece.transform.localPosition += piece.transform.localPosition.normalized * distance;
                piece.transform.localRotation = Quaternion.identity;
            }
        }

        [Button("Position")]
        public void MixPieces()
        {
            // Each index swaps position with a different, randomly chosen index, and a later
            // iteration may move that piece again. Once any pieces exist there must be at least
            // two, because with one piece Random.Range(0, 1) can only return the same index.
            for (int i = 0; i < _pieces.Length; i++)
            {
                int index = i;
                while (index == i)
                {
                    index = Random.Range(0, _pieces.Length);
                }

                Vector3 previousPosition = _pieces[i].transform.localPosition;
                _pieces[i].transform.localPosition = _pieces[index].transform.localPosition;
                _pieces[index].transform.localPosition = previousPosition;
            }
        }

        [Button("Rotation")]
        private void ResetRotations()
        {
            foreach (JigsawPuzzlePiece piece in _pieces)
            {
                piece.transform.localEulerAngles = Vector3.zero;
            }
        }

        [Button("Rotation")]
        public void RotatePieces()
        {
            // amt is the number of whole increments in a full turn. An increment of 90 gives 4,
            // and because the integer Random.Range excludes its upper bound, z becomes 0, 90, 180
            // or 270. The int cast drops fractions, so an increment of 70 gives 5 steps, up to
            // 280.
            int amt = (int) (360f / rotationIncrement);
            foreach (JigsawPuzzlePiece piece in _pieces)
            {
                int randomNum = Random.Range(0, amt);
                piece.transform.SetLocalEulerAngles(z: randomNum * rotationIncrement);
            }
        }

        public void OnPieceConnected(JigsawPuzzlePiece piece)
        {
            // The target is the piece's solution offset minus its parent's, which is its solved
            // place expressed in the parent's local space. Rotation eases back to identity over
            // the same 0.3 seconds.
            piece.TweenLocalPosition(piece.transform.localPosition, piece.SolutionOffset - piece.Parent.SolutionOffset, 0.3f, Easing.Type.SineOut);
            piece.TweenLocalRotation(piece.transform.localRotation, Quaternion.identity, 0.3f, Easing.Type.SineOut);
        }

        #endregion
    }
}
