/*
 * Runs a turn-based jigsaw sequence in which the player's puzzles alternate with AI-solved
 * puzzles. StartActivity shows the first player puzzle. Each completed player puzzle flashes and
 * shrinks away. The camera then pans to the matching AI puzzle, which shows, solves itself and
 * hides. After that, NextPuzzle scrolls on to the next player puzzle. When no player puzzles
 * remain, the panel pans the camera back, fades its border mask, bubbles and characters, and
 * deactivates itself. _currentPuzzleIndex is the shared cursor, and it advances as soon as a
 * puzzle is shown.
 */
using System;
using System.Collections;
using Puzzles;
using Puzzles.AIJigsaw;
using Puzzles.Jigsaw;
using UnityEngine;

namespace Levels.Fight
{
	public class FightLevelPanelPhaseOne : AbstractMonoBehaviour
	{
		//----Members------------------------------------------------------------

		public Action OnPanelCompleteEvent;

		[Header("References")]
		[SerializeField] private JigsawPuzzle[] _puzzles;
		/// <summary>
		/// AI puzzles are paired with _puzzles by index; the one after player puzzle i is
		/// _hisPuzzles[i].
		/// </summary>
		[SerializeField] private AIJigsawPuzzle[] _hisPuzzles;
		[SerializeField] private CameraRegionComponent _cameraRegion;
		[SerializeField] private FightLevelBubblePool _bubblePool;
		[SerializeField] private ContentScroller _input;
		[SerializeField] private FightLevelCharacterAnimator _characerAnimator;
		[SerializeField] private CameraRegionComponent _pieceBounds;
		[SerializeField] private SpriteRenderer[] _borderPieces;
		[SerializeField] private Transform _borderMask;

		[Header("Audio")]
		[SerializeField] private FMODUnity.StudioEventEmitter _stingFlorence;
		[SerializeField] private FMODUnity.StudioEventEmitter _stingKrish;

		private Vector3 _outlineScale;
		private int _currentPuzzleIndex;
		private bool _isStarted, _isComplete;
		private ContentNode _contentNode;
		private float _finalStartPosition, _finalEndPosition;

		public ContentNode ContentNode { get { return _contentNode; } }
		public CameraRegion CameraRegion { get { return _cameraRegion.region; } }
		/// <summary>
		/// Camera x relative to the panel's own x.
		/// </summary>
		private float _cameraPosition { get { return LevelCamera.Instance.transform.position.x - transform.position.x; } }

		//----Unity Methods------------------------------------------------------

		protected override void Start()
		{
			base.Start();
			// Every player puzzle starts hidden and unbounded; coroutine_ShowPuzzle activates it
			// and turns the bounds on later.
			for (int i = 0; i < _puzzles.Length; i++)
			{
				JigsawPuzzle puzzle = _puzzles[i];
				puzzle.OnPuzzleCompleteEvent += this.OnPuzzleComplete;
				puzzle.gameObject.SetActive(false);
				puzzle.limitPiecesToBounds = false;

				foreach (JigsawPuzzlePiece piece in puzzle.Pieces)
					piece.OnPieceSolve += this.OnPuzzlePieceSolved;
			}
			_contentNode = GetComponent<ContentNode>();
			// Horizontal positions of the last player puzzle and the last AI puzzle, cached at
			// start-up.
			_finalStartPosition = _puzzles[_puzzles.Length - 1].transform.position.x;
			_finalEndPosition = _hisPuzzles[_hisPuzzles.Length - 1].transform.position.x;
		}

		//----Public Methods-----------------------------------------------------

		private const string FLASH_PROPERTY = "_FlashValue";
		private const float BACKGROUND_COLOR_SMOOTHING = 5f;

		public void StartActivity()
		{
			// The guard keeps repeat calls from starting the sequence twice, but the mask
			// reparenting and StartNode below still run on every call.
			if (!_isStarted)
			{
				_isStarted = true;

				// Mouse Cursor
				CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.Fight_FlorenceHandColour);

				NextPuzzle();
			}

			MonoBehaviourExtensions.RunDelayed(this, () =>
			{
				// After one second the border mask follows the camera; OnPanelComplete moves it
				// back under the panel.
				_borderMask.SetParent(LevelCamera.Instance.transform);
			}, 1f);

			if (_contentNode != null)
				_contentNode.StartNode();
		}

		//----Private Methods----------------------------------------------------

		private void NextPuzzle()
		{
			if (_currentPuzzleIndex < _puzzles.Length)
			{
				JigsawPuzzle puzzle = _puzzles[_currentPuzzleIndex];

				// startup newest puzzle
				StartCoroutine(coroutine_ShowPuzzle(puzzle, _currentPuzzleIndex == 0));

				// setup jigsaw input
				CameraRegion region = new CameraRegion(_input.StartRegion);
				// A new region built from the scroller's start region, moved to the puzzle's x,
				// becomes the scroll target, so ShowPuzzle's wait on IsAtEnd ends once the camera
				// reaches this puzzle.
				region.Position = region.Position.Set(puzzle.transform.position.x);
				region.Recalculate();
				_input.EndRegion = region;

				// bubble
				_bubblePool.ShowHerSmallBubble();

				// The index now points one past the shown puzzle; coroutine_HideBubble relies on
				// this and uses _currentPuzzleIndex - 1. For example, when puzzle 0 finishes the
				// index is 1, so AI puzzle 0 plays.
				++_currentPuzzleIndex;
			}
			else
			{
				// Reached when NextPuzzle is called after the last AI round.
				OnPanelComplete();
			}
		}

		private void OnPanelComplete()
		{
			if (OnPanelCompleteEvent != null)
				OnPanelCompleteEvent();

			// undo panning
			_input.StopImmediate();
			// Eases the camera back to the panel's own position over one second.
			Easing.TweenPosition(
				LevelCamera.Instance.transform,
				LevelCamera.Instance.transform.position,
				transform.position,
				1.0f, Easing.Type.SineInOut);

			_isComplete = true;

			if (_contentNode != null)
				_contentNode.CompleteNode();

			// Mask
			StartCoroutine(coroutine_HideBorderMask());

			TimeDelayedCallback(1f, () => { 
				_characerAnimator.HideAll(true);
				_bubblePool.FadeOutAllBubbles(1f);
			});

			TimeDelayedCallback(2f, () => { 
				// The mask is reparented first, so it is deactivated together with the panel.
				_borderMask.transform.SetParent(transform);
				gameObject.SetActive(false);
			});
		}

		private IEnumerator coroutine_YankCamera()
		{
			// yank camera to his puzzle
			Vector3 dest = _hisPuzzles[Mathf.Min(_currentPuzzleIndex - 1, _hisPuzzles.Length - 1)].transform.position;
			dest = dest.Set(y: transform.position.y, z: transform.position.z);

			// The AI puzzle's position becomes the scroll start, so the next scroll runs from here
			// to the next player puzzle.
			CameraRegion region = new CameraRegion(_input.EndRegion);
			region.Position = dest;
			region.Recalculate();
			_input.StartRegion = region;

			_input.StopImmediate();
			yield return Easing.TweenPosition(
				LevelCamera.Instance.transform,
				LevelCamera.Instance.transform.position,
				dest,
				1.0f, Easing.Type.SineOut);
		}

		//----Event Handlers-----------------------------------------------------

		private void OnPuzzleComplete(AbstractPuzzle puzzle)
		{
			StartCoroutine(coroutine_HideBubble(puzzle as JigsawPuzzle));
		}

		private void OnPuzzlePieceSolved(JigsawPuzzlePiece piece)
		{
			piece.Collider.enabled = false;
		}

		//----Others-------------------------------------------------------------

		private void SetPieceBounds(JigsawPuzzle puzzle)
		{
			// The bounds region moves to the puzzle's x and keeps its own y and z.
			_pieceBounds.region.Position = new Vector3(puzzle.transform.position.x, _pieceBounds.region.Center.y, _pieceBounds.region.Center.z);
			_pieceBounds.region.Recalculate();

			// Generate bounds
			Bounds bounds = _pieceBounds.region.Bounds;
			// Pieces may move anywhere in the union of that region and the current camera view.
			bounds.Encapsulate(LevelCamera.Instance.CurrentRegion.Bounds);

			puzzle.SetPieceBounds(bounds);
		}

		private IEnumerator coroutine_HideBorderMask()
		{
			yield return Easing.TweenValue(1.0f, 0.0f, 1f, Easing.Type.Linear, (alpha) =>
			{
				foreach (SpriteRenderer sprite in _borderPieces)
				{
					Color color = sprite.color;
					color.a = alpha;
					sprite.color = color;
				}
			});

			// Sets the colour to fully transparent after the fade.
			foreach (SpriteRenderer sprite in _borderPieces)
				sprite.color = Color.clear;
		}

		private IEnumerator coroutine_HideBubble(JigsawPuzzle puzzle)
		{
			foreach (JigsawPuzzlePiece piece in puzzle.Pieces)
			{
				// Renderer.material gives each piece its own material instance, so the flash
				// tweens do not share state; they are not awaited and run alongside the shrink.
				Material material = piece.GetComponent<Renderer>().material;
				material.color = new Color(material.color.r, material.color.g, material.color.b, 1f);
				Easing.TweenValue(1f, 0, 0.7f, Easing.Type.QuadOut, t => {
					material.SetFloat(FLASH_PROPERTY, t);
				});
			}

			// play sound
			TimeDelayedCallback(0.5f, _stingFlorence.Play);

			// spawn her bubble
			TimeDelayedCallback(0.5f, () => _bubblePool.SpawnHerBubble(_currentPuzzleIndex));

			// hide the puzzle
			Vector3 scale = puzzle.transform.localScale;
			float t1 = Time.time;
			// Shrinks over 0.7 seconds with a BackIn ease, then snaps to zero, because the last
			// frame can end before t2 reaches 1.
			while (Time.time < t1 + 0.7f)
			{
				float t2 = Mathf.InverseLerp(t1, t1 + 0.7f, Time.time);
				puzzle.transform.localScale = Vector3.LerpUnclamped(scale, Vector3.zero, Easing.Ease(Easing.Type.BackIn, 0f, 1f, t2));
				yield return null;
			}
			puzzle.transform.localScale = Vector3.zero;

			yield return new WaitForSeconds(0.5f);

			yield return coroutine_YankCamera();

			// show krishs bubble
			_bubblePool.ShowHisSmallBubble();

			// show, solve and hide krish puzzle
			yield return StartCoroutine(_hisPuzzles[_currentPuzzleIndex - 1].coroutine_Show());
			yield return StartCoroutine(_hisPuzzles[_currentPuzzleIndex - 1].coroutine_Solve());
			StartCoroutine(_hisPuzzles[_currentPuzzleIndex - 1].coroutine_Hide());

			yield return new WaitForSeconds(0.5f);

			// spawn his bubble
			_bubblePool.SpawnHisBubble(_currentPuzzleIndex);
			_stingKrish.Play();

			// set face to the next
			if (_currentPuzzleIndex < _puzzles.Length)
			{
				yield return new WaitForSeconds(0.5f);
				_characerAnimator.SetFrames(_currentPuzzleIndex - 1, true);
			}

			yield return new WaitForSeconds(0.5f);
			NextPuzzle();
		}

		private IEnumerator coroutine_ShowPuzzle(JigsawPuzzle puzzle, bool firstPuzzle = false)
		{
			// wait until next frame for the pieces to correct their distance from edge
			yield return null;

			// The first puzzle appears without scrolling; later ones enable input and wait until
			// the scroll reaches the end region.
			if (!firstPuzzle)
			{
				// yes input
				_input.SetInput(true);

				// wait for the scroll to finish
				while (!_input.IsAtEnd)
					yield return null;
			}
			// Input stays off while the puzzle is shown and solved.
			_input.SetInput(false);

			// show the puzzle
			Vector3 localPos = puzzle.transform.localPosition;
			puzzle.gameObject.SetActive(true);
			// The puzzle rises into place from half a unit below its resting position.
			yield return Easing.TweenLocalPosition(puzzle.transform, localPos + Vector3.down * 0.5f, localPos, 0.5f, Easing.Type.ExpoOut);
			// Bounds are applied only after the puzzle reaches its final position.
			puzzle.limitPiecesToBounds = true;
			this.SetPieceBounds(puzzle);

			// Enable Mouse Cursor
			CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Fight_FlorenceHandColour);
		}
	}
}
