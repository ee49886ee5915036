/*
 * Drives vertical scrolling of the LevelCamera with touch drags. Scroll position is the negated
 * camera y, limited by ranges taken from ContentNode camera regions. TouchInputManager events set
 * the position during a drag. After release, the remaining velocity decays and ElasticClamp damps
 * overshoot past the limits. The maximum grows as nodes start. Scrolling freezes during
 * ContentSequence transitions, and on the first frame after one it resyncs to wherever the camera
 * ended up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StripScroller : AbstractMonoBehaviour
{
    [SerializeField] private float _scrollInertia = 5f;
    [SerializeField] private float _elasticStrength = 1f;
    [SerializeField] private ContentNode[] _nodes;
    [SerializeField] private ContentNode _startNode;
    [SerializeField] private ContentNode _startMaxNode;
    [SerializeField] private ContentNode _endNode;
    [SerializeField] private Touchable[] _touchableIgnoreList;
    [SerializeField] private bool _startEnabled;

    /// <summary>
    /// Sign convention: each LateUpdate sets the camera y to -_scrollPosition, so larger values
    /// move the camera down.
    /// </summary>
    private float _scrollPosition;
    private float _minScrollPosition;
    private float _maxScrollPosition;
    /// <summary>
    /// World units added once per LateUpdate while not dragging.
    /// </summary>
    private float _scrollVelocity;
    private TouchInfo _currentTouch;
    private bool _isScrollingEnabled;
    /// <summary>
    /// OnNodeStart never checks which node fired. This counter makes the nth start event read
    /// _nodes[n].
    /// </summary>
    private int _currentNodeIndex;

    private ContentSequence _contentSequence;

    private bool _animating;
    private bool _wasTransitioningLastFrame;
    private float _dragStartPosition;
    private float _lastTouchingTime;

    public float NormalizedScrollValue { get { return MathUtils.GetPercentage(_minScrollPosition, _maxScrollPosition, _scrollPosition); } }

    public float ScrollPosition
    {
        get { return _scrollPosition; }
        set { _scrollPosition = value; }
    }

    private bool _isDragging { get { return _currentTouch != null; } }
    /// <summary>
    /// Stays false if no ContentSequence was found in Awake.
    /// </summary>
    private bool _isTransitioning { get { return _contentSequence != null && _contentSequence.CurrentState == ContentSequence.State.Transition; } }


    /////////////
    //// BASIC MONOBEHAVIOUR METHODS
    /////////////

    protected override void Awake()
    {
        base.Awake();
        for (int i = 0; i < _nodes.Length; i++)
        {
            // All nodes share one handler, and it advances _currentNodeIndex.
            _nodes[i].OnStartEvent += OnNodeStart;
        }

        _contentSequence = FindObjectOfType<ContentSequence>();
    }

    protected override void Start()
    {
        base.Start();

        TouchInputManager.Instance.OnTouchBeginEvent += OnTouchBegin;
        TouchInputManager.Instance.OnTouchingEvent += OnTouching;
        TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;

        if (_startNode != null)
        {
            if (_startNode.CameraRegionComponent == null)
            {
                Debug.LogWarning("Node " + _startNode.name + " does not have a camera region");
                // Returning here also skips the max node and _startEnabled, so scrolling stays
                // disabled until EnableScrolling is called.
                return;
            }

            // Example: a start region centred at y 3 gives a minimum of -3, with the camera at y
            // 3.
            _minScrollPosition = -_startNode.CameraRegion.Center.y;
            _scrollPosition = _minScrollPosition;
        }

        if (_startMaxNode != null)
        {
            if (_startMaxNode.CameraRegionComponent == null)
            {
                Debug.LogWarning("Node " + _startMaxNode.name + " does not have a camera region");
                return;
            }

            _maxScrollPosition = -_startMaxNode.CameraRegion.Center.y;
        }

        if (_startEnabled)
        {
            _isScrollingEnabled = true;
        }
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

        // Completes the end node only while it is Started, once the scroll reaches its region
        // centre.
        if (_endNode != null &&
            _endNode.CurrentState == ContentNode.State.Started &&
            _scrollPosition >= -_endNode.CameraRegion.Center.y)
        {
            _endNode.CompleteNode();
        }

        // Drops a drag the manager no longer reports as touching, in case an end event was missed.
        if (_currentTouch != null && !TouchInputManager.Instance.IsTouching)
        {
            Debug.Log("Something went wrong. Unregistering touch.", this);
            _currentTouch = null;
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        // Scrolling stops during transitions and while coroutine_Return animates the camera.
        if (_isScrollingEnabled && !_isTransitioning && !_animating)
        {
            if (!_isDragging)
            {
                _scrollPosition += _scrollVelocity;
                // Example: inertia 5 at 60 fps removes about 8% of the velocity per frame.
                _scrollVelocity = Mathf.Lerp(_scrollVelocity, 0, Time.deltaTime * _scrollInertia);
            }

            // Runs during drags too, so dragging past a limit is compressed logarithmically.
            _scrollPosition = ElasticClamp(_scrollPosition, _minScrollPosition, _maxScrollPosition, _elasticStrength);

            // After a transition, the camera position is taken as the new scroll position instead
            // of being overwritten, and momentum is cleared.
            if (_wasTransitioningLastFrame)
            {
                _scrollPosition = -LevelCamera.Instance.transform.position.y;
                _scrollVelocity = 0;
                if (_scrollPosition != Mathf.Clamp(_scrollPosition, _minScrollPosition, _maxScrollPosition))
                {
                    StartCoroutine(coroutine_Return());
                }
                _wasTransitioningLastFrame = false;
            } else
            {
                LevelCamera.Instance.transform.position = LevelCamera.Instance.transform.position.Set(y: -_scrollPosition);
            }
        }

        // Recorded after the block, so the resync branch runs once on the first frame the
        // transition has ended.
        _wasTransitioningLastFrame = _isTransitioning;
    }


    /////////////
    //// CUSTOM ENUMERATOR
    /////////////

    private IEnumerator coroutine_Return()
    {
        // _animating keeps LateUpdate from writing the camera during the 0.5 s ease-out-sine move
        // toward y = -_scrollPosition.
        _animating = true;

        float startTime = Time.time;
        float endTime = startTime + 0.5f;
        Vector3 startPosition = LevelCamera.Instance.transform.position;

        while(Time.time < endTime)
        {
            float t = Mathf.InverseLerp(startTime, endTime, Time.time);
            t = Easing.EaseOutSine(0, 1, t);
            LevelCamera.Instance.transform.position = Vector3.Lerp(startPosition, LevelCamera.Instance.transform.position.Set(y: -_scrollPosition), t);
            yield return null;
        }

        _animating = false;
    }


    /////////////
    //// PUBLIC METHODS
    /////////////

    public void EnableScrolling()
    {
        // Cleared so leftover momentum does not jump the strip when scrolling resumes.
        _scrollVelocity = 0;
        _isScrollingEnabled = true;
    }

    public void DisableScrolling()
    {
        _isScrollingEnabled = false;
    }

    /// <summary>
    /// Only the minimum is recomputed, and _startNode must be assigned.
    /// </summary>
    public void RecalculatePositions()
    {
        _minScrollPosition = -_startNode.CameraRegion.Center.y;
    }

    public void SetMaxScrollNode(ContentNode node)
    {
        Debug.Log("Strip Scroller now scrolls to Node " + node.name, node);
        float y = -node.CameraRegion.Center.y;
        // The maximum only grows. Example: with max 5, a node centred at y -12 gives 12 and raises
        // it to 12.
        if (y > _maxScrollPosition)
        {
            _maxScrollPosition = y;
        }
    }


    /////////////
    //// EVENTS
    /////////////

    private void OnNodeStart()
    {
        Debug.Log("Strip Scroller started Node " + _nodes[_currentNodeIndex].name, _nodes[_currentNodeIndex]);
        float y = -_nodes[_currentNodeIndex].CameraRegion.Center.y;
        if (y > _maxScrollPosition)
        {
            _maxScrollPosition = y;
        }

        _currentNodeIndex++;
    }

    private void OnTouchBegin(TouchInfo touch)
    {
        // A drag starts only on empty space or an ignored Touchable, and only when no drag is
        // already active, so other fingers are ignored.
        if (IsEmptyTarget(touch.targetTouchable) && _currentTouch == null)
        {
            _currentTouch = touch;
            _dragStartPosition = _scrollPosition;
            _lastTouchingTime = Time.time;
        }
    }

    private void OnTouching(TouchInfo touch)
    {
        if (_currentTouch != null && touch.fingerId == _currentTouch.fingerId)
        {
            // Position comes from the total drag since the touch began. Velocity is the last
            // frame's delta and becomes momentum on release. Dragging up raises the scroll value
            // and lowers the camera, so content follows the finger.
            _scrollPosition = _dragStartPosition + ScreenToWorldVector(touch.lifetimeDeltaPosition).y;
            _scrollVelocity = ScreenToWorldVector(touch.deltaPosition).y;

            _lastTouchingTime = Time.time;
        }
    }

    private void OnTouchEnd(TouchInfo touch)
    {
        if (_currentTouch != null && touch.fingerId == _currentTouch.fingerId)
        {
            _currentTouch = null;

            // A release after holding still for more than 0.3 s drops the momentum, so a paused
            // finger does not fling.
            if (Time.time - _lastTouchingTime > 0.3f)
            {
                _scrollVelocity = 0;
            }
        }
    }


    /////////////
    //// PRIVATE/PROTECTED METHODS
    /////////////

    private bool IsEmptyTarget(Touchable touchable)
    {
        if (touchable == null)
        {
            return true;
        }

        foreach (Touchable t in _touchableIgnoreList)
        {
            if (touchable == t)
            {
                return true;
            }
        }

        return false;
    }

    private Vector2 ScreenToWorldVector(Vector2 screenDelta)
    {
        // Measures the world distance covered by one screen pixel at the camera's zoom distance.
        // Screen deltas times that give world movement.
        Vector2 desiredZero = LevelCamera.Instance.Camera.ScreenToWorldPoint(new Vector3(0, 0, LevelCamera.Instance.DistanceZoom));
        Vector2 desiredOne = LevelCamera.Instance.Camera.ScreenToWorldPoint(new Vector3(0, 1, LevelCamera.Instance.DistanceZoom));
        float worldHeightInSomething = Vector2.Distance(desiredZero, desiredOne);

        return screenDelta * worldHeightInSomething;
    }

    /// <summary>
    /// Overshoot d becomes log10(1 + d) * strength. Example: min 0, value -9 and strength 1 give
    /// -1. Applied every frame, so overshoot keeps shrinking.
    /// </summary>
    private static float ElasticClamp(float value, float min, float max, float strength)
    {
        if (value < min)
        {
            value = min - (Mathf.Log10(1 + Mathf.Abs(value - min)) * strength);
        }
        else if (value > max)
        {
            value = (Mathf.Log10(1 + value - max) * strength) + max;
        }

        return value;
    }


}
