/*
 * Runs a vertical strip of CrashPuzzles one at a time, with all of them sharing one
 * CrashRenderTexture. Start subscribes to every puzzle, hides all but the first puzzle and the
 * outro objects, then starts the first puzzle. Each frame, Update ticks the current puzzle's
 * tuners, reveals that puzzle once the strip scroller reaches its camera region, and completes the
 * outro node once it is scrolled to. A completion raises OnPuzzleCompleteEvent and then either
 * slides in the next puzzle after a second or, after the last puzzle, slides in the outro objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Puzzles.Tuning;

namespace Levels.Crash
{
	public class CrashLevel : AbstractLevel
	{
		public delegate void CameraMoveEvent(int index);

		/// <summary>
		/// Re-raised for each puzzle's completion, before the level advances _puzzleIndex.
		/// </summary>
		public AbstractPuzzle.PuzzleEvent OnPuzzleCompleteEvent = null;

		[SerializeField] private CrashPuzzle[] _puzzles = null;
		/// <summary>
		/// CurrentPuzzle indexes with this value, and OnPuzzleComplete never raises it past
		/// _puzzles.Length - 1.
		/// </summary>
		[SerializeField] private int _puzzleIndex = 0;

		[SerializeField] private ContentSequence _contentSequence = null;

		[SerializeField] private CrashRenderTexture _renderTexture = null;

		[Header("End of level")]
		[SerializeField] private GameObject[] _outroObjectsToHide = null;
		[SerializeField] private ContentNode _outroNode = null;
		[SerializeField] private NavButton _endButton = null;

		private CameraRegionComponent _cameraRegion = null;
		private StripScroller _stripScroller = null;
		/// <summary>
		/// Set once the current puzzle has been revealed by scrolling, and cleared when the index
		/// advances so the next puzzle can be revealed.
		/// </summary>
		private bool _hasScrolled = false;

		public ContentSequence ContentSequence { get { return _contentSequence; } }
		public AbstractTuningPuzzle CurrentPuzzle { get { return _puzzles[_puzzleIndex]; } }

		protected override void Awake()
		{
			base.Awake();

			_cameraRegion = GetComponent<CameraRegionComponent>();
			_stripScroller = GetComponent<StripScroller>();

			_endButton.OnClickEvent += () =>
			{

			};
		}

		protected override void Update()
		{
			base.Update();

			if(CurrentPuzzle.Started)
			{
				CurrentPuzzle.UpdateTuners();
			}

			// Complete the ending node once it has been scrolled to
			if(_outroNode.CurrentState == ContentNode.State.Started && _stripScroller.ScrollPosition >= -_outroNode.transform.position.y)
			{
				// Scroll position is measured against the negated world y, so a node at y = -12
				// completes once ScrollPosition reaches 12.
				_outroNode.CompleteNode();
			}

			CheckScrolling();
		}

		protected override void Start()
		{
			base.Start();

			foreach(CrashPuzzle puzzle in _puzzles)
			{
				puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
				puzzle.Setup(_renderTexture);
			}

			_stripScroller.EnableScrolling();
			// Registers coroutine_DoesNothing as the transition named "none".
			ContentSequence.SetCustomOverride("none", coroutine_DoesNothing);

			// The loop starts at 1, so only the first puzzle stays active at launch.
			for(int i = 1; i < _puzzles.Length; i++)
			{
				_puzzles[i].gameObject.SetActive(false);
			}

			foreach(GameObject outroObject in _outroObjectsToHide)
			{
				outroObject.SetActive(false);
			}

			CurrentPuzzle.StartPuzzle();
		}

		private void OnPuzzleComplete(AbstractPuzzle puzzle)
		{
			// Listeners receive the finished puzzle while _puzzleIndex still points at it.
			if(OnPuzzleCompleteEvent != null) OnPuzzleCompleteEvent(puzzle);

			// With three puzzles, completing index 0 or 1 advances to the next one, and completing
			// index 2 shows the outro.
			if(_puzzleIndex < _puzzles.Length - 1)
			{
				_puzzleIndex++;
				StartCoroutine(coroutine_ShowNextPuzzle());
				// The index is already incremented here, so CurrentPuzzle names the new puzzle
				// during the coroutine's one-second wait, and CheckScrolling tests the new
				// puzzle's region.
				_hasScrolled = false;
			}
			else
			{
				StartCoroutine(coroutine_ShowOutro());
			}
		}

		private void CheckScrolling()
		{
			// The reveal fires 0.5 units before the region centre: a centre at y = -8 reveals at
			// ScrollPosition 7.5.
			if(_stripScroller != null && !_hasScrolled && _stripScroller.ScrollPosition >= -_puzzles[_puzzleIndex].CameraRegion.Center.y - 0.5f)
			{
				_hasScrolled = true;

				_puzzles[_puzzleIndex].ShowPuzzle();
			}
		}

		private void FetchPuzzles()
		{
			// Replaces the serialized array with every child CrashPuzzle in hierarchy order.
			// OnValidate reruns this on inspector changes, so puzzle order follows the hierarchy.
			_puzzles = GetComponentsInChildren<CrashPuzzle>();
		}

		protected virtual void OnValidate()
		{
			FetchPuzzles();
		}

		protected override void Reset()
		{
			base.Reset();
			FetchPuzzles();
		}

		private IEnumerator coroutine_ShowNextPuzzle()
		{
			yield return new WaitForSeconds(1f);

			// The order is: start the content node, activate the object, then start the puzzle.
			CurrentPuzzle.ContentNode.StartNode();
			CurrentPuzzle.gameObject.SetActive(true);
			CurrentPuzzle.StartPuzzle();

			Vector3 initialPosition = CurrentPuzzle.transform.position;
			// Slides the puzzle up from 1 unit below over 1 s. The tween is not yielded, so the
			// coroutine ends while it is still running.
			Easing.TweenVector3(initialPosition + Vector3.down * 1f, initialPosition, 1f, Easing.Type.QuadOut, (Vector3 v) =>
			{
				CurrentPuzzle.transform.position = v;
			});
		}

		private IEnumerator coroutine_ShowOutro()
		{
			yield return new WaitForSeconds(1f);
			// Waits one extra frame after the one-second delay.
			yield return null;

			// Animate in outro
			Debug.LogWarning("Showing outro");
			foreach(GameObject outroObject in _outroObjectsToHide)
			{
				outroObject.SetActive(true);

				Vector3 initialPosition = outroObject.transform.position; ;
				// Each outro object rises 1 unit into its placed position. All of them animate
				// together.
				Easing.TweenVector3(initialPosition + Vector3.down * 1f, initialPosition, 1f, Easing.Type.QuadOut, (Vector3 v) =>
				{
					outroObject.transform.position = v;
				});
			}
		}

		private IEnumerator coroutine_DoesNothing(ContentNode from, ContentNode to, System.Action<float> action)
		{
			Debug.LogWarning("Doing transition " + from.name + " -> " + to.name);
			// Reports halfway progress once and finishes in the same frame.
			action(0.5f);

			yield break;
		}
	}
}
