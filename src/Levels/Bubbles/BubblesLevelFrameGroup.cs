/*
 * Reveals the child puzzles of one content node one at a time and completes the node once all are
 * solved. Awake subscribes to each puzzle's completion and to the node's start. Start hides the
 * puzzles and connects the optional bubble group, whose OnNextPuzzleShow drives ShowNextPuzzle.
 * Starting the node activates the group and, unless _startVisible is set, slides it up from
 * _offset below. OnFrameScrolled and OnFramePuzzleComplete relay these moments to the bubble
 * group, hint text, headbob and other listeners.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Levels.Bubbles
{
	[RequireComponent(typeof(ContentNode))]
	public class BubblesLevelFrameGroup : AbstractMonoBehaviour
	{
		[SerializeField] private float _offset = 1.5f;
		[SerializeField] private float _frameShowDelay = 2f;
		[SerializeField] private float _frameShowTime = 2f;
		[SerializeField] private float _puzzleShowDelay = .5f;
		[SerializeField] private float _puzzleShowTime = 1f;
		[SerializeField] private Easing.Type _showEase = Easing.Type.QuadOut;

		public System.Action OnFrameScrolled;
		public System.Action OnFramePuzzleComplete;

		[SerializeField] private bool _startVisible;
		[SerializeField] private BubblesLevelBubbleGroup _bubbleGroup;

		public AbstractPuzzle[] Puzzles { get { return _puzzles; } }
		public ContentNode ContentNode { get { return _contentNode; } }
		private int _currentPuzzleIndex = 0;
		private bool _hasStarted = false;

		private Vector3 _cameraRegionOffset;

		private ContentNode _contentNode;
		private AbstractPuzzle[] _puzzles;

		public bool HasStarted { get { return _hasStarted; } }

		protected override void Awake()
		{
			base.Awake();
			_contentNode = GetComponent<ContentNode>();
			// The default overload skips inactive objects. Hierarchy order sets the order in which
			// ShowNextPuzzle reveals the puzzles.
			_puzzles = GetComponentsInChildren<AbstractPuzzle>();

			foreach (AbstractPuzzle puzzle in _puzzles)
			{
				puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
			}

			_contentNode.OnStartEvent += StartFrameGroup;

			_cameraRegionOffset = _contentNode.CameraRegion.Offset;
		}

		protected override void Start()
		{
			base.Start();

			_hasStarted = _startVisible;

			// Unless _startVisible is set, the whole group stays inactive until StartFrameGroup.
			gameObject.SetActive(_startVisible);

			// Each puzzle is activated later, by coroutine_MovePuzzle.
			for (int i = 0; i < _puzzles.Length; i++)
			{
				_puzzles[i].gameObject.SetActive(false);
			}
			
			if (_bubbleGroup != null)
			{
				_bubbleGroup.Setup(this);
				_bubbleGroup.OnNextPuzzleShow += ShowNextPuzzle;
			}
		}

		private void OnPuzzleComplete(AbstractPuzzle completePuzzle)
		{
			if (OnFramePuzzleComplete != null)
				OnFramePuzzleComplete();

			// Disabled after every solve. ShowNextPuzzle enables it again for the next puzzle.
			CursorManager.Instance.DisableControllerCursor();

			foreach (var puzzle in _puzzles)
			{
				// Any unsolved puzzle stops here, so the node completes only once every puzzle is
				// solved.
				if (puzzle.IsSolved == false) return;
			}

			_contentNode.CompleteNode();
		}

		public void StartFrameGroup()
		{
			Debug.Log("Starting frame group " + gameObject.name, this);
			_hasStarted = true;
			gameObject.SetActive(true);

			if (!_startVisible)
				StartCoroutine(coroutine_MoveFrames());
		}

		/// <summary>
		/// Public relay: listeners use OnFrameScrolled to begin the first bubble, the headbob and
		/// the hint text.
		/// </summary>
		public void FrameScrolled()
		{
			if (OnFrameScrolled != null)
				OnFrameScrolled();
		}

		public void ShowNextPuzzle()
		{
			Debug.Log("Showing next puzzle", _puzzles[_currentPuzzleIndex]);
			if (_currentPuzzleIndex >= _puzzles.Length) return;

			StartCoroutine(coroutine_MovePuzzle());
			// StartCoroutine runs coroutine_MovePuzzle up to its first yield, so it reads the
			// puzzle before this increment.
			_currentPuzzleIndex++;

			CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.FirstDates_FlorenceHand);
		}

		private IEnumerator coroutine_MoveFrames()
		{
			Vector3 position = transform.localPosition;
			// With _offset 1.5, the group is placed 1.5 below its position, waits _frameShowDelay,
			// then tweens back up.
			transform.localPosition = position + Vector3.down * _offset;

			yield return new WaitForSeconds(_frameShowDelay);

			yield return transform.TweenLocalPosition(position + Vector3.down * _offset, position, _frameShowTime, ease: _showEase);
		}

		private IEnumerator coroutine_MovePuzzle()
		{
			var puzzle = _puzzles[_currentPuzzleIndex];
			var jigsaw = puzzle as Puzzles.Jigsaw.JigsawPuzzle;
			Vector3 position = puzzle.transform.localPosition;
			puzzle.transform.localPosition = position + Vector3.down * _offset;
			puzzle.gameObject.SetActive(true);
			// Bounds limiting is off while the puzzle slides in and is restored on arrival, just
			// before StartPuzzle.
			jigsaw.limitPiecesToBounds = false;

			yield return new WaitForSeconds(_puzzleShowDelay);

			yield return puzzle.transform.TweenLocalPosition(position + Vector3.down * _offset, position, _puzzleShowTime, ease: _showEase);

			jigsaw.limitPiecesToBounds = true;
			puzzle.StartPuzzle();
		}
	}
}
