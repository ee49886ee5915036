using System.Collections.Generic;
using UnityEngine;

namespace Puzzles.NoteStream {
	public class NoteStreamPuzzle : AbstractPuzzle {
		/// <summary>
		/// Note objects that will be currently displayed by the puzzle.
		/// </summary>
		[SerializeField] internal List<NoteStreamPuzzleNote> _notes;

		/// <summary>
		/// The distance, in units, that each note drags the note strip.
		/// </summary>
		[SerializeField] private float _distancePerNote = 1f;

		/// <summary>
		/// The position at which the puzzle has been solved.
		/// </summary>
		[SerializeField] private float _endPuzzleThreshold = 25f;

		/// <summary>
		/// The parent of all note objects.
		/// </summary>
		[SerializeField, HideInInspector] internal Transform _notesParent;

		internal float _moveDistance;

		/// <summary>
		/// The target position, to which the strip is moved.
		/// </summary>
		internal float _targetPosition;

		/// <summary>
		/// The position at which the strip is drawn.
		/// </summary>
		internal float _currentPosition;

		/// <summary>
		/// Whether or not the puzzle has begun.
		/// </summary>
		internal bool _hasStarted = false;

		private const float MOVE_SPEED = 2f;


		internal void NoteTapped() {
			_targetPosition += _distancePerNote;
		}

		protected override void Update() {
			base.Update();
			_currentPosition = Mathf.MoveTowards(_currentPosition, _targetPosition, Time.deltaTime * MOVE_SPEED);

			if (!_isSolved && _currentPosition >= _endPuzzleThreshold) {
				_isSolved = true;
			}
		}
	}
}
