/*
 * Runs a tile-swap puzzle: pieces are shuffled out of their solved slots, and the player swaps two
 * at a time by tapping both or by dropping one onto another. Awake copies the panel material,
 * creates the outer border and hands this puzzle to each piece. Start shuffles until no layout is
 * solved and no neighbours keep their solved offset, then starts everything fully transparent. A
 * selection list swaps the target positions of two pieces once it holds both. One alpha value
 * drives the border, the piece outlines and the material.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Puzzles.Swapping
{
	[RequireComponent (typeof(MeshImageSlicer))]
	public class SwappingPuzzle : AbstractPuzzle
	{
		#region Properties

		/// <summary>
		/// Pieces read this so that taps are ignored while any piece is under a finger.
		/// </summary>
		public bool IsDraggingAnyPiece
		{
			get
			{
				foreach (SwappingPuzzlePiece piece in _pieces)
				{
					if (piece.IsDragging)
						return true;
				}

				return false;
			}
		}

		public Material PuzzleMaterial
		{
			get
			{
				return _material;
			}
		}

		public float PieceOutlineThickness
		{
			get
			{
				return _pieceOutlineThickness;
			}
			set
			{
				// The setter pushes the new value to every piece border at once.
				_pieceOutlineThickness = value;
				UpdatePieceOutlineThickness();
			}
		}

		public Color PieceOutlineColor
		{
			get
			{
				return _pieceOutlineColor;
			}
			set
			{
				_pieceOutlineColor = value;
				UpdatePieceOutlineColor();
			}
		}

		public override bool IsSolved
		{
			get
			{
				// Solved only when each piece sits within solvedDistanceThresshold of its start
				// slot.
				foreach (SwappingPuzzlePiece piece in _pieces)
				{
					if (!piece.IsSolved) return false;
				}
				return true;
			}
		}

		#endregion

		#region Inspector variables

		// Puzzle properties
		[Header ("Swapping Puzzle Properties")]
		public bool			lockSolved						= true;
		public float		solvedDistanceThresshold		= 0.001f;
		public float		pieceMoveSpeed					= 8f;

		// Drag/select properties
		[Header ("Selection Animation")]
		public float		selectionHoverDistance			= -0.1f;
		public float		selectionHoverDistanceThresshold= 0.04f;
		public float		selectionInfluenceSpeed			= 8f;
		public float		selectionScale					= 0.9f;
		public float		selectionRotation				= 15.0f;
		public float		selectionRotationTime			= 0.5f;

		[Header ("Puzzle Outline")]
		[SerializeField] private float _puzzleOutlineThickness = 0.0045f;
		[SerializeField] private Color _puzzleOutlineColor = Color.black;

		[Header ("Piece Outlines")]
		[SerializeField] private bool _pieceOutlinesEnabled = true;
		[SerializeField] private float _pieceOutlineThickness = 0.0045f;
		[SerializeField] private Color _pieceOutlineColor = new Color(0f, 0f, 0f, 0.5f);

		[Header ("Drop Indicator")]
		/// <summary>
		/// Describes how strong the target material flash is when a puzzle piece is dragged over
		/// it, indicating that the player is currently in the process of switching these two
		/// puzzle pieces.
		/// </summary>
		public float		dropIndicatorFadeValue			= 0.5f;

		#endregion

		#region Members

		#region Constants

		private const float SHOW_TIME	= 1f;
		private const float HIDE_TIME	= 1f;

		#endregion

		private Material _material;
		private LineBorder _puzzleBorder;
		/// <summary>
		/// The configured outline alpha is kept separately so SetAlpha can scale it. With 0.5
		/// stored, SetAlpha(0.5f) gives 0.25 every time instead of compounding.
		/// </summary>
		private float _pieceOutlineAlpha;

		[SerializeField, HideInInspector]
		private SwappingPuzzlePiece[] _pieces;

		public Material panelMaterial;

		private List<SwappingPuzzlePiece> _selection;

		#endregion

		#region Methods

		#region MonoBehaviours

		protected override void Awake()
		{
			base.Awake();

			// Create the puzzle border
			_puzzleBorder = LineBorder.Create(new Vector2(1f, 1f), _puzzleOutlineThickness, _puzzleOutlineColor);
			_puzzleBorder.transform.SetParent(transform, false);
			_puzzleBorder.transform.SetLocalPosition(z:-0.1f);

			// Instantiate the material
			_material = new Material(panelMaterial);

			// Cache the configured piece outline alpha
			_pieceOutlineAlpha = _pieceOutlineColor.a;

			// Create the selection list
			_selection = new List<SwappingPuzzlePiece>();

			// Initialize all pieces
			foreach (SwappingPuzzlePiece piece in _pieces)
			{
				piece.PreInit(this);
				piece.OnSelectEvent += OnPieceSelected;
			}
		}

		protected override void Start ()
		{
			base.Start();

			_material.SetColor("_Color", Camera.main.backgroundColor);

			MixPieces();
			
			// Force initialize puzzle pieces
			foreach (SwappingPuzzlePiece piece in _pieces)
			{
				// Targets are read again from the shuffled transforms.
				piece.SetPosition(this);
			}
			
			// Shuffles again until the layout is unsolved and no neighbours sit side by side as
			// they do in the picture.
			while (IsSolved || !HasUniqueNeighbours())
			{
				Debug.LogWarning("[SwappingPuzzle] " + gameObject.name + " puzzle is still solved or has neighbours after being mixed. Re-mixing");
				MixPieces();
			}

			UpdatePieceOutlineThickness();
			UpdatePieceOutlineColor();

			// Set initial alpha to zero
			SetAlpha(0f);

			// Event listening
			TouchInputManager.Instance.OnDragBeginEvent += OnDragBegin;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Destroy(_material);

			if (TouchInputManager.Instance != null)
			{
				TouchInputManager.Instance.OnDragBeginEvent -= OnDragBegin;
			}
		}

		private void OnDragBegin(TouchInfo touch)
		{
			// If the touch isn't targeting one of the selected pieces, clear the selection
			foreach (SwappingPuzzlePiece piece in _selection)
			{
				// Dragging a piece that is already selected keeps the selection; a drag on
				// anything else clears it.
				if (touch.target == piece.gameObject)
					return;
			}

			_selection.Clear();
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			// A solved puzzle stays non-interactive after being enabled again.
			if (IsSolved) return;

			foreach (SwappingPuzzlePiece piece in _pieces)
			{
				piece.SetInteractionEnabled(true);
			}
		}
		
		protected override void OnDisable()
		{
			// Disable interactivity for all pieces
			foreach (SwappingPuzzlePiece piece in _pieces)
			{
				piece.SetInteractionEnabled(false);
			}
		}

		#endregion

		protected override void OnPuzzleShow()
		{
			base.OnPuzzleShow();

			StartCoroutine(show_cr());
		}

		protected override void OnPuzzleHide()
		{
			base.OnPuzzleHide();

			SetAlpha(0f);
		}

		protected override void OnPuzzleComplete()
		{
			base.OnPuzzleComplete();

			// Disable interactivity for all pieces
			foreach (SwappingPuzzlePiece piece in _pieces)
			{
				piece.SetInteractionEnabled(false);
			}

			StartCoroutine(fadeOutlines_cr());
		}

		private void UpdatePieceOutlineThickness()
		{
			foreach (SwappingPuzzlePiece piece in _pieces)
			{
				piece.UpdateBorderThickness();
			}
		}

		private void UpdatePieceOutlineColor()
		{
			foreach (SwappingPuzzlePiece piece in _pieces)
			{
				piece.UpdateBorderColor();
			}
		}

		private void SetAlpha(float alpha)
		{
			Color border = _puzzleBorder.Color;
			border.a = alpha;
			_puzzleBorder.Color = border;

			border = PieceOutlineColor;
			border.a = alpha * _pieceOutlineAlpha;
			// Goes through the property setter so every piece border gets the new colour.
			PieceOutlineColor = border;

			_material.SetFloat("_Alpha", alpha);
		}

		public bool IsPuzzleSelected(SwappingPuzzlePiece piece)
		{
			return _selection.Contains(piece);
		}

		#region Event Handling

		private void OnPieceSelected(SwappingPuzzlePiece piece)
		{
			// Add piece to selection, or remove it if it's already in the selection
			if (_selection.Contains(piece))
				_selection.Remove(piece);
			else
				_selection.Add(piece);

			// Swap positions of the two pieces when two pieces are selected
			if (_selection.Count > 1)
			{
				// Get positions
				Vector2 p1 = _selection[0].Position;
				Vector2 p2 = _selection[1].Position;

				// Swap them
				_selection[0].Position = p2;
				_selection[1].Position = p1;

				_selection.Clear();
			}
		}

		#endregion

		private void MixPieces()
		{
			for (int i = 0; i < _pieces.Length; i++)
			{
				// A Fisher–Yates shuffle: integer Random.Range excludes the upper bound, so j
				// falls in [i, Length), and j == i leaves the piece where it is.
				int j = Random.Range(i, _pieces.Length);

				// Cache position
				Vector3 cache = _pieces[i].transform.localPosition;

				// Switch positions
				_pieces[i].transform.localPosition = _pieces[j].transform.localPosition;
				_pieces[j].transform.localPosition = cache;

				// Both targets are captured again so the pieces don't slide back to their old
				// slots.
				_pieces[i].SetPosition(this);
				_pieces[j].SetPosition(this);
			}
		}

		private bool HasUniqueNeighbours()
		{
			foreach (SwappingPuzzlePiece piece in _pieces)
			{
				// Go over all neighbours
				foreach (GameObject neighbourGO in piece.GetComponent<ImageSlicerMetadata>().Neighbors)
				{
					SwappingPuzzlePiece neighbour = neighbourGO.GetComponent<SwappingPuzzlePiece>();
					// If the current offset between a piece and a neighbour equals their solved
					// offset, the two still look joined. For example, starts at (0,0) and (1,0)
					// give -1 in x; positions (2,1) and (3,1) give the same, so the layout is
					// rejected.
					Vector2 neighbourOffset = piece.StartPosition - neighbour.StartPosition;
					Vector2 pieceOffset = piece.Position - neighbour.Position;

					if (Mathf.Approximately(pieceOffset.x, neighbourOffset.x) && Mathf.Approximately(pieceOffset.y, neighbourOffset.y))
					{
						return false;
					}
				}
			}

			return true;
		}

		#region Coroutines

		private IEnumerator show_cr()
		{
			// Fades everything from 0 to 1 over SHOW_TIME through SetAlpha.
			yield return TweenValue(0f, 1f, SHOW_TIME, Easing.Type.Linear, SetAlpha);
		}

		private IEnumerator fadeOutlines_cr()
		{
			// The fade starts from the current outline colour, so any alpha set earlier by
			// SetAlpha becomes its starting point.
			Color startColor = _pieceOutlineColor;
			Color endColor = startColor;
			endColor.a = 0f;

			// The outlines hold for half a second, then lose all alpha over one second.
			yield return WaitForSeconds(0.5f);

			yield return TweenValue(0f, 1f, 1f, Easing.Type.Linear, delegate(float value) {
				PieceOutlineColor = Color.Lerp(startColor, endColor, value);
			});

		}

		#endregion

		#endregion
	}
}
