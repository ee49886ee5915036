/*
 * A two-stage panel. First, the shelf stage is complete once the bottom shelf holds items and
 * every item is shelved. When OnPanelComplete runs, the box stage begins: the polaroid is drawn on
 * top, the bottom shelf is hidden, the flaps take input and hints are set up. One second after the
 * box puzzle completes, the navigation button appears.
 */
using Levels.Minigames.Shelf;
using Levels.Moving;
using Puzzles.Box;
using UnityEngine;

namespace Levels.End
{
	public class EndLevelPanelBox : AbstractMovingLevelItemPanel
	{
		[Header("Shelf minigame")]
		[SerializeField] private ShelfMinigame                    _shelfTop;
		[SerializeField] private ShelfMinigame                    _shelfBottom;
		[SerializeField] private ShelfMinigameItem                _polaroid;
		
		[Header("Box Minigame")]
		[SerializeField] private BoxPuzzle     _boxPuzzle;
		[SerializeField] private BoxPuzzleFlap _flapLeft;
		[SerializeField] private BoxPuzzleFlap _flapRight;

		[Space(10)]
		[SerializeField] private TouchHint _hintLeft;
		[SerializeField] private TouchHint _hintRight;
		
		[Header("Navigation")]
		[SerializeField] private NavButton _navButton;

		/// <summary>
		/// Exposes the content node held by the base class.
		/// </summary>
		public ContentNode ContentNode
		{
			get { return _contentNode; }
		}
		
		protected override void Start()
		{
			base.Start();
			
			// The flaps stay locked until the shelf stage is done.
			_flapLeft.DisableInput();
			_flapRight.DisableInput();

			// Hooked once here; OnBoxPuzzleComplete only starts the delayed button reveal.
			_boxPuzzle.OnPuzzleCompleteEvent += OnBoxPuzzleComplete;
		}
		
		protected override void CheckComplete()
		{
			base.CheckComplete();
			// ItemCount > 0 stops an empty bottom shelf from counting as done, even when
			// AllItemsAreShelved is true.
			if (_shelfBottom.ItemCount > 0 && AllItemsAreShelved)
			{
				CompletePanel();
			}
		}
		
		protected override void OnPanelComplete()
		{
			// The base handler runs first, before the box stage is set up.
			base.OnPanelComplete();
			
			Debug.LogWarning("Panel complete!");
			
			// Set polaroid top layer
			_polaroid.GetComponentInChildren<SpriteRenderer>().sortingOrder = 125;
			
			// Disable shelf bottom
			_shelfBottom.gameObject.SetActive(false);
			
			// Enable flap touches
			_flapLeft.EnableInput();
			_flapRight.EnableInput();
			
			// Set up hints
			_boxPuzzle.SetupHints(_hintLeft, _hintRight, 0.4f);
		}

		private void OnBoxPuzzleComplete(AbstractPuzzle puzzle)
		{
			StartCoroutine(coroutine_FadeIn());
		}
		
		private System.Collections.IEnumerator coroutine_FadeIn()
		{
			// A one-second pause before the navigation button is shown.
			yield return WaitForSeconds(1.0f);
			_navButton.SetState(NavButtonState.Visible);
		}
	}
}
