/*
 * Swaps from _firstFrame to _secondFrame when the assigned jigsaw completes.
 */
using UnityEngine;

namespace Levels.Bubbles
{
	public class BubblesLevelSpriteChangeBehaviour : AbstractMonoBehaviour
	{
		[SerializeField] private SpriteRenderer _firstFrame;
		[SerializeField] private SpriteRenderer _secondFrame;
		[SerializeField] private Puzzles.Jigsaw.JigsawPuzzle _puzzle;

		protected override void Awake()
		{
			base.Awake();
			// Subscribes in Awake, so _puzzle must be assigned in the inspector.
			_puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
			_secondFrame.enabled = false;
		}

		private void OnPuzzleComplete(AbstractPuzzle puzzle)
		{
			_firstFrame.enabled = false;
			_secondFrame.enabled = true;
		}
	}
}
