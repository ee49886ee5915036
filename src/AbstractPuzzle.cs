/*
 * Base component for a puzzle: subclasses override the empty On… hooks and may override IsSolved,
 * while this class raises the matching public events and watches the solved state every frame.
 * Awake caches an optional camera region and content node from the same GameObject. Update fires
 * completion once each time IsSolved turns from false to true, then reports it to the content
 * node. StartPuzzle, ResetPuzzle, HidePuzzle and ShowPuzzle each run the subclass hook before
 * raising their event.
 */
using UnityEngine;

public class AbstractPuzzle : ControllerInputMonoBehaviour {
    public delegate void PuzzleEvent(AbstractPuzzle puzzle);
    public event PuzzleEvent OnPuzzleStartEvent;
    public event PuzzleEvent OnPuzzleResetEvent;
    public event PuzzleEvent OnPuzzleCompleteEvent;
    public event PuzzleEvent OnPuzzleHideEvent;
    public event PuzzleEvent OnPuzzleShowEvent;
    [Header("Puzzle Properties")]
    [SerializeField]
    private string _name = "NEW PUZZLE";
    protected CameraRegionComponent _cameraRegion;
    protected bool _isSolved;
    /// <summary>
    /// Solved state seen in the previous Update; compared with IsSolved to detect the frame on
    /// which it becomes true.
    /// </summary>
    protected bool _lastIsSolved;
    public ContentNode ContentNode { get; protected set; }
    public bool Started { get; private set; }
    public string Name { get { return _name; } set { _name = value; } }
    public virtual bool IsSolved { get { return _isSolved; } }

    public CameraRegion CameraRegion {
        get {
            // Null when the GameObject has no CameraRegionComponent.
            if (_cameraRegion == null) {
                return null;
            }
            return _cameraRegion.region;
        }
    }

    protected override void Awake() {
        base.Awake();
        _cameraRegion = GetComponent<CameraRegionComponent>();
        ContentNode = GetComponent<ContentNode>();
    }

    protected override void Update() {
        base.Update();

        // Example: IsSolved false last frame and true now fires completion once; while it stays
        // true nothing repeats, because _lastIsSolved is then true.
        if (IsSolved && !_lastIsSolved) {
            OnPuzzleComplete();
            HapticFeedback.Trigger(HapticFeedbackPattern.NotificationSuccess);
            if (OnPuzzleCompleteEvent != null)
                OnPuzzleCompleteEvent(this);
            //  Update Progression
            if (ContentNode != null) {
                ContentNode.CompleteNode();
            }
        }

        _lastIsSolved = IsSolved;
    }

    public void StartPuzzle() {
        Started = true;
        OnPuzzleStart();
        // Input is enabled after the hook runs and before listeners hear of the start.
        ControllerInputEnabled = true;
        if (OnPuzzleStartEvent != null)
            OnPuzzleStartEvent(this);
    }

    public void ResetPuzzle() {
        // Only the backing field is cleared; _lastIsSolved follows on the next Update, so a later
        // solve fires completion again. If a subclass overrides IsSolved without reading
        // _isSolved, clearing it here has no effect.
        _isSolved = false;
        OnPuzzleReset();
        if (OnPuzzleResetEvent != null)
            OnPuzzleResetEvent(this);
    }

    public void HidePuzzle() {
        OnPuzzleHide();
        if (OnPuzzleHideEvent != null)
            OnPuzzleHideEvent(this);
    }

    public void ShowPuzzle() {
        OnPuzzleShow();
        if (OnPuzzleShowEvent != null)
            OnPuzzleShowEvent(this);
    }

    protected virtual void OnPuzzleStart() {
    }

    protected virtual void OnPuzzleReset() {
    }

    protected virtual void OnPuzzleComplete() {
    }

    protected virtual void OnPuzzleHide() {
    }

    protected virtual void OnPuzzleShow() {
    }
}
