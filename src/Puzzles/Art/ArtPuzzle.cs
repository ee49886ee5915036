/*
 * A puzzle solved once every piece of every swatch is placed. Awake sets each swatch up with this
 * puzzle and the mirroring flag and keeps its input off; OnPuzzleStart then switches input on for
 * each piece, and OnPuzzleComplete hides the swatches. The region, its optional 2D collider and
 * the piece containers are exposed for pieces and swatches to use.
 */
using UnityEngine;

namespace Puzzles.Art
{
	public class ArtPuzzle : AbstractPuzzle
	{
		[SerializeField]
		private ArtPuzzleSwatch[] _swatches;

		[SerializeField]
		private bool _mirroring;

		[SerializeField]
		private float _scaleOffset = 1f;

		[Header("Containers")]
		[SerializeField]
		private RectTransform _region;

		[SerializeField]
		private Transform _pieceContainer;

		[SerializeField]
		private Transform _pieceContainerLeft;

		[SerializeField]
		private Transform _pieceContainerRight;

		[SerializeField]
		private Transform _draggingPieceContainer;

		[SerializeField]
		private Transform _draggingPieceContainerLeft;

		[SerializeField]
		private Transform _draggingPieceContainerRight;

		public bool Mirroring => _mirroring;
		public float ScaleOffset => _scaleOffset;
		public RectTransform Region => _region;
		public Transform PieceContainer => _pieceContainer;
		public Transform PieceContainerLeft => _pieceContainerLeft;
		public Transform PieceContainerRight => _pieceContainerRight;
		public Transform DraggingPieceContainer => _draggingPieceContainer;
		public Transform DraggingPieceContainerLeft => _draggingPieceContainerLeft;
		public Transform DraggingPieceContainerRight => _draggingPieceContainerRight;

		// The region's own shape, when it has one, limits where a piece counts as placed
		public Collider2D Collider { get; private set; }

		public override bool IsSolved
		{
			get
			{
				// Swatches with no pieces add no condition, so a puzzle with no pieces at all
				// reads as solved.
				foreach (ArtPuzzleSwatch swatch in _swatches)
				{
					foreach (ArtPuzzlePiece piece in swatch.Pieces)
					{
						if (!piece.IsPlaced) return false;
					}
				}

				return true;
			}
		}

		protected override void Awake()
		{
			base.Awake();

			// Null when the region carries no Collider2D.
			Collider = _region.GetComponent<Collider2D>();

			foreach (ArtPuzzleSwatch swatch in _swatches)
			{
				swatch.Setup(this, _mirroring);
				// Input stays off from Awake until the puzzle starts.
				swatch.DisableInput();
			}
		}

		protected override void OnPuzzleStart()
		{
			foreach (ArtPuzzleSwatch swatch in _swatches)
			{
				foreach (ArtPuzzlePiece piece in swatch.Pieces)
				{
					// Each piece is switched on directly, which also makes its graphics raycast
					// targets again.
					piece.InputEnabled = true;
				}
			}
		}

		protected override void OnPuzzleComplete()
		{
			foreach (ArtPuzzleSwatch swatch in _swatches)
			{
				// Hiding is left to each swatch.
				swatch.Hide();
			}
		}
	}
}
