/*
 * Manages a tray of ten draggable art puzzle pieces cloned from a template. Setup must come first:
 * it records the swatch's x scale, links the owning ArtPuzzle, generates the pieces (optionally
 * with mirror twins), and hides the template. The swatch reads the puzzle's region, collider and
 * containers through that link. When a piece is touched it is reparented into a dragging
 * container. On release its rect is tested against the puzzle region: on a hit it moves into the
 * placed container and OnPieceAddedEvent is raised, otherwise it returns to the tray and
 * OnPieceRemovedEvent is raised, with haptic feedback on both paths.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using System.Collections;

namespace Puzzles.Art
{
	public class ArtPuzzleSwatch : AbstractMonoBehaviour
	{



		/// <summary>
		/// GeneratePieces uses the literal 10 rather than this constant, so the two must stay
		/// equal.
		/// </summary>
		public const int PIECE_COUNT = 10;
		private const float GOLDEN_RATIO_CONJUGATE = 0.618033988749895f;
		private const string COLOR_0_PROPERTY = "_Base0";
		private const string COLOR_1_PROPERTY = "_Base1";
		private const float SATURATION_MIN = 0.7f;
		private const float SATURATION_MAX = 1.0f;
		private const float LUMINESCENCE_MIN = 0.7f;
		private const float LUMINESCENCE_MAX = 1.0f;
		[SerializeField]
		private float _sizeUpValue = 1.5f;
		/// <summary>
		/// Stays 1 until Setup copies the swatch's x scale into it.
		/// </summary>
		private float _swatchScale = 1;
		public float ScaleOffset
		{
			get
			{
				return this._puzzle.ScaleOffset;
			}
		}
		public float SizeUpValue
		{
			get
			{
				// For example, 1.5 with a swatch x scale of 0.8 gives 1.2.
				return this._sizeUpValue * this._swatchScale;
			}
		}

		[SerializeField]
		private ArtPuzzlePiece _pieceTemplate;

		private ArtPuzzlePiece[] _pieces;

		private ArtPuzzle _puzzle;
		
	    public ArtPuzzlePiece.PieceAction OnPieceAddedEvent;
	    public ArtPuzzlePiece.PieceAction OnPieceRemovedEvent;
	    public ArtPuzzlePiece.PieceAction OnPiecePickedUpEvent;

		public Vector3 PuzzlePosition
		{
			get
			{
				return _puzzle.Region.position;
			}
		}

		public Transform PieceContainerLeft
		{
			get
			{
				return this._puzzle.PieceContainerLeft;
			}
		}
		public Transform PieceContainerRight
		{
			get
			{
				return this._puzzle.PieceContainerRight;
			}
		}
		public Transform DraggingPieceContainerLeft
		{
			get
			{
				return this._puzzle.DraggingPieceContainerLeft;
			}
		}
		public Transform DraggingPieceContainerRight
		{
			get
			{
				return this._puzzle.DraggingPieceContainerRight;
			}
		}


	    public ArtPuzzlePiece PieceTemplate { get { return _pieceTemplate; } }
		public ArtPuzzlePiece[] Pieces
		{
			get
			{
				return this._pieces;
			}
		}

		public void Setup(ArtPuzzle puzzle, bool mirroring)
		{
			// Only the x axis is read; SizeUpValue multiplies by it.
			this._swatchScale = this.transform.localScale.x;
			this._puzzle = puzzle;
			this.GeneratePieces(mirroring);
			// Hidden only after cloning, because Instantiate copies the active state and the
			// clones need to start active.
			this._pieceTemplate.gameObject.SetActive(false);
		}

		public void DisableInput()
		{
			// Needs Setup to have run, since _pieces is created only by GeneratePieces.
			foreach (ArtPuzzlePiece piece in this._pieces)
			{
				piece.InputEnabled = false;
			}
		}

        public void Hide()
        {
            DisableInput();
        }

        private void GeneratePieces(bool mirroring)
		{
			this._pieces = new ArtPuzzlePiece[10];
			for (int i = 0; i < 10; i++)
			{
				this._pieces[i] = (UnityEngine.Object.Instantiate(this._pieceTemplate, base.transform));
				this._pieces[i].name = "[PIECE " + i + "]";
				// The swatch handles every drag start and drop for its pieces through these two
				// handlers.
				this._pieces[i].OnTouchBeginEvent += new ArtPuzzlePiece.PieceAction(this.OnPieceTouchBegin);
				this._pieces[i].OnTouchEndEvent += new ArtPuzzlePiece.PieceAction(this.OnPieceTouchEnd);
				this._pieces[i].Swatch = this;
				if (mirroring)
				{
					// OnPieceTouchBegin and OnPieceTouchEnd read MirrorPiece whenever the puzzle's
					// Mirroring is on, so the flag passed here must match it.
					this._pieces[i].GenerateMirrorPiece();
				}
			}
		}

		private void OnPieceTouchBegin(ArtPuzzlePiece piece)
		{
		    if (_puzzle.Mirroring)
		    {
		        // In mirror mode the piece goes to the dragging container on its own side and its
		        // twin to the opposite side.
		        piece.transform.SetParent(piece.IsOnLeft ? _puzzle.DraggingPieceContainerLeft : _puzzle.DraggingPieceContainerRight);
                piece.MirrorPiece.SetParent(piece.IsOnLeft ? _puzzle.DraggingPieceContainerRight : _puzzle.DraggingPieceContainerLeft);

                // Moving both to last sibling draws them above the other UI children while
                // dragged.
                piece.transform.SetAsLastSibling();
                piece.MirrorPiece.SetAsLastSibling();
            }
            else
            {
                piece.transform.SetParent(_puzzle.DraggingPieceContainer);
                piece.transform.SetAsLastSibling();
            }

			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactHeavy);

		    if (OnPiecePickedUpEvent != null)
		    {
		        OnPiecePickedUpEvent(piece);
		    }
		}

		private void OnPieceTouchEnd(ArtPuzzlePiece piece)
		{
			// Decides placement only from overlap with the puzzle region at the moment of release.
			if (RectOverlaps(this._puzzle.Region, piece.RectTransform))
			{
			    if (_puzzle.Mirroring)
			    {
			        piece.transform.SetParent(piece.IsOnLeft ? _puzzle.PieceContainerLeft : _puzzle.PieceContainerRight);
			        piece.MirrorPiece.SetParent(piece.IsOnLeft ? _puzzle.PieceContainerRight : _puzzle.PieceContainerLeft);

			        piece.transform.SetAsLastSibling();
			        piece.MirrorPiece.SetAsLastSibling();
			    }
			    else
			    {
			        piece.transform.SetParent(_puzzle.PieceContainer);
			        piece.transform.SetAsLastSibling();
			    }

			    if (OnPieceAddedEvent != null)
			    {
			        OnPieceAddedEvent(piece);
			    }

			    // Set after the event is raised, so handlers still see the previous IsPlaced
			    // value.
			    piece.IsPlaced = true;
			}
			else
			{
				// A miss puts the piece back under the swatch and sends it to the tray.
				piece.transform.SetParent(base.transform);
				piece.transform.SetAsLastSibling();
				piece.ReturnToTray();

			    if (OnPieceRemovedEvent != null)
			    {
			        OnPieceRemovedEvent(piece);
			    }
			    // As with placement, handlers of OnPieceRemovedEvent see IsPlaced before this
			    // change.
			    piece.IsPlaced = false;
            }

			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
        }

		/// <summary>
		/// Compares axis-aligned world bounds. GetWorldCorners yields bottom-left, top-left,
		/// top-right, bottom-right, so corners 0 and 2 give each Rect's origin and size. When the
		/// puzzle has a collider, Physics2D.OverlapArea over rect2's top-left and bottom-right must
		/// also return exactly that collider; any other collider returned there fails the test.
		/// </summary>
		private bool RectOverlaps(RectTransform rect1, RectTransform rect2)
		{
			Vector3[] corners1 = new Vector3[4];
			Vector3[] corners2 = new Vector3[4];

            float rect2Roll = rect2.eulerAngles.z;
            // Temporarily removes rect2's roll so its corners form an unrotated box; the roll is
            // restored right after the corners are read.
            rect2.SetEulerAngles(z: 0);

			rect1.GetWorldCorners(corners1);
		    rect2.GetWorldCorners(corners2);

            rect2.SetEulerAngles(default(float?), default(float?), rect2Roll);
            Rect rect1Bounds = new Rect(corners1[0], corners1[2] - corners1[0]);
			Rect rect2Bounds = new Rect(corners2[0], corners2[2] - corners2[0]);

		    // These lines are visible only in the Scene view and last 1 s.
		    Debug.DrawLine(corners1[0], corners1[2], Color.green, 1.0f);
		    Debug.DrawLine(corners2[0], corners2[2], Color.yellow, 1.0f);

            return rect1Bounds.Overlaps(rect2Bounds) && (this._puzzle.Collider == null || Physics2D.OverlapArea(corners2[3], corners2[1]) == this._puzzle.Collider);
		}

		/// <summary>
		/// Adds a CanvasGroup, deactivates every found piece after the first, then over 0.5 s
		/// slides the swatch down 64 units on a QuadOut curve while alpha falls linearly.
		/// </summary>
		private IEnumerator coroutine_Hide()
		{
			CanvasGroup canvasGroup = gameObject.AddComponent<CanvasGroup>();
			Vector3 startPosition = this.transform.localPosition;
			Vector3 endPosition = startPosition + Vector3.down * 64;
			float startTime = Time.time;
			float endTime = startTime + 0.5f;
			ArtPuzzlePiece[] pieces = GetComponentsInChildren<ArtPuzzlePiece>();
			for (int i = 0; i < pieces.Length; i++)
			{
				ArtPuzzlePiece piece = pieces[i];
				if (i > 0)
				{
					piece.gameObject.SetActive(false);
				}
			}
			while (Time.time < endTime)
			{
				float progress = Mathf.InverseLerp(startTime, endTime, Time.time);
				float t = Easing.Ease(Easing.Type.QuadOut, 0, 1, progress);
				this.transform.localPosition = Vector3.Lerp(startPosition, endPosition, t);
				canvasGroup.alpha = 1 - progress;
				yield return null;
			}
			// Sets the end values exactly, because the last frame of the loop can stop short of
			// them.
			this.transform.localPosition = endPosition;
			canvasGroup.alpha = 0;
		}

	


	


	}
}
