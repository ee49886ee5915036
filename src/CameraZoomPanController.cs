/*
 * Turns one- and two-finger touches into pan and pinch-zoom of a camera region. Zoom 1 shows the
 * whole outer region and maximum zoom shows the inner region's size. Touch handlers only record
 * finger positions, anchor offsets and a per-frame pan step. Update applies inertia and elastic
 * limits and rebuilds the region, and LateUpdate passes it to LevelCamera.
 */
using UnityEngine;

public class CameraZoomPanController : AbstractMonoBehaviour
{
	private const float SCROLL_INERTIA = 5.0f;

	[SerializeField] private Camera _camera = null;

	[Header("Regions")]
	[SerializeField] private CameraRegionComponent _outer = null;
	[SerializeField] private CameraRegionComponent _inner = null;
	[SerializeField] private CameraRegionComponent _cameraRegionComplete = null;

	private float _zoomValue = 0.0f;
	public float NormalizedZoomValue
	{
		// 0 at zoom 1 and 1 at maximum zoom; e.g. maximum 4 and zoom 2.5 give 0.5.
		get { return (_zoomValue - 1.0f) / (_maxZoom - 1.0f); }
	}

	private float _touchZoom = 0.0f;
	private float _touchZoomDistance = 0.0f;
	private float _maxZoom = 0.0f;
	private float _lastTouchingTime = 0.0f;

	private Vector2 _panPosition = Vector2.zero;
	private Vector2 _firstTouchPosition = Vector2.zero;
	private Vector2 _secondTouchPosition = Vector2.zero;
	private Vector2 _panOffset = Vector2.zero;
	private Vector2 _panVelocity = Vector2.zero;

	private Bounds _bounds;

	private TouchInfo _firstTouch;
	private TouchInfo _secondTouch;

	private CameraRegion _currentRegion;

	protected override void Start()
	{
		base.Start();

		TouchInputManager.Instance.OnTouchBeginEvent += OnTouchBegin;
		TouchInputManager.Instance.OnTouchingEvent += OnTouching;
		TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;

		CameraRegion region = new CameraRegion(_outer.region);
		region.Position = Vector3.zero;

		_bounds = region.Bounds;

		// Zoom is the outer width divided by the view width, so starting at the maximum sizes the
		// view to the inner region.
		_maxZoom = _outer.region.Size.x / _inner.region.Size.x;
		_zoomValue = _maxZoom;

		_currentRegion = new CameraRegion(_inner.region);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (TouchInputManager.Instance != null)
		{
			TouchInputManager.Instance.OnTouchBeginEvent -= OnTouchBegin;
			TouchInputManager.Instance.OnTouchingEvent -= OnTouching;
			TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
		}
	}
	protected override void Update()
	{
		base.Update();

		// Clears finger tracking when the input manager reports no touch, so a missed end event
		// cannot leave a finger registered.
		if (_firstTouch != null && !TouchInputManager.Instance.IsTouching)
		{
			Debug.Log("Something went wrong. Unregistering touch.", this);
			_firstTouch = null;
			_secondTouch = null;
		}

		if (_firstTouch == null)
		{
			// With no finger down the pan step decays toward zero. The step added next is scaled
			// by zoom divided by the maximum, e.g. zoom 2 of 4 halves it.
			_panVelocity = Vector2.Lerp(_panVelocity, Vector2.zero, Time.deltaTime * SCROLL_INERTIA);
		}

		// Move
		_panPosition += _panVelocity * Mathf.Clamp(_zoomValue, 1.0f, _maxZoom) / _maxZoom;

		// Zoom
		_zoomValue = ElasticClamp(_zoomValue, 1, _maxZoom, 1.0f);

		// This first pass only supplies Size at the new zoom for the pan limits; the region is
		// rebuilt after clamping.
		_currentRegion = new CameraRegion(_inner.region);
		_currentRegion.Position = _outer.region.Position - (Vector3)_panPosition;
		_currentRegion.Size = _outer.region.Size / _zoomValue;

		_currentRegion.Recalculate();


		// Clamp pan position with new zoom value
		if (_zoomValue > 1)
		{
			// The limits keep the view inside the outer bounds. At zoom 1 or less the view fills
			// them, so pan is pulled back to zero.
			Vector2 min = (Vector2)_bounds.min + _currentRegion.Size / 2.0f;
			Vector2 max = (Vector2)_bounds.max - _currentRegion.Size / 2.0f;
			_panPosition = ElasticClamp(_panPosition, min, max, 1.0f);
		}
		else
		{
			_panPosition = ElasticClamp(_panPosition, Vector2.zero, Vector2.zero, 1.0f);
		}

		_currentRegion.Size = _outer.region.Size / _zoomValue;
		_currentRegion.Position = _outer.region.Position - (Vector3)_panPosition;
		_currentRegion.Recalculate();
	}
	protected override void LateUpdate()
	{
		base.LateUpdate();

		if (_currentRegion != null)
		{
			LevelCamera.Instance.Set(_currentRegion);
		}
	}

	private void OnOneFingerDrag(TouchInfo touch)
	{
		// The step is the gap between the current pan and where the anchored finger puts it;
		// Update adds it once per frame.
		_panVelocity = _firstTouchPosition + _panOffset - _panPosition;
		_lastTouchingTime = Time.time;
	}
	private void OnTwoFingerDrag(TouchInfo touch)
	{
		float zoomWidth = Vector3.Distance(_firstTouchPosition, _secondTouchPosition);
		// Zoom scales with finger spread since the pinch began: start distance 2 at zoom 2, spread
		// to 3, gives zoom 3.
		float newValue = zoomWidth / _touchZoomDistance * _touchZoom;

		_panVelocity = Vector2.Lerp(_firstTouchPosition, _secondTouchPosition, 0.5f) + _panOffset - _panPosition;
		_zoomValue = newValue;

		_lastTouchingTime = Time.time;
	}

	private void OnTouchBegin(TouchInfo touch)
	{
		if (_firstTouch == null)
		{
			_firstTouch = touch;
			_firstTouchPosition = ScreenToWorldPosition(touch.position);
			_panOffset = _panPosition - _firstTouchPosition;
			_panVelocity = Vector2.zero;

			_lastTouchingTime = Time.time;
		}
		else if (_secondTouch == null)
		{
			_secondTouch = touch;
			_secondTouchPosition = ScreenToWorldPosition(touch.position);
			// A second finger re-anchors on the midpoint and records the pinch baseline; a third
			// or later finger is ignored.
			_panOffset = _panPosition - Vector2.Lerp(_firstTouchPosition, _secondTouchPosition, 0.5f);
			_touchZoom = _zoomValue;
			_touchZoomDistance = Vector3.Distance(_firstTouchPosition, _secondTouchPosition);
			_panVelocity = Vector2.zero;

			_lastTouchingTime = Time.time;
		}
	}
	private void OnTouching(TouchInfo touch)
	{
		if (_firstTouch != null)
		{
			if (_secondTouch != null)
			{
				if (touch.fingerId == _secondTouch.fingerId)
				{
					_secondTouchPosition = ScreenToWorldPosition(touch.position);
					OnTwoFingerDrag(touch);
					return;
				}
				else if (touch.fingerId == _firstTouch.fingerId)
				{
					_firstTouchPosition = ScreenToWorldPosition(touch.position);
					OnTwoFingerDrag(touch);
					return;
				}
			}

			if (touch.fingerId == _firstTouch.fingerId)
			{
				_firstTouchPosition = ScreenToWorldPosition(touch.position);
				OnOneFingerDrag(touch);
				return;
			}
		}
	}
	private void OnTouchEnd(TouchInfo touch)
	{
		if (_firstTouch != null)
		{
			if (_secondTouch != null)
			{
				if (touch.fingerId == _secondTouch.fingerId)
				{
					_secondTouch = null;
					_panOffset = _panPosition - _firstTouchPosition;
					return;
				}
				else if (touch.fingerId == _firstTouch.fingerId)
				{
					// Lifting the first of two fingers promotes the second and re-anchors, so
					// panning continues without a jump.
					_firstTouch = _secondTouch;
					_firstTouchPosition = _secondTouchPosition;
					_panOffset = _panPosition - _firstTouchPosition;
					_secondTouch = null;
					return;
				}
			}
			else if (touch.fingerId == _firstTouch.fingerId)
			{
				_firstTouch = null;

				// A finger that was still for over 0.3 s before lifting loses its step, so only a
				// moving release leaves inertia.
				if (Time.time - _lastTouchingTime > 0.3f)
				{
					_panVelocity = Vector2.zero;
				}
			}
		}
	}

	private Vector2 ScreenToWorldPosition(Vector2 screenPosition)
	{
		// Scales pixels by the inner region's width whatever the zoom, with no origin shift,
		// because only differences between touch positions are used.
		float factor = _inner.region.Size.x / Screen.width;
		return screenPosition * factor;
	}
	private static float ElasticClamp(float value, float min, float max, float strength = 1.0f)
	{
		if (value < min)
		{
			// Overshoot is compressed rather than cut: min 1 and value 0.5 give 1 - log10(1.5) ≈
			// 0.824, and later frames pull it closer to min.
			value = Mathf.Lerp(value, min - Mathf.Log10(1f + Mathf.Abs(value - min)), strength);
		}
		else if (value > max)
		{
			// Example: max 4 and value 5 give 4 + log10(2) ≈ 4.301.
			value = Mathf.Lerp(value, Mathf.Log10(1f + (value - max)) * strength + max, strength);
		}

		return value;
	}
	private static Vector2 ElasticClamp(Vector2 value, Vector2 min, Vector2 max, float strength = 1.0f)
	{
		return new Vector2(
			ElasticClamp(value.x, min.x, max.x, strength),
			ElasticClamp(value.y, min.y, max.y, strength)
			);
	}

	private void OnDrawGizmos()
	{
		if (_currentRegion != null)
		{
			Gizmos.DrawWireCube(_currentRegion.Center, _currentRegion.Size);
		}
	}
}
