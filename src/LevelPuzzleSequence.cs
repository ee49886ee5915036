/*
 * Runs a row of puzzles in a level, keeping the level camera on the puzzle being viewed and
 * letting horizontal drags flip back through puzzles already reached. Start places the camera on
 * the first puzzle and subscribes to the drag events. One frame later it hooks every puzzle's
 * completion event and disables all of the puzzles. Each frame, Update enables the active puzzle
 * only while it is the one viewed, and moves the camera either along the drag or toward the viewed
 * region. Completing a puzzle advances the active index, and may tween the camera to the new
 * puzzle while input is paused.
 */
using System.Collections;
using UnityEngine;

public class LevelPuzzleSequence : AbstractMonoBehaviour
{
    /// <summary>
    /// Multiplies LocalDeltaTime to give the step passed to Approach; a 1/60 s frame gives about
    /// 0.167.
    /// </summary>
    private const float CAMERA_SPEED = 10f;

    [System.Serializable]
    public class PuzzleProperties
    {
        public AbstractPuzzle puzzle;

        public static PuzzleProperties ToPuzzleProperty(AbstractPuzzle puzzle)
        {
            return new PuzzleProperties { puzzle = puzzle };
        }
    }

    [SerializeField]
    private bool _setCameraOnStart = true;

    [Space(10)]
    [SerializeField]
    private bool _automaticallyProgress = true;

    [SerializeField]
    private bool _allowInput = true;

    [SerializeField]
    private float _progressDelay = 2f;

    [SerializeField]
    private Easing.Type _progressEase = Easing.Type.ExpoOut;

    [SerializeField]
    private float _progressTime = 0.7f;

    [SerializeField]
    private LevelCamera _levelCamera;

    [Space(10)]
    [SerializeField]
    private PuzzleProperties[] _puzzles;

    /// <summary>
    /// Defaults to Active, the first enum value. Update and the drag handlers do nothing unless it
    /// is Active, and only nextPuzzle_cr sets it to Animating.
    /// </summary>
    private State _state;

    private bool _dragging;
    /// <summary>
    /// Signed drag distance measured in quarter screen widths; OnDragEnd commits the drag only when
    /// its magnitude is above 0.5, an eighth of the screen.
    /// </summary>
    private float _dragAmount;

    /// <summary>
    /// The furthest puzzle reached; drags may view it or earlier puzzles, never later ones.
    /// </summary>
    private int _activePuzzle;
    private int _viewingPuzzle;
    private int _nextViewingPuzzle;

    public PuzzleProperties[] Puzzles
    {
        get { return _puzzles; }
        set { _puzzles = value; }
    }

    public LevelCamera LevelCamera
    {
        get { return _levelCamera; }
        set { _levelCamera = value; }
    }

    public AbstractPuzzle ViewingPuzzle
    {
        get
        {
            ValidateViewing();
            return _puzzles[_viewingPuzzle].puzzle;
        }
    }

    public int ViewingPuzzleIndex
    {
        get
        {
            ValidateViewing();
            return _viewingPuzzle;
        }
        // Stored unclamped; the value is clamped the next time the getter runs.
        set { _viewingPuzzle = value; }
    }

    public AbstractPuzzle ActivePuzzle
    {
        get
        {
            ValidateActive();
            return _puzzles[_activePuzzle].puzzle;
        }
    }

    public int ActivePuzzleIndex
    {
        get
        {
            ValidateActive();
            return _activePuzzle;
        }
    }

    public AbstractPuzzle NextViewingPuzzle
    {
        get
        {
            ValidateNextViewing();
            return _puzzles[_nextViewingPuzzle].puzzle;
        }
    }

    public int NextViewingPuzzleIndex
    {
        get
        {
            ValidateNextViewing();
            return _nextViewingPuzzle;
        }
        set { _nextViewingPuzzle = value; }
    }

    /// <summary>
    /// Clamps the stored index in place so the getters can index _puzzles; an index past the end is
    /// pulled back to the last puzzle.
    /// </summary>
    private void ValidateViewing()
    {
        _viewingPuzzle = Mathf.Clamp(_viewingPuzzle, 0, _puzzles.Length - 1);
    }

    private void ValidateNextViewing()
    {
        _nextViewingPuzzle = Mathf.Clamp(_nextViewingPuzzle, 0, _puzzles.Length - 1);
    }

    private void ValidateActive()
    {
        _activePuzzle = Mathf.Clamp(_activePuzzle, 0, _puzzles.Length - 1);
    }

    protected override void Start()
    {
        base.Start();

        if (_setCameraOnStart)
        {
            if (_puzzles.Length > 0)
            {
                if (_puzzles[0].puzzle != null)
                {
                    if (_puzzles[0].puzzle.CameraRegion != null)
                    {
                        LevelCamera.Instance.Set(_puzzles[0].puzzle.CameraRegion);
                    }
                }
            }
        }

        // bind events
        TouchInputManager.Instance.OnDragBeginEvent += OnDragBegin;
        TouchInputManager.Instance.OnDragEvent += OnDrag;
        TouchInputManager.Instance.OnDragEndEvent += OnDragEnd;

        // Update later re-enables only the active puzzle, and only while it is viewed.
        FrameDelayedCallback(1, () =>
        {
            foreach (PuzzleProperties puzzle in _puzzles)
            {
                puzzle.puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
                puzzle.puzzle.enabled = false;
            }
        });
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // remove events
        if (TouchInputManager.Instance == null)
        {
            return;
        }

        TouchInputManager.Instance.OnDragBeginEvent -= OnDragBegin;
        TouchInputManager.Instance.OnDragEvent -= OnDrag;
        TouchInputManager.Instance.OnDragEndEvent -= OnDragEnd;
    }

    protected override void Update()
    {
        base.Update();

        if (_state != State.Active)
        {
            return;
        }

        // Viewing an earlier puzzle disables play on the active one until the player drags back.
        ActivePuzzle.enabled = _viewingPuzzle == _activePuzzle;

        if (_dragging)
        {
            // A drag of one quarter screen width moves the camera 25% toward the target region; at
            // the 0.5 commit threshold it has moved 12.5%.
            float lerpAmount = Mathf.Abs(_dragAmount) / 4;

            _levelCamera.Lerp(ViewingPuzzle.CameraRegion, NextViewingPuzzle.CameraRegion, lerpAmount);
        }
        else
        {
            _levelCamera.Approach(ViewingPuzzle.CameraRegion, LocalDeltaTime * CAMERA_SPEED);
        }
    }

    private void OnDragBegin(TouchInfo touch)
    {
        if (_allowInput == false)
        {
            return;
        }

        if (_state != State.Active)
        {
            return;
        }

        // Touches that begin on a target never start a camera drag.
        if (touch.target != null)
        {
            return;
        }

        _dragging = true;
    }

    private void OnDrag(TouchInfo touch)
    {
        if (_allowInput == false)
        {
            return;
        }

        // reset drag
        _nextViewingPuzzle = _viewingPuzzle;
        // Reset comes before the early outs, so a rejected drag leaves the next index equal to the
        // viewed one and nothing to commit.
        _dragAmount = 0;

        // early outs
        if (_state != State.Active)
        {
            return;
        }

        if (_dragging == false)
        {
            return;
        }

        // calculate drag amount
        _dragAmount = touch.lifetimeDeltaPosition.x / (Screen.width * 0.25f);

        // determine direction
        int direction = -_dragAmount < 0 ? -1 : 1;

        // determine new viewing puzzle
        if (_viewingPuzzle + direction >= _puzzles.Length)
        {
            // out of bounds
            return;
        }

        if (_viewingPuzzle + direction < 0)
        {
            // out of bounds
            return;
        }

        if (_viewingPuzzle + direction > _activePuzzle)
        {
            // do not allow viewing future puzzles
            return;
        }

        // Dragging right (positive x) gives direction -1, toward the previous puzzle; dragging
        // left heads toward the next one. Example: viewing 2 with active 2, a left drag targets 3,
        // which exceeds 2, so the next index stays 2.
        _nextViewingPuzzle = _viewingPuzzle + direction;
    }

    private void OnDragEnd(TouchInfo touch)
    {
        if (_allowInput == false)
        {
            return;
        }

        if (_state != State.Active)
        {
            return;
        }

        if (_dragging == false)
        {
            return;
        }

        _dragging = false;

        // Short drags snap back, because _viewingPuzzle is left unchanged and Update approaches
        // its region again.
        if (Mathf.Abs(_dragAmount) > 0.5f)
        {
            _viewingPuzzle = _nextViewingPuzzle;
        }

        _dragAmount = 0;
    }

    public void SetAllEnabled(bool enabled)
    {
        foreach (LevelPuzzleSequence.PuzzleProperties property in _puzzles)
        {
            property.puzzle.enabled = enabled;
        }
    }

    public void Disable()
    {
        enabled = false;
        // Also halts a running nextPuzzle_cr tween.
        StopAllCoroutines();
    }

    private void OnPuzzleComplete(AbstractPuzzle puzzle)
    {
        // Completion from any puzzle advances the active index by one.
        StartCoroutine(nextPuzzle_cr());
    }

    private IEnumerator nextPuzzle_cr()
    {
        // Trace: with active 1, from is the region of puzzle 1, and to becomes the region of
        // puzzle 2 after the increment. On the last puzzle the increment is clamped back by
        // ValidateActive, so to equals from and no animation runs.
        CameraRegion from = ActivePuzzle.CameraRegion;
        CameraRegion to = ActivePuzzle.CameraRegion;

        _activePuzzle++;
        to = ActivePuzzle.CameraRegion;

        // Without a camera move, only the active index advances and the view stays where it was.
        if (from != to && _automaticallyProgress)
        {
            // enter animating state
            _state = State.Animating;

            // Makes Update approach the new region once the state returns to Active.
            _viewingPuzzle = _activePuzzle;

            yield return WaitForSeconds(_progressDelay);

            // Eases the camera from the old region to the new one over _progressTime. Update
            // leaves the camera alone while the state is Animating.
            yield return TweenValue(0, 1, _progressTime, _progressEase, delegate (float value)
            {
                _levelCamera.Lerp(from, to, value);
            }, null);

            _state = State.Active;
        }
    }

    public enum State
    {
        Active,
        Animating
    }
}
