/*
 * One row of the dial puzzle: two images tiled side by side that the player slides by dragging, or
 * with the controller's left stick, wrapping within [0, domain). Every change goes through
 * SetValue, which wraps the value and raises OnInput with the row id and a solved flag. A drag
 * sets the value from finger travel and keeps a smoothed velocity, so a released row coasts, slows
 * down and eases into a nearby solved end. Setup must supply the id and domain first. Every 0.05
 * of travel plays a click and a haptic pulse.
 */
using Rewired.UI.ControlMapper;
using UnityEngine;
using static GameCore;

namespace Puzzles.Dial {
	public class DialPuzzleInputRow : ControllerInputMonoBehaviour
	{
		#region Events

		/// <summary>
		/// Receives the wrapped value, the id from Setup, and whether the row is currently solved.
		/// </summary>
		public delegate void InputEvent(float value, int id, bool isSolved);
		public InputEvent OnInput;
		#endregion

		#region Controller

		public bool InputEnabled { get; set; }

		#endregion

		#region Constants
		public const float SOLUTION_THRESHOLD = 0.1f;

		private const float VELOCITY_THRESHOLD = 0.01f;
		private const float PIXELS_PER_UNIT = 1024f;
		private const float SPIN_SENSITIVITY = 100;
		private const float SPIN_THRESHOLD = 0.01f;
		private const float INERTIA = 3;

		private const float MAGNETISE_SOLUTION_SENSITIVIY = 3;

		// Controller scroll acceleration
		private const float CONTROLLER_SCROLL_SPEED = 0.5f;
		private const float CONTROLLER_SCROLL_SPEED_HIGH = 1.0f;
		#endregion

		#region Properties

		[SerializeField] Touchable _touchable;
		[SerializeField] RectTransform _imageLeft;
		[SerializeField] RectTransform _imageRight;

		[SerializeField] [Header("Audio")] FMODUnity.StudioEventEmitter _sfxClick;

		[SerializeField] [Header("Controller")] GameObject _selectionBorder;

		private float _value;
		private TouchInfo _touchInfo;
		private float _velocity;
		private float _touchDownValue;
		private Plane _plane;

		private int _id;
		private float _initialValue;
		private float _domain;

		private float _lastClickPosition;

		#endregion

		#region Lifecycle

		protected override void Awake() {
			base.Awake();
			_touchable.OnDragBeginEvent += this.OnDragBegin;
			_touchable.OnDragEvent += this.OnDrag;
			_touchable.OnDragEndEvent += this.OnDragEnd;

			// Plane facing the camera through the row's position, used by GetWorldPoint to turn
			// screen points into world points.
			_plane = new Plane(Vector3.back, transform.position);

			_selectionBorder.gameObject.SetActive(false);

			GameCore.OnInputTypeChanged += this.InputTypeChanged;
			InputEnabled = true;
		}

		private bool IsTouching { get { return _touchInfo != null; } }
		bool _debug_isTouching = false;

		protected override void OnDestroy()
		{
			base.OnDestroy();
			GameCore.OnInputTypeChanged -= this.InputTypeChanged;
		}

		private void InputTypeChanged(InputType input)
		{
			// After a switch of input type, the border shows only if controller input is still
			// enabled for this row.
			_selectionBorder.gameObject.SetActive(ControllerInputEnabled);
		}

		/// <summary>
		/// Selecting a row with the controller enables its stick input and shows its border
		/// together.
		/// </summary>
		public bool Hovered {
			set {
				ControllerInputEnabled = value;
				_selectionBorder.gameObject.SetActive(value);
			}
		}

		protected override void Update() {
			base.Update();
			if (_touchInfo != null && !TouchInputManager.Instance.IsTouching) {
				// Raise a flag. Something went wrong. Start unregistering touches until this get's fixed.
				Debug.Log("Something went wrong. Unregistering touch.", this);
				_touchInfo = null;
			}

			// Set value depending on input type
			if (GameCore.UsingController)
			{
				if (ControllerInputEnabled && InputEnabled)
				{
					// The stick sets the velocity directly, reversed in x; the right trigger
					// raises the speed from 0.5 to 1.0 per unit of LocalDeltaTime, so a full stick
					// with no trigger moves half an image per unit.
					_velocity = -ControllerUtils.LeftAxis.x * LocalDeltaTime * Mathf.Lerp(CONTROLLER_SCROLL_SPEED, CONTROLLER_SCROLL_SPEED_HIGH, ControllerUtils.RightTrigger);
					SetValue(_value + _velocity);
				}
			}
			else if (!IsTouching)
			{
				// While moving faster than 0.01 the row coasts. Once slower, it eases toward 0
				// within 0.1 of 0, or toward the domain within 0.1 of the domain, which SetValue
				// wraps to 0. After this, velocity decays by deltaTime·3 per frame, about 5% at 60
				// fps.
				if (Mathf.Abs(_velocity) > VELOCITY_THRESHOLD) { SetValue(_value + _velocity); }
				else if (_value < SOLUTION_THRESHOLD) { SetValue(Mathf.Lerp(_value, 0, Time.deltaTime * INERTIA)); }
				else if (_value > _domain - SOLUTION_THRESHOLD) { SetValue(Mathf.Lerp(_value, _domain, Time.deltaTime * INERTIA)); }
				else { SetValue(_value + _velocity); }
			}

			//Decrease speed
			_velocity = Mathf.Lerp(_velocity, 0, Time.deltaTime * INERTIA);

			// Update image transforms
			float change = Mathf.Repeat(_value, 1f);
			// Only the fractional part positions the images, so one unit of value is one
			// 1024-pixel image width; value 2.25 puts the left image at -768 and the right at 256.
			_imageLeft.SetLocalPosition(change * PIXELS_PER_UNIT - PIXELS_PER_UNIT);
			_imageRight.SetLocalPosition(change * PIXELS_PER_UNIT);


			// A click sounds each time the value has moved more than 0.05 since the last click.
			if (InputEnabled && Mathf.Abs(_value - _lastClickPosition) > 0.05f) {
				_lastClickPosition = _value;
				HapticFeedback.Trigger(HapticFeedbackPattern.SelectionChange);
				_sfxClick.Play();
			}
		}
		#endregion

		#region Functions

		internal void Setup(int id, float domain)
		{
			// Starts between 40% and 60% of the domain, well away from both solved ends; domain 1
			// gives 0.4 to 0.6.
			float thresshold = domain * 0.4f;
			this._id = id;
			this._domain = domain;
			this._initialValue = Random.Range(thresshold, domain - thresshold);
			SetValue(_initialValue);
			// Matching the click position to the start value stops a click from firing on the
			// first frame.
			_lastClickPosition = _initialValue;
		}

		#endregion

		#region Input

		private void OnDragBegin(TouchInfo touch)
		{
			// A second finger is ignored while one is already dragging this row.
			if (_touchInfo != null) { return; }

			_touchInfo = touch;
			// Drags offset from the value at touch-down instead of adding deltas; clearing the
			// velocity stops any coasting when the row is grabbed.
			_touchDownValue = _value;
			_velocity = 0;
		}

		protected void OnDrag(TouchInfo touch)
		{
			if (!InputEnabled) { return; }

			if (_touchInfo == null || _touchInfo.fingerId != touch.fingerId) { return; }

			//Move
			float delta = (GetWorldPoint(touch.position) - GetWorldPoint(touch.startPosition)).x * 2f / transform.localScale.x;
			SetValue(_touchDownValue + delta);

			//Spin
			float velocity = (GetWorldPoint(touch.position + touch.deltaPosition) - GetWorldPoint(touch.position)).x;
			// The velocity is the world x covered by the latest touch delta; at 60 fps,
			// deltaTime·100 exceeds 1, so Lerp clamps and takes the new value outright.
			_velocity = Mathf.Lerp(_velocity, velocity, Time.deltaTime * SPIN_SENSITIVITY);
		}

		private void OnDragEnd(TouchInfo touch)
		{
			if (_touchInfo == null || _touchInfo.fingerId != touch.fingerId) { return; }
			_touchInfo = null;

			// Slow releases stop dead instead of creeping on.
			if (Mathf.Abs(_velocity) < SPIN_THRESHOLD) { _velocity = 0f; }
		}
		#endregion

		#region Event Casting

		private void SetValue(float value)
		{
			_value = value;

			// Repeat wraps into [0, domain), so with domain 1 a value of -0.05 becomes 0.95.
			_value = Mathf.Repeat(_value, _domain);
			if (OnInput != null) {
				// Both ends count as solved because the value wraps; with domain 1 that means
				// below 0.1 or above 0.9. The flag is reported only while the row is slower than
				// 0.01 and untouched.
				bool isSolved = _value < SOLUTION_THRESHOLD || _value > _domain - SOLUTION_THRESHOLD;
				isSolved &= Mathf.Abs(_velocity) < SPIN_THRESHOLD;
				OnInput(this._value, this._id, isSolved && !IsTouching);
			}
		}
		#endregion

		#region Utils

		private Vector2 GetWorldPoint(Vector2 screenPoint)
		{
			float distance = 0;
			Ray ray = Camera.main.ScreenPointToRay(screenPoint);
			if (_plane.Raycast(ray, out distance))
			{
				return ray.GetPoint(distance);
			}
			else
			{
				// When the ray misses the plane, the level camera's distance to the plane is used
				// as the depth for an unprojection.
				distance = _plane.GetDistanceToPoint(LevelCamera.Instance.Camera.transform.position);
				return LevelCamera.Instance.Camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, distance));
			}
		}
		#endregion
	}
}
