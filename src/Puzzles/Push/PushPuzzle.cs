/*
 * A tapping puzzle: each button press raises a progress value that keeps draining, and a character
 * slides from a start point toward an end point to match it. Start hides the button and
 * OnPuzzleStart reveals it and raises it into place. Reaching full progress sets _isSolved, which
 * stops Update from moving the character. OnPuzzleComplete pushes the character past the end point
 * and fades the button out.
 */
using UnityEngine;
using Rewired;

namespace Puzzles.Push
{
	public class PushPuzzle : AbstractPuzzle
	{
		#region Inspector

		[Header ("Object references")]
		[SerializeField] private Transform _character;
		[SerializeField] private UISimpleButton _button;

		[Header ("Position references")]
		[SerializeField] private Transform _characterStart;
		[SerializeField] private Transform _characterEnd;
		#endregion

		#region Constants

		private const float SMOOTHING = 10f;
		private const float PRESS_AMOUNT = 0.1f;
		/// <summary>
		/// Progress lost per second, so tapping has to outpace it. At 5 presses a second the net
		/// gain is 0.5 - 0.2 = 0.3 per second, so a full run takes about 3.3 seconds.
		/// </summary>
		private const float DECLINE_SPEED = 0.2f;

		#endregion

		/// <summary>
		/// Progress in 0..1; _currentPosition trails _targetPosition, so the character glides
		/// toward the target instead of jumping.
		/// </summary>
		private float _targetPosition;
		private float _currentPosition;

		private SpriteRenderer _buttonSprite;
		private Collider2D _buttonCollider;
		private Vector3 _buttonStartPosition;

		#region MonoBehaviours

		protected override void Start()
		{
			base.Start();

			_buttonSprite = _button.GetComponent<SpriteRenderer>();
			_buttonCollider = _button.GetComponent<Collider2D>();

			_button.OnDownEvent += OnButtonPress;

			SetButtonAlpha(0f);
			_buttonCollider.enabled = false;
			_buttonStartPosition = _button.transform.position;
			// Kept below its rest spot until OnPuzzleStart tweens it back up.
			_button.transform.position += Vector3.down;

			_button.ControllerAlwaysInteract = true;
		}

		protected override void Update()
		{
			base.Update();

			if (_isSolved) return;

			_targetPosition -= DECLINE_SPEED * Time.deltaTime;
			_targetPosition = Mathf.Clamp01(_targetPosition);

			_currentPosition = Mathf.Lerp(_currentPosition, _targetPosition, Time.deltaTime * SMOOTHING);
			_character.transform.position = Vector3.Lerp(_characterStart.position, _characterEnd.position, _currentPosition);
		}

		#endregion

		private void OnButtonPress()
		{
			_targetPosition += PRESS_AMOUNT;

			HapticFeedback.Trigger(HapticFeedbackPattern.ImpactMedium);

			// This check runs before Update clamps the value, so a press that takes the target to,
			// for example, 1.05 still counts as solving.
			if (_targetPosition >= 1f)
				_isSolved = true;
		}

		private void SetButtonAlpha(float alpha)
		{
			_buttonSprite.color = _buttonSprite.color.ToAlpha(alpha);
		}

		#region Animations

		private void CharacterEndAnimation(float value)
		{
			// LerpUnclamped lets the BackIn curve dip below 0, which pulls the character back
			// slightly before it moves 0.7 units to the right.
			_character.transform.position = Vector3.LerpUnclamped(_characterEnd.position, _characterEnd.position + Vector3.right * 0.7f, value);
		}

		#endregion

		#region Abstract Override

		protected override void OnPuzzleComplete()
		{
			base.OnPuzzleComplete();

			ControllerInputEnabled = _button.ControllerInputEnabled = false;
			Easing.TweenValue(0f, 1f, 1f, Easing.Type.BackIn, CharacterEndAnimation);
			Easing.TweenValue(1f, 0f, 0.5f, Easing.Type.Linear, SetButtonAlpha);
			_buttonCollider.enabled = false;
		}

		protected override void OnPuzzleStart()
		{
			base.OnPuzzleStart();

			_buttonCollider.enabled = true;
			SetButtonAlpha(1f);
			ControllerInputEnabled = _button.ControllerInputEnabled = true;
			Easing.TweenPosition(_button.transform, _button.transform.position + Vector3.down * 0.3f, _buttonStartPosition, 1f, Easing.Type.QuadOut);
		}

		#endregion
	}
}
