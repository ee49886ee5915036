/*
 * Turns the clock face into a rotary input. Touch drags and the left controller stick become an
 * angle around the clock centre. Successive angles become shortest-arc deltas, and each delta is
 * added to TotalDelta, which sets the hand rotations every frame and is broadcast through
 * OnChangedEvent. Only one pointer is tracked at a time. The stick needs one frame to record its
 * starting angle before it produces deltas.
 */
using UnityEngine;
using UnityEngine.EventSystems;



namespace Levels.Minigames.AnalogClock
{
	public class AnalogClockMinigame : ControllerInputMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public delegate void OnChangeHandler(float delta);
        public event OnChangeHandler OnChangedEvent;

        /// <summary>
        /// One unit of TotalDelta is one full turn of the minute hand: Minutes is TotalDelta * 60,
        /// and Hours works back to TotalDelta itself.
        /// </summary>
        public float TotalDelta { get; set; }
        public float Seconds { get { return Minutes * 60; } }
        public float Minutes { get { return TotalDelta * 60; } }
        public float Hours { get { return Minutes / 60; } }


        private const float HOURS_TO_DEGREES            = 30f;
        private const float MINUTES_TO_DEGREES          = 6f;
        private const float SECONDS_TO_DEGREES          = 6f;
        /// <summary>
        /// 0.05 turns is 3 minutes, so the minute hand starts 18 degrees past twelve.
        /// </summary>
        private const float START_DELTA                 = 0.05f;

		[SerializeField] private Transform _hourHand    = null;
		[SerializeField] private Transform _minuteHand  = null;
		[SerializeField] private Transform _secondHand  = null;

        private PointerEventData _currentTouch;
		private bool _isInteractable                        = true;
		private float _lastTouchNormalizedRotation;
		private float _previousHapticRotation;
		private bool _wasRotating;


		protected override void Awake()
		{
			base.Awake();
			TotalDelta                          = START_DELTA;
		}

		protected override void Update()
		{
			base.Update();

			// Negative z turns the hands clockwise. Per unit of TotalDelta, the hour hand moves 30
			// degrees, the minute hand 360 and the second hand 21600, which is 60 full turns.
			if (_hourHand != null)      { _hourHand.localRotation    = Quaternion.Euler(0f, 0f, -(Hours * 30)); }
			if (_minuteHand != null)    { _minuteHand.localRotation  = Quaternion.Euler(0f, 0f, -(Minutes * 6)); }
			if (_secondHand != null)    { _secondHand.localRotation  = Quaternion.Euler(0f, 0f, -(Seconds * 6)); }
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			if (!_isInteractable || !ControllerInputEnabled) { return; }

			float minMagnitude                                  = 0.8f;
            // The stick counts only past 0.8 deflection; its squared magnitude is compared with
            // 0.64.
            bool isInput = Mathf.Abs(ControllerUtils.RawLeftAxis.sqrMagnitude) > minMagnitude * minMagnitude && ControllerUtils.RawLeftAxis != Vector2.zero;

			if (isInput)
			{
				if (!_wasRotating)
				{
					// The first qualifying frame only stores the angle, so grabbing the stick in
					// any direction does not make the clock jump.
					_lastTouchNormalizedRotation                = GetNormalizedRotationFromInput(ControllerUtils.RawLeftAxis);
					_wasRotating                                = true;
				}
				else
				{
					float delta = GetDelta(GetNormalizedRotationFromInput(ControllerUtils.RawLeftAxis));
					AddDelta(delta);
				}
			}
			else
			{
				_wasRotating = false;
			}
		}

        public void OnPointerDown(PointerEventData eventData)
        {
			if (!_isInteractable) { return; }

            // A second finger is ignored until the first lifts; OnDrag and OnPointerUp compare
            // against this stored event object.
            if (_currentTouch != null) { return; }

            _currentTouch                       = eventData;

			_lastTouchNormalizedRotation        = GetNormalizedRotationFromPoint(_currentTouch.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (eventData != _currentTouch) { return; }

            float delta = GetDelta(GetNormalizedRotationFromPoint(eventData.position));
            AddDelta(delta);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (_currentTouch != eventData) { return; }

            _currentTouch                       = null;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            CursorManager.Instance.MouseOver(gameObject);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            CursorManager.Instance.MouseExit(gameObject);
        }

        private void AddDelta(float delta)
        {
            TotalDelta                                          += delta;

            // 5/60 of a turn is five minutes on the face, so a haptic tick fires after every five
            // minutes of hand travel in either direction.
            if (Mathf.Abs(TotalDelta - _previousHapticRotation) > 5f / 60 )
            {
				if (_isInteractable) { HapticFeedback.Trigger(HapticFeedbackPattern.SelectionChange); }
				_previousHapticRotation = TotalDelta;
			}

            if (OnChangedEvent != null) { OnChangedEvent.Invoke(delta); }
        }

		public void SetInteractable(bool isInteractable)
		{
			if (isInteractable == _isInteractable) { return; }

			Collider2D collider = GetComponent<Collider2D>();
			if (collider != null)
			{
				collider.enabled = isInteractable;
			}

			_isInteractable			= isInteractable;
		}


		/// <summary>
		/// Picks the shorter way round between the stored angle and the new one, then stores the
		/// new angle. Example: last 0.95 and new 0.05 give reverse 0.9 and clockwise 0.1, so the
		/// result is +0.1 rather than -0.9. Positive means clockwise.
		/// </summary>
		private float GetDelta(float normalizedRotation)
		{
			float reverseDelta						= Mathf.Repeat(_lastTouchNormalizedRotation - normalizedRotation, 1f);
			float clockwiseDelta					= Mathf.Repeat(normalizedRotation - _lastTouchNormalizedRotation, 1f);

			float delta                             = reverseDelta < clockwiseDelta ? -reverseDelta : clockwiseDelta;

			_lastTouchNormalizedRotation						= normalizedRotation;

			return delta;
		}

		private float GetNormalizedRotationFromInput(Vector2 input)
		{
			// Adding 180 maps Atan2 onto 0..360, and subtracting from 360 makes clockwise motion
			// increase. For the same direction, the stick's angle sits half a turn from the
			// pointer's, which has no effect because only differences are used.
			float rotation							= Mathf.Atan2(input.y, input.x) * Mathf.Rad2Deg + 180f;
			rotation								= 360 - rotation;
			return rotation / 360;
		}

		private float GetNormalizedRotationFromPoint(Vector2 screenPoint)
		{
			Vector2 screenCenter                    = LevelCamera.Instance.Camera.WorldToScreenPoint(transform.position);

			float rotation                          = Mathf.Atan2(screenCenter.y - screenPoint.y, screenCenter.x - screenPoint.x) * Mathf.Rad2Deg + 180f;
			rotation								= 360 - rotation;
			return rotation / 360;
		}
	}
}
