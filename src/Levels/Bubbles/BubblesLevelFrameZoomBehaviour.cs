/*
 * Zooms and pans a frame in steps as the puzzles of the parent frame group are solved. Each
 * completion moves it a further fraction of the way from the initial to the target scale and
 * position.
 */
using UnityEngine;

namespace Levels.Bubbles
{

	public class BubblesLevelFrameZoomBehaviour : AbstractMonoBehaviour
	{
		[Header("Zoom properties")]
		[SerializeField] private Vector3 _initialPosition;
		[SerializeField] private Vector3 _initialScale;

		[SerializeField] private Vector3 _targetScale;
		[SerializeField] private Vector3 _targetPosition;

		[Header("Animation")]
		[SerializeField] private float _zoomTime = 2f;
		[SerializeField] private Easing.Type _zoomEase = Easing.Type.QuadOut;

		[SerializeField] private float _moveTime = 3f;
		[SerializeField] private Easing.Type _moveEase = Easing.Type.QuadInOut;

		private Vector3 _currentScale;
		private Vector3 _destinationScale;
		private Vector3 _currentPosition;
		private Vector3 _destinationPosition;

		private BubblesLevelFrameGroup _frameGroup;

		private int _puzzleCount = 0;
		private int _currentIndex = 0;

		protected override void Awake()
		{
			base.Awake();
			transform.localScale = _initialScale;
			transform.localPosition = _initialPosition;
			_frameGroup = GetComponentInParent<BubblesLevelFrameGroup>();
		}

		protected override void Start()
		{
			base.Start();

			foreach (var puzzle in _frameGroup.Puzzles)
			{
				puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
			}
			_puzzleCount = _frameGroup.Puzzles.Length;
		}

		private void OnPuzzleComplete(AbstractPuzzle puzzle)
		{
			_currentIndex++;
			// Tweens start from the current transform, so an interrupted tween continues without a
			// jump.
			_currentScale = transform.localScale;
			_currentPosition = transform.localPosition;

			// InverseLerp clamps to 0–1. With 4 puzzles, the second completion gives 0.5, halfway
			// to the target.
			float i = Mathf.InverseLerp(0f, _puzzleCount, _currentIndex);

			_destinationScale = Vector3.Lerp(_initialScale, _targetScale, i);
			_destinationPosition = Vector3.Lerp(_initialPosition, _targetPosition, i);

			StopAllCoroutines();

			Easing.TweenValue(0f, 1f, _zoomTime, _zoomEase, SetZoom);
			Easing.TweenValue(0f, 1f, _moveTime, _moveEase, SetPosition);
		}

		/// <summary>
		/// Tween callbacks; t runs from 0 to 1 between the captured and destination values.
		/// </summary>
		private void SetZoom(float t)
		{
			transform.localScale = Vector3.Lerp(_currentScale, _destinationScale, t);
		}

		private void SetPosition(float t)
		{
			transform.localPosition = Vector3.Lerp(_currentPosition, _destinationPosition, t);
		}
	}
}
