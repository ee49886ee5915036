namespace Puzzles.Jigsaw
{
	public class FloatingPieceBehaviour : AbstractMonoBehaviour
	{
		private JigsawPuzzlePiece _piece;

		// Use this for initialization
		protected override void Awake()
		{
			base.Awake();
			_piece = GetComponent<JigsawPuzzlePiece>();
		}

		protected override void Start()
		{
			base.Start();
			_piece.OnPieceMerge += OnPieceMerge;
			_piece.overrideSnapToPosition.enabled = true;
		}

		private void OnPieceMerge(JigsawPuzzlePiece parent, JigsawPuzzlePiece child)
		{
			// Check if there is one other child of parent that doesn't have floating enabled
			bool isValid = false;
			foreach (JigsawPuzzlePiece childPiece in parent.GetComponentsInChildren<JigsawPuzzlePiece>())
			{
				if (childPiece == _piece)
				{
					continue;
				}

				if (!childPiece.overrideSnapToPosition.enabled)
				{
					isValid = true;
					break;
				}
			}

			if (!isValid)
			{
				return;
			}

			// Disable floating on all children
			foreach (JigsawPuzzlePiece childPiece in parent.GetComponentsInChildren<JigsawPuzzlePiece>())
			{
				childPiece.overrideSnapToPosition.enabled = false;
			}
		}
	}
}
