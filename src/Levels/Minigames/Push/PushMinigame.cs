/*
 * Button-mashing meter. Each press raises a target by 0.08, the target drains at 0.2 per second
 * until solved, and the reported value eases toward it. Reaching 1 raises OnCompleteEvent at once.
 * Update then finishes once the eased value is within 0.001 of 1, and sends a final 1.0.
 */
using System;
using UnityEngine;

namespace Levels.Minigames.Push
{
	public class PushMinigame : AbstractMonoBehaviour
	{
		// Constants

		private const float SMOOTHING = 10.0f;
		private const float PRESS_AMOUNT = 0.08f;
		private const float DECLINE_SPEED = 0.2f;
		private const float EPSILON = 0.001f;

		// Properties

		public float Value
		{
			get { return _currentPosition; }
		}

		// Fields

		[SerializeField] private UISimpleButton _button = null;

		private float _targetPosition;
		private float _currentPosition;
		private bool _isSolved;
		private bool _isStarted;
		private bool _isFinished;

		// Events

		public Action<float> OnValueChangedEvent;
		public Action OnCompleteEvent;

		// Methods

		protected override void Start()
		{
			base.Start();

			_button.OnDownEvent += OnButtonPress;
		}

		protected override void Update()
		{
			base.Update();

			if (_isFinished)
			{
				return;
			}

			if (!_isStarted)
			{
				return;
			}

			if (_isSolved && Mathf.Abs(_currentPosition - 1.0f) < EPSILON)
			{
				_isFinished = true;
				_button.ControllerInputEnabled = false;

				if (OnValueChangedEvent != null)
				{
					OnValueChangedEvent(1.0f);
				}

				return;
			}

			_currentPosition = Mathf.Lerp(_currentPosition, _targetPosition, Time.deltaTime * SMOOTHING);

			if (!_isSolved)
			{
				// Presses must average more than 2.5 per second (0.2 / 0.08) to make progress.
				_targetPosition -= DECLINE_SPEED * Time.deltaTime;
				_targetPosition = Mathf.Clamp01(_targetPosition);
			}

			if (OnValueChangedEvent != null)
			{
				OnValueChangedEvent(_currentPosition);
			}
		}

		public void StartMinigame()
		{
			_isStarted = true;
			_button.ControllerInputEnabled = true;
		}

		// Handlers

		private void OnButtonPress()
		{
			// With no drain it takes 13 presses: 12 × 0.08 = 0.96, and the 13th reaches 1.04,
			// which is clamped to 1.
			_targetPosition += PRESS_AMOUNT;

			if (_targetPosition >= 1.0f)
			{
				_targetPosition = 1.0f;
				_isSolved = true;
				_button.IsInteractive = false;

				if (OnCompleteEvent != null)
				{
					OnCompleteEvent();
				}
			}
		}
	}
}
