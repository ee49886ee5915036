using System.Collections;
using UnityEngine;

namespace Puzzles.NoteStream {
	[RequireComponent(typeof(Touchable))]
	public class NoteStreamPuzzleNote : AbstractMonoBehaviour {
		[SerializeField] private Transform _note;

		[Header("Animation properties")]

		/// <summary>
		/// The magnitude to 'bob' this note's position up and down at.
		/// </summary>
		[SerializeField] private float _animationMagnitude = 0.03f;

		/// <summary>
		/// The frequency to 'bob' at.
		/// </summary>
		[SerializeField] private float _animationFrequency = 1f;

		internal Touchable _touchable;

		[Header("Spawn properties")]

		/// <summary>
		/// The threshold distance in *puzzle units* to spawn the note.
		/// </summary>
		[SerializeField] private float _thresholdOffset = 2f;

		/// <summary>
		/// The time to 'float in' the note from the threshold, in seconds.
		/// </summary>
		[SerializeField] private float _floatInTime = 0.5f;

		/// <summary>
		/// The distance to 'float in' the note from the threshold, in *local units*.
		/// </summary>
		[SerializeField] private float _floatInDistance = 1f;

		/// <summary>
		/// The ease type used for 'floating in' the note.
		/// </summary>
		[SerializeField] private Easing.Type _floatInEase = Easing.Type.QuadOut;

		[Header("Catchup properties")]

		/// <summary>
		/// Determines how fast the note will catch up to the world if left behind.
		/// </summary>
		[SerializeField] private float _catchupSmoothing = 1f;

		private Vector2 _initialPosition;

		private NoteStreamPuzzle _puzzle;

		private bool _showing = false;

		private float _targetPosition;

		private float _currentPosition;



		protected override void Awake() {
			base.Awake();
			
			_puzzle = GetComponentInParent<NoteStreamPuzzle>();

			_initialPosition = transform.localPosition;

			_touchable = GetComponent<Touchable>();
			_touchable.OnTapEvent += OnTap;
		}

		protected override void Start() {
			base.Start();

			_targetPosition = _initialPosition.x + _floatInDistance;
			_currentPosition = _targetPosition;
		}

		private void OnTap(TouchInfo touch) {
			_touchable.enabled = false;

			StartCoroutine(Coroutine_OnTap());

			GetComponent<Collider2D>().enabled = false;
		}

		protected override void Update() {
			base.Update();

			if (!_showing && _puzzle.Started && _puzzle._currentPosition * _puzzle._moveDistance > _initialPosition.x - _thresholdOffset) {
				_targetPosition = _initialPosition.x;
				_showing = true;
			}

			if (_showing) {
				_targetPosition = Mathf.Max(_puzzle._currentPosition * _puzzle._moveDistance, _initialPosition.x);
			}

			_currentPosition = Mathf.Lerp(_currentPosition, _targetPosition, Time.deltaTime * _catchupSmoothing);
			transform.SetLocalPosition(x: _currentPosition, y: _initialPosition.y + Mathf.Sin(Time.time * _animationFrequency) * _animationMagnitude);
		}

		private IEnumerator Coroutine_OnTap() {
			_puzzle.NoteTapped();

			yield return _note.TweenScale(_note.localScale, Vector3.zero, 0.5f, Easing.Type.QuadOut);
		}
	}
}
