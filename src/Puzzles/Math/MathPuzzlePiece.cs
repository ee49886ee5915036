/*
 * A draggable, numbered UI tile used by MathPuzzle. Pointer down records the pointer and the grab
 * offset, stops any running move and raises OnTouchBeginEvent. Drag follows only that pointer, and
 * pointer up clears the pointer and raises OnTouchEndEvent. The owner then calls
 * SetTargetPosition, ReturnToInitialPosition or ShakeAndReturn; these share _returnCoroutine, so
 * each new move stops the previous one. _initialPosition is captured one frame after Setup, once
 * the layout has placed the tile.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Puzzles.Math
{
	public class MathPuzzlePiece : AbstractMonoBehaviour,
	                               IPointerDownHandler,
	                               IPointerUpHandler,
	                               IDragHandler,
	                               IPointerEnterHandler,
	                               IPointerExitHandler
	{
		public delegate void PieceAction(MathPuzzlePiece piece);

		[SerializeField]
		private Text _text;

		[SerializeField]
		private Graphic[] _targets;


		private bool _isPlaced;

		private Vector2 _touchOffset;

		private Vector3 _initialPosition;

		private IEnumerator _returnCoroutine;

		private PointerEventData _touchInfo;

		public PieceAction OnTouchBeginEvent;

		public PieceAction OnTouchEndEvent;

		public int Value { get; private set; }

		public RectTransform RectTransform { get; private set; }

		/// <summary>
		/// Turns raycastTarget on or off for every listed graphic, which decides whether the tile
		/// receives pointer events at all.
		/// </summary>
		public bool InputEnabled
		{
			set
			{
				foreach (Graphic g in _targets)
				{
					g.raycastTarget = value;
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();

			RectTransform = GetComponent<RectTransform>();
		}

		protected override void Update()
		{
			base.Update();

			// While a dialogue box is active, a held tile is released as if the pointer went up,
			// which also raises OnTouchEndEvent.
			if (_touchInfo != null && Systems.DialogueBox.DialogueBoxUI.IsActive)
			{
				OnPointerUp(_touchInfo);
			}
		}

		#region PIECE API

		internal void Setup(int value)
		{
			Value = value;
			_text.text = value.ToString();

			FrameDelayedCallback(() =>
			         {
				         // Required for one frame to initialize layout group
				         _initialPosition = transform.position;
			         });
		}

		internal void SetTargetPosition(Vector3 position)
		{
			if (_returnCoroutine != null)
			{
				StopCoroutine(_returnCoroutine);
			}

			_returnCoroutine = Easing.tweenPosition_cr(transform, false, transform.position, position, 0.5f, Easing.Type.QuadOut);
			StartCoroutine(_returnCoroutine);
		}

		internal void ReturnToInitialPosition()
		{
			if (_returnCoroutine != null)
			{
				StopCoroutine(_returnCoroutine);
			}

			_returnCoroutine = Easing.tweenPosition_cr(transform, false, transform.position, _initialPosition, 0.5f, Easing.Type.QuadOut);
			StartCoroutine(_returnCoroutine);
		}

		internal void ShakeAndReturn(Vector3 position)
		{
			if (_returnCoroutine != null)
			{
				StopCoroutine(_returnCoroutine);
			}

			_returnCoroutine = coroutine_Shake(position);
			StartCoroutine(_returnCoroutine);
			HapticFeedback.Trigger(HapticFeedbackPattern.NotificationFailure);
		}

		internal void Show(float time)
		{
			Easing.TweenValue(0, 1, time, Easing.Type.Linear, SetTextAlpha);
		}

		internal void Hide(float time)
		{
			Easing.TweenValue(1, 0, time, Easing.Type.Linear, SetTextAlpha);
		}

		private void SetTextAlpha(float alpha)
		{
			_text.color = _text.color.ToAlpha(alpha);
		}

		#endregion

		#region POINTER EVENT HANDLERS

		public void OnPointerDown(PointerEventData eventData)
		{
			// A second pointer is ignored while one already holds the tile.
			if (_touchInfo != null)
			{
				return;
			}

			_touchInfo = eventData;

			// The offset keeps the grabbed point under the pointer. A tile at (1, 1) touched at
			// (0.8, 1) gets an offset of (0.2, 0), so dragging to (2, 0) places it at (2.2, 0).
			_touchOffset = (Vector2) transform.position - ScreenToWorldPosition(eventData.position);

			if (_returnCoroutine != null)
			{
				StopCoroutine(_returnCoroutine);
			}

			if (OnTouchBeginEvent != null)
			{
				OnTouchBeginEvent(this);
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (_touchInfo == null)
			{
				return;
			}

			if (_touchInfo.pointerId != eventData.pointerId)
			{
				return;
			}

			transform.position = ScreenToWorldPosition(eventData.position) + _touchOffset;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (_touchInfo == null)
			{
				return;
			}

			if (_touchInfo.pointerId != eventData.pointerId)
			{
				return;
			}

			_touchInfo = null;

			if (OnTouchEndEvent != null)
			{
				OnTouchEndEvent(this);
			}
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			CursorManager.Instance.MouseOver(gameObject);
		}

		public void OnPointerExit(PointerEventData eventData)
		{
			CursorManager.Instance.MouseExit(gameObject);
		}

		#endregion

		private static Vector2 ScreenToWorldPosition(Vector2 screenPosition)
		{
			// The absolute value of the main camera's local z is used as the distance for
			// ScreenToWorldPoint, and the z of the result is dropped.
			float depth = Mathf.Abs(Camera.main.transform.localPosition.z);
			return Camera.main.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, depth));
		}

		private IEnumerator coroutine_Shake(Vector3 position)
		{
			float t = 0;
			HapticFeedback.Trigger(HapticFeedbackPattern.NotificationWarning);
			while (t < 0.5f)
			{
				float time = t / 0.5f;
				// The jitter is at most 0.02 on each axis and shrinks linearly to zero over 0.5
				// seconds of LocalDeltaTime. A 0.3 second tween back to the initial position
				// follows.
				transform.position = position + new Vector3(Random.Range(-0.02f, 0.02f), Random.Range(-0.02f, 0.02f)) * (1 - time);
				t += LocalDeltaTime;
				yield return null;
			}

			yield return Easing.tweenPosition_cr(transform, false, transform.position, _initialPosition, 0.3f, Easing.Type.QuadOut);
		}
	}
}
