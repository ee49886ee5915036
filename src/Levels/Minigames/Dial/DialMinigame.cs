/*
 * Drives a dial whose value wraps within a domain. A drag sets the value from the finger's
 * world-space travel since touch-down and builds a spin velocity. After release, Update keeps
 * applying and decaying that velocity, and can pull the value onto the solution at either end.
 * Each SetValue reports the value, the dial's id and whether it counts as solved to OnInput. Setup
 * gives the dial its id, domain and random start.
 */
using UnityEngine;

using FMODUnity;

namespace Levels.Minigames.Dial
{
	public class DialMinigame : AbstractMonoBehaviour
	{
		public delegate void InputEvent(float value, int id, bool isSolved);
		public InputEvent OnInput;

		public bool InputEnabled 	                        { get { return _active; } set { _active = value; } }
		private bool IsTouching 				            { get { return _touchInfo != null; } }


		public const float SOLUTION_THRESHOLD               = 0.1f;

		private const float VELOCITY_THRESHOLD              = 0.1f;
		private const float PIXELS_PER_UNIT                 = 1024f;

		private const float SPIN_SENSITIVITY                = 100f;
		private const float SPIN_THRESHOLD                  = 0.01f;
		private const float INERTIA                         = 3f;
		private const float MAGNETISE_SOLUTION_SENSITIVIY   = 3f;


		[SerializeField] private bool _useSolutionThreshold = false;
		[SerializeField] private Touchable _touchable       = null;
		[SerializeField] private RectTransform _imageLeft   = null;
		[SerializeField] private RectTransform _imageRight  = null;

		[Header("Audio")]
		[SerializeField] private StudioEventEmitter _sfxClick = null;


		private float _value                                = 0f;
		private float _domain                               = 1f;
		private TouchInfo _touchInfo                        = null;
		private float _velocity                             = 0f;
		private float _touchDownValue                       = 0f;
		private Plane _plane;
		private bool _active                                = false;
		private int _id;
		private float _initialValue;
		private float _lastClickPosition;


		protected override void Awake()
		{
			base.Awake();

			_touchable.OnDragBeginEvent                 += OnDragBegin;
			_touchable.OnDragEvent 	                    += OnDrag;
			_touchable.OnDragEndEvent 	                += OnDragEnd;

			// The plane passes through the dial's position facing back, so screen points map onto
			// the dial's own depth.
			_plane                                      = new Plane(Vector3.back, transform.position);

			_active                                     = true;
		}

		protected override void Update()
		{
			base.Update();
			// If the input manager reports no touch while one is still held, the held touch is
			// dropped so the dial can coast again.
			if (_touchInfo != null && !TouchInputManager.Instance.IsTouching)
			{
				Debug.Log("Something went wrong. Unregistering touch.", this);
				_touchInfo = null;
			}

            if (!IsTouching)
			{
				if (Mathf.Abs(_velocity) > VELOCITY_THRESHOLD)
				{
					// Velocity is added once per frame, with no deltaTime factor.
					SetValue(_value + _velocity);
				}
				else if (_useSolutionThreshold)
				{
					// Within 0.1 of either end the value eases toward that end. Reaching the
					// domain wraps to 0 in SetValue, so both ends are the same solved point.
					if (_value < SOLUTION_THRESHOLD)
					{
						SetValue(Mathf.Lerp(_value, 0f, (Time.deltaTime * INERTIA)));
					}
					else if (_value > _domain - SOLUTION_THRESHOLD)
					{
						SetValue(Mathf.Lerp(_value, _domain, (Time.deltaTime * INERTIA)));
					}
					else
					{
						SetValue(_value + _velocity);
					}
				}
				else
				{
					SetValue(_value + _velocity);
				}
			}

			// Velocity decays every frame, including while touching.
			_velocity = Mathf.Lerp(_velocity, 0f, (Time.deltaTime * INERTIA));

			// Two images one PIXELS_PER_UNIT apart form a looping strip. For example, value 2.25
			// gives fraction 0.25, placing them at -768 and 256.
			float fraction = Mathf.Repeat(_value, 1f);
			_imageLeft.SetLocalPosition(fraction * PIXELS_PER_UNIT - PIXELS_PER_UNIT);
			_imageRight.SetLocalPosition(fraction * PIXELS_PER_UNIT);

			if (InputEnabled && _sfxClick != null && Mathf.Abs(_value - _lastClickPosition) > 0.05f)
			{
				_lastClickPosition = _value;
				_sfxClick.Play();
			}
		}


		public void Setup(int id, float domain)
		{
			// The start falls in the middle fifth of the domain, away from the solved ends; for a
			// domain of 5 that is between 2 and 3.
			float offset                            = domain * 0.4f;

			_id                                     = id;
			_domain                                 = domain;
			_initialValue                           = UnityEngine.Random.Range(offset, domain - offset);

			SetValue(_initialValue);
			_lastClickPosition                      = _initialValue;
		}


		private void OnDragBegin(TouchInfo touch)
		{
			if (_touchInfo != null) { return; }

			_touchInfo                              = touch;
			_touchDownValue                         = _value;
			_velocity                               = 0f;
		}

		protected void OnDrag(TouchInfo touch)
		{
			if (!_active) { return; }
			if (_touchInfo == null || _touchInfo.fingerId != touch.fingerId) { return; }

			// The delta is measured from the drag's start and added to the value at touch-down, so
			// the value follows the finger rather than accumulating. Dividing by the x scale
			// relates the finger's travel to the dial's size.
			float delta                             = ((GetWorldPoint(touch.position) - GetWorldPoint(touch.startPosition)).x * 2f) / transform.localScale.x;
			SetValue(_touchDownValue + delta);

			float spin                              = (GetWorldPoint(touch.position + touch.deltaPosition) - GetWorldPoint(touch.position)).x;
			// Lerp clamps its factor to 1, so at 60 fps (0.0167 × 100) the velocity jumps straight
			// to the current spin.
			_velocity                               = Mathf.Lerp(_velocity, spin, Time.deltaTime * SPIN_SENSITIVITY);
		}

		private void OnDragEnd(TouchInfo touch)
		{
			if (_touchInfo == null || _touchInfo.fingerId != touch.fingerId) { return; }

			_touchInfo = null;

			// Tiny release speeds are dropped, so the dial stops instead of creeping.
			if (Mathf.Abs(_velocity) < SPIN_THRESHOLD)
			{
				_velocity = 0f;
			}
		}

		private void SetValue(float value)
		{
			_value = value;
			_value = Mathf.Repeat(_value, _domain);

			
			if (OnInput != null)
			{
				// Solved needs all three conditions: near either end, nearly still, and not held.
				bool isSolved = _value < SOLUTION_THRESHOLD || _value > _domain - SOLUTION_THRESHOLD;
				bool hasStopped = Mathf.Abs(_velocity) < VELOCITY_THRESHOLD;
				OnInput.Invoke(_value, _id, isSolved && hasStopped && !IsTouching);
			}
		}


		private Vector2 GetWorldPoint(Vector2 screenPoint)
		{
			float enter = 0f;
			Ray ray  = Camera.main.ScreenPointToRay(screenPoint);

			if (_plane.Raycast(ray, out enter))
			{
				return ray.GetPoint(enter);
			}

			// When the ray misses the plane, the level camera's distance to the plane is used as
			// depth for a direct screen-to-world conversion.
			enter = _plane.GetDistanceToPoint(LevelCamera.Instance.Camera.transform.position);
			return LevelCamera.Instance.Camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, enter));
		}
	}
}
