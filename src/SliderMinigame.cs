/*
 * Runs a spring-back slider: dragging the handle sets a value in [-1, 1], and the handle sits at
 * _length times that value along local x. Once released, the value eases back to 0. Only the
 * finger that began the drag moves it, and OnChangedEvent fires on every frame the value changes,
 * including during the return.
 */
using UnityEngine;

public class SliderMinigame : AbstractMonoBehaviour
{
    public float Value { get; private set; }

    public delegate void SliderAction(float value);
    public SliderAction OnChangedEvent;

    private const float RETURN_SMOOTHING = 2.5f;

    [SerializeField]
    private Touchable _handleInput;

    [SerializeField]
    private Transform _handleVisual;

    [SerializeField]
    private float _length = 512f;

    private TouchInfo _currentTouch;
    private bool _isTouching { get { return _currentTouch != null; } }

    /// <summary>
    /// Gap between the grab point and the current value, so grabbing the handle off-centre does not
    /// make it jump.
    /// </summary>
    private float _touchOffset;
    private float _targetValue;

    protected override void Start()
    {
        base.Start();
        _handleInput.OnDragBeginEvent += OnDragBegin;
        _handleInput.OnDragEvent += OnDrag;
        _handleInput.OnDragEndEvent += OnDragEnd;
    }

    protected override void Update()
    {
        base.Update();
        if (!_isTouching)
        {
            // Exponential ease toward 0: each frame closes 2.5 × deltaTime of the gap, so a value
            // of 1 falls to roughly 0.08 after one second.
            _targetValue = Mathf.Lerp(_targetValue, 0f, Time.deltaTime * RETURN_SMOOTHING);
        }
        if (Value != _targetValue && OnChangedEvent != null)
        {
            // Handlers receive the new value while Value still holds the previous one.
            OnChangedEvent.Invoke(_targetValue);
        }
        Value = _targetValue;
        // With _length 512 and Value 0.5, the handle sits at local x 256.
        _handleVisual.transform.SetLocalPosition(x: _length * Value);
    }

    private void OnDragBegin(TouchInfo touch)
    {
        if (_isTouching)
        {
            return;
        }
        _currentTouch = touch;
        _touchOffset = ScreenPointToNormalizedValue(touch.position) - _targetValue;
    }

    private void OnDrag(TouchInfo touch)
    {
        if (!_isTouching)
        {
            return;
        }
        if (_currentTouch.fingerId != touch.fingerId)
        {
            return;
        }
        _targetValue = Mathf.Clamp(ScreenPointToNormalizedValue(touch.position) - _touchOffset, -1f, 1f);
    }

    private void OnDragEnd(TouchInfo touch)
    {
        if (!_isTouching)
        {
            return;
        }
        if (_currentTouch.fingerId != touch.fingerId)
        {
            return;
        }
        _currentTouch = null;
    }

    private float ScreenPointToNormalizedValue(Vector2 screenPoint)
    {
        Vector2 centreLocalPlayerArea = LevelCamera.Instance.Camera.WorldToScreenPoint(transform.position);
        Vector2 rightLocalPlayerArea = LevelCamera.Instance.Camera.WorldToScreenPoint(transform.TransformPoint(Vector3.right * _length));
        // Maps screen x to 0 at the slider's centre and 1 at the point _length to its right,
        // without clamping, so a point _length / 2 to the left gives about -0.5.
        return InverseLerpUnclamped(centreLocalPlayerArea.x, rightLocalPlayerArea.x, screenPoint.x);
    }

    private float InverseLerp(float a, float b, float value)
    {
        return Mathf.Clamp((value - a) / (b - a), -1, 1);
    }

    private float InverseLerpUnclamped(float a, float b, float value)
    {
        return (value - a) / (b - a);
    }
}
