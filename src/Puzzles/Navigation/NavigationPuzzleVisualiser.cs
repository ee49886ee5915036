using UnityEngine;

namespace Puzzles.Navigation {
	public class NavigationPuzzleVisualiser : AbstractMonoBehaviour {
		/// <summary>
		/// The width of movement for the pointer, in units.
		/// </summary>
		[SerializeField] private float _lineWidth = 0.02f;

		/// <summary>
		/// The material for the 'travelled' component of the line.
		/// </summary>
		[SerializeField] private Material _materialTravelled;

		/// <summary>
		/// The material for the 'ahead' component of the line.
		/// </summary>
		[SerializeField] private Material _materialAhead;

		/// <summary>
		/// The distance at which the pins are to hide.
		/// </summary>
		[SerializeField] private float _distanceToHidePin = 0.1f;

		/// <summary>
		/// The time it takes to hide the cursor, in seconds.
		/// </summary>
		[SerializeField] private float _hidePinTime = 1f;

		/// <summary>
		/// The line object to display the travelled area line.
		/// </summary>
		[SerializeField, HideInInspector] private LineRenderer _lineRendererTravelled;

		/// <summary>
		/// The line object to display the area yet to be traversed.
		/// </summary>
		[SerializeField, HideInInspector] private LineRenderer _lineRendererAhead;

		[Header("Pin properties")]

		/// <summary>
		/// The transform of the current position.
		/// </summary>
		[SerializeField] private Transform _currentIndicator;

		/// <summary>
		/// The transform of the target position.
		/// </summary>
		[SerializeField] private Transform _targetIndicator;

		[Header("Position properties")]

		/// <summary>
		/// The smoothing to apply when moving the parent along.
		/// </summary>
		[SerializeField] private float _positionSmoothing = 1f;

		private NavigationPuzzle _puzzle;

		private Coroutine _pinCoroutine;

		private float _position;

		private float _minPosition;

		private float _currentLinePosition;

		private float _targetLinePosition;

		private bool _pinHidden = true;



		protected override void Awake() {
			base.Awake();

			_puzzle = GetComponent<NavigationPuzzle>();

			_puzzle._touchable.OnTapEvent += OnTap;

			_minPosition = transform.localPosition.x;
		}

		protected override void Update() {
			base.Update();

			if (_puzzle.IsSolved) {
				enabled = false;
			}

			UpdateLineRenderer();
			UpdateIndicators();
			UpdatePosition();
		}

		internal void UpdatePosition() {
			_position = Mathf.Lerp(_position, -_currentIndicator.transform.localPosition.x, Time.deltaTime * _positionSmoothing);
			transform.SetLocalPosition(x: Mathf.Min(_minPosition, _position));
		}

		internal void UpdateIndicators() {
			if (_puzzle == null) {
				return;
			}

			if (_currentIndicator != null) {
				var pos = _puzzle.ParameterToLocalPosition(_currentLinePosition);
				_currentIndicator.transform.SetLocalPosition(x: pos.x, y: pos.y);
			}

			if (_targetIndicator != null) {
				var pos = _puzzle.ParameterToLocalPosition(_targetLinePosition);
				_targetIndicator.transform.SetLocalPosition(x: pos.x, y: pos.y);
			}

			if (Application.isPlaying) {
				var hide = Vector3.Distance(_targetIndicator.localPosition, _currentIndicator.localPosition) < _distanceToHidePin;

				if (_pinHidden && !hide) {
					ShowTargetIndicator();
				} else if (!_pinHidden & hide) {
					HideTargetIndicator();
				}

				_pinHidden = hide;
			}
		}

		private void HideTargetIndicator() {
			if (_pinCoroutine != null) {
				CoroutineRunner.Instance.StopCoroutine(_pinCoroutine);
			}
			_pinCoroutine = _targetIndicator.TweenScale(_targetIndicator.localScale, Vector3.zero, _hidePinTime, Easing.Type.ElasticIn);
		}

		private void ShowTargetIndicator() {
			if (_pinCoroutine != null) {
				CoroutineRunner.Instance.StopCoroutine(_pinCoroutine);
			}
			_pinCoroutine = _targetIndicator.TweenScale(_targetIndicator.localScale, Vector3.one, _hidePinTime, Easing.Type.ElasticOut);
		}

		internal void UpdateLineRenderer() {
			if (_puzzle == null) {
				return;
			}

			// Get line positions.
			_currentLinePosition = _puzzle.GetCurrentLinePosition();
			_targetLinePosition = _puzzle.GetTargetLinePosition();

			if (_lineRendererTravelled == null || _lineRendererAhead == null) {
				Debug.LogWarning($"Line renderers haven't been generated!", this);

				return;
			}

			if (_puzzle == null) {
				_puzzle = GetComponent<NavigationPuzzle>();
			}

			// Update 'travelled' line renderer.
			int size = Mathf.CeilToInt(_currentLinePosition) + 1;
			_lineRendererTravelled.positionCount = size;

			for (int i = 0; i < size - 1; i++) {
				_lineRendererTravelled.SetPosition(i, _puzzle._points[i].transform.localPosition);
			}

			_lineRendererTravelled.SetPosition(size - 1, _puzzle.ParameterToLocalPosition(_currentLinePosition));

			// Update 'ahead' line renderer.
			size = Mathf.FloorToInt(_currentLinePosition) + 1;

			if (_currentLinePosition < _puzzle._points.Count) {
				_lineRendererAhead.positionCount = _puzzle._points.Count - size + 1;
				_lineRendererAhead.SetPosition(0, _puzzle.ParameterToLocalPosition(_currentLinePosition));

				for (int i = 1; i < _lineRendererAhead.positionCount; i++) {
					_lineRendererAhead.SetPosition(i, _puzzle._points[i + size - 1].transform.localPosition);
				}
			} else {
				_lineRendererAhead.positionCount = 0;
			}
		}

		private void OnTap(TouchInfo touch) {
			ShowTargetIndicator();

			_pinHidden = false;
		}
	}
}
