/*
 * Lets the player pull an object away from its start point along a direction that may swing within
 * an angular arc. Touch begin claims a single touch and records the grab offset. Drags turn the
 * touch into an angle and a progress value along the pull line. Update eases progress while no
 * touch is held and places the object from it. Releasing past the threshold locks the object,
 * tweens progress to 1 and then invokes OnCompleteAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Levels.WakeUp
{
  public class WakeUpLevelPanelPullPaintObject : AbstractMonoBehaviour
  {
    /// <summary>
    /// Progress that must be exceeded on release for the pull to complete.
    /// </summary>
    public const float DRAG_VALUE_THRESSHOLD = 0.5f;
    /// <summary>
    /// Length of a full pull in world units, since the base direction comes from the unit-length
    /// right axis.
    /// </summary>
    public const float DRAG_VALUE_MAX = 0.25f;
    
    [SerializeField]
    private Touchable _touchable;
    /// <summary>
    /// Degrees about z that rotate the object's right axis to give the base pull direction.
    /// </summary>
    [SerializeField]
    private float _direction;
    /// <summary>
    /// Largest angle in degrees, either side of the base direction, that the drag may follow.
    /// </summary>
    [SerializeField]
    private float _arcSize;
    [Header("Audio")]
    [SerializeField]
    private FMODUnity.StudioEventEmitter _sfx;

    public float Direction
    {
      get
      {
        return _direction;
      }
    }

    public float ArcSize
    {
      get
      {
        return _arcSize;
      }
    }
    
    public Action OnCompleteAction;

    private bool _isComplete;
    private bool _started;
    private float _dragValue;
    private float _dragAngle;
    private Vector2 _touchOffset;
    private Vector3 _startDirection;
    private Vector3 _startPosition;
    /// <summary>
    /// End of a full pull with the base direction rotated by the current drag angle, so the target
    /// swings with the drag.
    /// </summary>
    private Vector3 _endPosition { get => _startPosition + Quaternion.Euler(0f, 0f, _dragAngle) * _startDirection * DRAG_VALUE_MAX; }
    /// <summary>
    /// The touch currently dragging; null while released, which is when Update eases progress.
    /// </summary>
    private TouchInfo _touch;

    protected override void Awake()
    {
      base.Awake();
      _touchable.OnTouchBeginEvent += OnTouchBegin;
      _touchable.OnDragEvent += OnDrag;
      _touchable.OnTouchEndEvent += OnTouchEnd;
      _touchable.RegisterControllerCursorEvents();

      // Captured once here, so the start point and base direction stay fixed while the object
      // moves.
      _startPosition = transform.position;
      _startDirection = Quaternion.Euler(0f, 0f, _direction) * transform.right;
    }

    protected override void Update()
    {
      base.Update();

      if (!_isComplete && _touch == null)
      {
        _dragValue = MathUtils.FrameLerp(_dragValue, 0.3f, false);
      }

      transform.position = Vector3.Lerp(_startPosition, _endPosition, _dragValue);
    }

    private void OnTouchBegin(TouchInfo touch)
    {
      if (_isComplete)
      {
        return;
      }
      // A second touch is ignored while one is held.
      if (_touch != null)
      {
        return;
      }
      _touch = touch;
      // Keeps the gap between the object and the touch point so the object does not jump to the
      // finger.
      _touchOffset = (Vector2)_touchable.transform.position - GetTouchPosition(touch.position);

      if (_sfx != null) { _sfx.Play(); }
      Debug.Log("BEGGGINNNNNN");
      HapticFeedback.Trigger(HapticFeedbackPattern.ImpactMedium);
    }

    private void OnTouchEnd(TouchInfo touch)
    {
      if (_isComplete)
      {
        return;
      }
      // Only the touch that began the drag can end it.
      if (_touch != touch)
      {
        return;
      }
      _touch = null;

      // Completes only when the release comes past halfway; otherwise progress is left for Update
      // to ease.
      if (_dragValue > DRAG_VALUE_THRESSHOLD)
      {
        _isComplete = true;
        _touchable.enabled = false;
        StartCoroutine(coroutine_Complete());
      }
      HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
    }

    private void OnDrag(TouchInfo touch)
    {
      Vector3 touchPosition3D = GetTouchPosition(touch.position) + _touchOffset;
      Vector3 touchDirection = touchPosition3D - _startPosition;
      touchDirection.Normalize();

      // Signed angle about the forward axis, clamped to the arc; with an arc of 30, a touch at 50
      // degrees gives 30.
      _dragAngle = Vector3.SignedAngle(_startDirection, touchDirection, transform.forward);
      _dragAngle = Mathf.Clamp(_dragAngle, -_arcSize, _arcSize);
      // Projects the touch onto the pull line, where 0.2 units along a 0.25-unit pull gives 0.8.
      // Values below 0 are raised to 0 and values above 1 are kept, though Vector3.Lerp in Update
      // clamps the position at the end.
      _dragValue = InverseLerp(_startPosition, _endPosition, touchPosition3D);
      _dragValue = Mathf.Max(0f, _dragValue);
    }

    private Vector2 GetTouchPosition(Vector2 touchPosition)
    {
      // Depth from the camera to the object, so the screen point lands on the object's plane.
      float z = _touchable.transform.position.z - LevelCamera.Instance.Camera.transform.position.z;
      return LevelCamera.Instance.Camera.ScreenToWorldPoint(new Vector3(touchPosition.x, touchPosition.y, z));
    }

    private static float InverseLerp(Vector3 a, Vector3 b, Vector3 value)
    {
      Vector3 delta = b - a;
      // Unclamped projection ratio, so points beyond b give values above 1.
      return Vector3.Dot(value - a, delta) / Vector3.Dot(delta, delta);
    }

    private IEnumerator coroutine_Complete()
    {
      _touchable.UnregisterControllerCursorEvents();

      float fromDragValue = _dragValue;
      // Moves progress from its value at release to 1 over half a second.
      yield return Easing.TweenValue(fromDragValue, 1f, 0.5f, Easing.Type.QuadOut, value =>
      {
        _dragValue = value;
      });

      if (OnCompleteAction != null)
        OnCompleteAction();
    }
  }
}
