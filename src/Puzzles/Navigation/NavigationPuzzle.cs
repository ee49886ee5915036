using System.Collections.Generic;
using UnityEngine;

namespace Puzzles.Navigation {
	public class NavigationPuzzle : AbstractPuzzle {
		/// <summary>
		/// Points along the line.
		/// </summary>
		[SerializeField] internal List<NavigationPuzzlePoint> _points;

		/// <summary>
		/// The position at which the player has reached.
		/// </summary>
		[SerializeField] internal float _currentPosition;

		/// <summary>
		/// The target position the player is going towards.
		/// </summary>
		[SerializeField] internal float _targetPosition;

		/// <summary>
		/// The notification to use for tapping the screen.
		/// </summary>
		[SerializeField] internal Touchable _touchable;

		/// <summary>
		/// The position where the puzzle has been solved.
		/// </summary>
		[SerializeField] internal float _solutionPosition = 10f;

		/// <summary>
		/// The parent of all puzzle points.
		/// </summary>
		[SerializeField, HideInInspector] internal Transform _navPointParent;

		/// <summary>
		/// The connect camera to the stage.
		/// </summary>
		[SerializeField] internal Camera _camera;

		private float[] _lineDistances;

		private float _totalDistance;

		private const float MOVE_SPEED = 2f;


		protected override void Awake() {
			base.Awake();

			_touchable.OnTapEvent += OnTap;

			GetLineDistances();
		}

		protected override void Update() {
			base.Update();
			_currentPosition = Mathf.MoveTowards(_currentPosition, _targetPosition, Time.deltaTime * MOVE_SPEED);

			if (_currentPosition >= _solutionPosition) {
				_isSolved = true;
			}
		}

		private void GetLineDistances() {
			_lineDistances = new float[_points.Count - 1];

			_totalDistance = 0f;

			for (int i = 0; i < _points.Count - 1; i++) {
				_lineDistances[i] = Vector2.Distance(_points[i].transform.localPosition, _points[i + 1].transform.localPosition);
				_totalDistance += _lineDistances[i];
			}
		}

		private void OnTap(TouchInfo touch) {
			float target = LinePositionToParameter(WorldPositionToParameter(_camera.ScreenToWorldPoint(touch.position)));

			if (target > _currentPosition) {
				_targetPosition = target;
			}
		}

		/// <summary>
		/// Converts a 'parameter' into the corresponding position along the line.
		/// </summary>
		internal float GetCurrentLinePosition() {
			return ParameterToLinePosition(_currentPosition);
		}

		/// <summary>
		/// Converts a 'target parameter' into the corresponding position along the line.
		/// </summary>
		internal float GetTargetLinePosition() {
			return ParameterToLinePosition(_targetPosition);
		}

		/// <summary>
		/// Converts from a position parameter `t` into a linear position in the context of the entire line.
		/// e.g. ParameterToLinePosition(0.1f) might equal 1.42f if the first line is shortish in length, or 0.3f if the first line is long.
		/// </summary>
		internal float ParameterToLinePosition(float t) {
			float distances = 0f;

			for (int i = 0; i < _lineDistances.Length; i++) {
				float dist = _lineDistances[i];
				distances += dist;

				if (t < distances) {
					return Mathf.Lerp(i, i + 1, Mathf.InverseLerp(distances - dist, distances, t));
				}
			}

			return _lineDistances.Length;
		}

		/// <summary>
		/// Converts a linear position along the line into a 'parameter' value.
		/// e.g. LinePositionToParameter(1.4f) might equal 0.23, depending on the sizes of the lines.
		/// </summary>
		internal float LinePositionToParameter(float t) {
			int first = Mathf.FloorToInt(t);

			if (first >= _lineDistances.Length) {
				return _totalDistance;
			}

			float sum = 0f;

			for (int i = 0; i < first; i++) {
				sum += _lineDistances[i];
			}

			sum += Mathf.Lerp(0f, _lineDistances[first], t - first);

			return sum;
		}

		/// <summary>
		/// Gets the local position of the line at a parameter value.
		/// </summary>
		internal Vector2 ParameterToLocalPosition(float position) {
			return transform.InverseTransformPoint(ParameterToWorldPosition(position));
		}

		/// <summary>
		/// Gets the world position of the line at a parameter value.
		/// </summary>
		internal Vector2 ParameterToWorldPosition(float position) {
			int index = Mathf.FloorToInt(position);

			Vector2 first = _points[index].transform.position;

			if (index + 1 >= _points.Count) {
				return first;
			}

			Vector2 second = _points[index + 1].transform.position;

			float lerpAmount = position % 1f;

			return Vector2.Lerp(first, second, lerpAmount);
		}

		/// <summary>
		/// Finds the 'parameter' position at a world position.
		/// i.e. position on the line, in *world* positions.
		/// </summary>
		internal float WorldPositionToParameter(Vector2 position) {
			var line = 0;

			// First, find which chunk of line the point is the closest to.
			float shortestDistance = Mathf.Infinity;
			for (int i = 0; i < _points.Count - 1; i++) {
				var start = _points[i].transform.position;
				var end = _points[i + 1].transform.position;

				var distance = MinimumDistance(start, end, position);

				if (distance < shortestDistance) {
					shortestDistance = distance;

					line = i;
				}
			}

			return ClosestPointOnLineParameter(_points[line].transform.position, _points[line + 1].transform.position, position) + line;
		}

		/// <summary>
		/// Gets the parameter of a point that is closest to a position and to a line.
		/// </summary>
		private float ClosestPointOnLineParameter(Vector2 v, Vector2 w, Vector2 p) {
			var l2 = Vector2.SqrMagnitude(w - v);

			if (l2 == 0.0) {
				return 0.0f;
			}

			return Mathf.Max(0f, Mathf.Min(1f, Vector2.Dot(p - v, w - v) / l2));
		}

		/// <summary>
		/// Gets the position that is closest to a position p and a line from v -> w
		/// </summary>
		private Vector2 ClosestPointOnLine(Vector2 v, Vector2 w, Vector2 p) {
			float t = ClosestPointOnLineParameter(v, w, p);

			return v + t * (w - v);
		}

		private float MinimumDistance(Vector2 v, Vector2 w, Vector2 p) {
			return Vector2.Distance(p, ClosestPointOnLine(v, w, p));
		}

		protected override void OnPuzzleComplete() {
			base.OnPuzzleComplete();

			_targetPosition = _currentPosition;
		}
	}
}
