/*
 * Runs a photo-board panel. At Start each photo is made invisible and its dot inactive. After the
 * node starts and 0.5s pass, the dots pop in one at a time with a pin sound. Expanding a photo
 * brings it to the front, shows it and locks the others. Dismissing one unlocks all photos and
 * checks whether every photo is solved; if so, input and raycasts are disabled and OnPanelComplete
 * is raised.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Puzzles.Photo;

namespace Levels.End
{
	public class EndLevelPanelPolaroids : AbstractMonoBehaviour
	{
		[SerializeField] private PhotoPuzzle[] _puzzles;
		[SerializeField] private FMODUnity.StudioEventEmitter _sfxPin;
		
		public System.Action OnPanelComplete;
		
		private bool _isComplete;

		private ContentNode _contentNode;
		
		protected override void Start()
		{
			base.Start();

			foreach (var puzzle in _puzzles)
			{
				puzzle.OnPhotoExpandedEvent  += OnPhotoExpanded;
				puzzle.OnPhotoDismissedEvent += OnPhotoDismissed;

				puzzle.CanvasGroup.alpha = 0;
				puzzle.Dot.gameObject.SetActive(false);
			}

			_contentNode = GetComponent<ContentNode>();
			_contentNode.OnStartEvent += OnPanelStart;
		}

		private void OnPanelStart()
		{
			StartCoroutine(coroutine_ShowDots());
		}
		
		private void OnPhotoExpanded(PhotoPuzzle puzzle)
		{
			// Sort to front
			puzzle.transform.SetSiblingIndex(puzzle.transform.parent.childCount-1);

			puzzle.CanvasGroup.alpha = 1;
			
			// Disable input on others
			foreach (var other in _puzzles)
			{
				// Only one photo can be handled at a time.
				if (other != puzzle) other.InputEnabled = false;
			}
		}
		
		private void OnPhotoDismissed(PhotoPuzzle puzzle)
		{
			// Enable input
			foreach (var other in _puzzles)
			{
				// Unlocks every photo, including the one just dismissed.
				other.InputEnabled = true;
			}

			CheckForLevelComplete();
		}

		private void CheckForLevelComplete()
		{
			foreach (var puzzle in _puzzles)
			{
				// Any unsolved photo ends the check.
				if (!puzzle.IsSolved) return;
			}

			foreach (var puzzle in _puzzles)
			{
				puzzle.InputEnabled = false;
				// GetComponentInChildren also searches the photo's own object.
				puzzle.GetComponentInChildren<CanvasGroup>().blocksRaycasts = false;
			}

			_isComplete = true;

			if (OnPanelComplete != null) OnPanelComplete();
		}

		private IEnumerator coroutine_ShowDots()
		{
			yield return new WaitForSeconds(0.5f);
			
			foreach (var puzzle in _puzzles)
			{
				puzzle.Dot.gameObject.SetActive(true);
				
				var dotSize = puzzle.Dot.transform.localScale;
				_sfxPin.Play();
				// Yielding on each tween makes the dots appear one after another, 0.5s apiece.
				yield return Easing.TweenScale(puzzle.Dot.transform, Vector3.zero, dotSize, 0.5f, Easing.Type.BackOut);
			}
		}
	}
}
