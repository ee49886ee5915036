/*
 * Moves a toothbrush image toward the player's touch on a touch pad and reports each scrubbing
 * reversal. OnInteraction turns the normalized touch into a point in this rect, tracks the stroke
 * direction, and lifts the brush out from under the mask for touches on the right half. Update
 * eases the brush between its rest pose and that point by a smoothed touch weight. OnPointerUp
 * returns the brush under the mask and resets the direction.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Levels.Minigames.Toothbrush
{
	public class ToothbrushMinigame : AbstractTouchPadMinigame
	{
		private const float SCALE_TOUCHING = 1.0f;

		[SerializeField] private RectTransform _toothbrush;
		[SerializeField] private RectTransform _toothbrushTip;
		[SerializeField] private FMODUnity.StudioEventEmitter _sfxBrush;

		/// <summary>
		/// Smoothed 0 to 1 weight of whether the pad is touched, used to blend the brush between
		/// its rest pose and the touch point.
		/// </summary>
		private float _touchInfluence;

		private Vector2 _convertedTouchPosition;

		public Vector2 TouchPosition { get; private set; }

		private RectTransform _maskTransform;
		private Vector2 _startPosition;
		private Vector2 _startScale;

		private Vector2 _direction;
		public event Action OnDirectionChange;

		protected override void Awake()
		{
			base.Awake();

			_maskTransform = _toothbrush.parent as RectTransform;
			_startPosition = _toothbrush.anchoredPosition;
			_startScale = _toothbrush.localScale;
		}

		protected override void Update()
		{
			base.Update();

			// Exponential smoothing toward 1 or 0, where at 60 frames per second each frame closes
			// about a third of the remaining gap.
			_touchInfluence = Mathf.Lerp(_touchInfluence, IsTouching ? 1.0f : 0.0f, LocalDeltaTime * 20.0f);

			_toothbrush.localScale = Vector3.Lerp(_startScale, _startScale * SCALE_TOUCHING, _touchInfluence);
			_toothbrush.anchoredPosition = Vector3.Lerp(_startPosition, _convertedTouchPosition, _touchInfluence);
		}

		protected override void OnInteraction(Vector2 normalizedPosition, Vector2 delta)
		{
			base.OnInteraction(normalizedPosition, delta);

			// A reversal is a move longer than 0.02 that points more than 90 degrees away from the
			// stored direction. Each one plays the brush sound and raises OnDirectionChange.
			if (delta.magnitude > 0.02f && Vector2.Dot(_direction.normalized, delta.normalized) < 0.0f)
			{
				if (_sfxBrush != null)
				{
					_sfxBrush.Play();
				}

				OnDirectionChange?.Invoke();
				_direction = delta;
			}
			// With no stored direction (at start or after release), the normalized zero vector
			// gives a dot of 0, so nothing fires and the first movement just seeds the direction.
			if (Math.Abs(_direction.sqrMagnitude) < 0.001f)
			{
				_direction = delta;
			}

			var rect = _rectTransform.rect;
			// X spans the full rect width, while y is pulled halfway toward 0.5, e.g. a rect from
			// -100 to 100 with normalized y of 1 gives 100 and then 50.25.
			_convertedTouchPosition = new Vector2(
				Mathf.Lerp(rect.xMin, rect.xMax, normalizedPosition.x),
				Mathf.Lerp(Mathf.Lerp(rect.yMin, rect.yMax, normalizedPosition.y), 0.5f, 0.5f));

			// Change mask depending on location
			_toothbrush.SetParent(normalizedPosition.x >= 0.5f ? transform : _maskTransform, true);

			TouchPosition = normalizedPosition;
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);

			// Release puts the brush back under the mask and reports a centred touch position.
			_toothbrush.SetParent(_maskTransform, true);
			TouchPosition = new Vector2(0.5f, 0.5f);
			_direction = Vector2.zero;
		}
	}
}
