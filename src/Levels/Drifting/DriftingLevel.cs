/*
 * Turns a jigsaw puzzle into a drifting one. Each piece gets a DriftingLevelPiece that pushes it
 * slowly outward once started, and a coroutine starts pieces drifting at intervals, up to a cap.
 * Every frame, Update measures how far the pieces sit from their neighbours. It completes the
 * puzzle once they are close, evenly spaced and not being touched. Over time the drift cap shrinks
 * and the completion tolerances widen, so the puzzle eases the longer it runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Puzzles.Jigsaw;
using UnityEngine;

namespace Levels.Drifting {
    public class DriftingLevel : AbstractLevel {
        #region Public Properties

        public bool IsComplete => _isComplete;

        /// <summary>
        /// Falls from 1 to 0 as the time since the start press moves from _startTaperTime to
        /// _endTaperTime. With 50 and 100 it is 1 up to 50 s, 0.5 at 75 s, and 0 from 100 s on,
        /// because InverseLerp clamps.
        /// </summary>
        public float TaperInfluence => Mathf.InverseLerp(_endTaperTime, _startTaperTime, Time.time - ( _puzzleStartTime ));

        /// <summary>
        /// With a cap of 4 this gives 4 pieces before tapering, 2 at influence 0.5 and 0 once
        /// tapering ends, which stops new drifts.
        /// </summary>
        private int MaxPiecesToDrift => Mathf.RoundToInt(Mathf.Lerp(_maxPiecesToDrift, 0, 1 - TaperInfluence));

        /// <summary>
        /// Grows from the start value to the end value as influence falls, for example from 0.085
        /// to 0.2. This loosens the summed distance that counts as solved.
        /// </summary>
        private float SolutionDistance => Mathf.Lerp(_startSolutionDistance, _endSolutionDistance, 1 - TaperInfluence);

        /// <summary>
        /// Widens the allowed spread the same way, from 0.05 to 0.1 with the defaults.
        /// </summary>
        private float SolutionDeviationThreshold => Mathf.Lerp(_startSolutionDeviationThreshold, _endSolutionDeviationThreshold, 1 - TaperInfluence);
        #endregion
        //--------------------------------------

        #region Fields

        [Header("Drift properties")]
        [SerializeField] internal float _driftMaxSpeed = 0.01f;
        /// <summary>
        /// These values are internal so each DriftingLevelPiece reads them straight from the level.
        /// The controller variants apply while GameCore.UsingController is set.
        /// </summary>
        [SerializeField] internal float _driftAcceleration = 0.1f;
        [SerializeField] internal float _driftAccelerationController = 0.1f;
        [SerializeField] internal float _driftMaxTime = 10f;

        [Header("Drift conditions")]
        [SerializeField] internal int _maxPiecesToDrift = 4;
        [SerializeField] internal float _timeBetweenDrifts = 4f;
        [SerializeField] internal float _timeBetweenDriftsController = 6f;

        [Header("Tapering conditions")]
        [SerializeField] private float _startTaperTime = 50;
        [SerializeField] private float _endTaperTime = 100;

        [Header("Solution")]
        [SerializeField] internal float _startSolutionDistance = 0.085f;
        [SerializeField] internal float _endSolutionDistance = 0.2f;
        [SerializeField] internal float _startSolutionDeviationThreshold = 0.05f;
        [SerializeField] internal float _endSolutionDeviationThreshold = 0.1f;
        
        [Header("Intro properties")]
        [SerializeField] private ContentSequence _contentSequence = default;
        [SerializeField] private NavButton _startButton = default;
        [SerializeField] private CameraRegionComponent _startCameraRegion = default;
        [SerializeField] private CameraRegionComponent _endCameraRegion = default;
        /// <summary>
        /// The margin is subtracted from the full width and height of the camera region, so half of
        /// it is left on each side.
        /// </summary>
        [SerializeField] internal Vector2 _driftBoundsMargin;

        [Header("Drifting Level")]
        [SerializeField] private JigsawPuzzle _puzzle = default;
        [SerializeField] private CameraRegionComponent _cameraRegion = default;

        /// <summary>
        /// Holds the order in which drifting is started. The front piece drifts next, and touched
        /// or just-started pieces go to the back.
        /// </summary>
        private List<DriftingLevelPiece> _pieces = default;
        /// <summary>
        /// Counts the pieces currently drifting. The coroutine raises it, and it is lowered through
        /// StopDrifting when a piece stops.
        /// </summary>
        private int _driftingPiecesCount = default;
        /// <summary>
        /// Stays empty until first needed. It is filled lazily by PieceBounds or replaced in
        /// OnNodeStart.
        /// </summary>
        private Bounds? _pieceBounds = default;
        
        [Header("End of level properties")]
        [SerializeField] private float _cameraMoveTime = 3;
        [SerializeField] private Easing.Type _cameraMoveEase = Easing.Type.QuadOut;
        
        [SerializeField] private NavButton _endButton = default;

        private bool _isComplete = default;
        private float _puzzleStartTime = default;
        #endregion
        //--------------------------------------

        #region Unity Methods

        protected override void Awake() {
            base.Awake();
            // Create a shuffled list of pieces.
            _pieces = new List<DriftingLevelPiece>();
            foreach (JigsawPuzzlePiece piece in _puzzle.Pieces) {
                // The drift behaviour is attached at runtime to every jigsaw piece. Each piece's
                // interaction is routed to OnPieceInteraction to reorder the drift list.
                _pieces.Add(piece.gameObject.AddComponent<DriftingLevelPiece>());
                piece.OnInteractionEvent += OnPieceInteraction;
            }
            // Shuffling makes the drift order random from the start.
            _pieces.SortRandom();
            _endButton.OnClickEvent += () => CompleteLevel();
            // Disable Jigsaw puzzle and wait until the node starts.
            _puzzle.ContentNode.OnStartEvent += OnNodeStart;
            // The puzzle stays disabled until its content node starts. OnNodeStart then enables it
            // with bounds set.
            _puzzle.enabled = false;
        }
        
        private void OnPieceInteraction(JigsawPuzzlePiece piece) {
            DriftingLevelPiece dlPiece = piece.GetComponent<DriftingLevelPiece>();
            // Removing and re-adding moves the touched piece to the back, so it is not the next
            // one chosen to drift.
            _pieces.Remove(dlPiece);
            _pieces.Add(dlPiece);
        }
        
        protected override void Start() {
            base.Start();
            _endButton.SetStateImmediate(NavButtonState.Hidden);
            _startButton.SetStateImmediate(NavButtonState.Hidden);
            _startButton.OnClickEvent += OnStartButtonPressed;
            // The start button appears and accepts controller input only after a one-second delay.
            TimeDelayedCallback(1, () =>
            {
                _startButton.SetState(NavButtonState.Visible);
                _startButton.ControllerInputEnabled = true;
            });
            LevelCamera.Instance.SetDelayed(_startCameraRegion.region);
            // Disable the limit on the Jigsaw puzzle pieces and set our own limit ourselves.
            _puzzle.limitPiecesToBounds = false;
        }

        protected override void Update() {
            base.Update();
            // Calculate total distance from neighbours puzzle pieces are.
            var distance = new float[_puzzle.Pieces.Length];
            var signedDistance = new float[_puzzle.Pieces.Length];
            // The unsigned distance feeds the spread check, and the weighted signed distance feeds
            // the solution distance.
            for (int i = 0; i < _puzzle.Pieces.Length; i++) {
                distance[i] = _puzzle.Pieces[i].DistanceFromNeighbourAverage;
                signedDistance[i] = _puzzle.Pieces[i].WeightedAndSignedDistanceFromNeighbourAverage;
            }
            // This is the gap between the farthest and nearest piece. It is small only when every
            // piece sits about equally far from its neighbours.
            float deviation = Mathf.Max(distance) - Mathf.Min(distance);
            // Adding the maximum counts the worst piece twice. For example, signed values 0.02,
            // 0.03 and 0.05 give 0.10 + 0.05 = 0.15.
            float distanceFromSolution = signedDistance.Sum() + Mathf.Max(signedDistance);
            // Complete the puzzle when a solution has been found
            if (!_isComplete && distanceFromSolution <= SolutionDistance && deviation < SolutionDeviationThreshold &&
                !TouchInputManager.Instance.IsTouching) {
                // Requiring no active touch keeps a held piece from completing the puzzle
                // mid-drag. The _isComplete flag makes this run only once.
                CompletePuzzle();
            }
        }
        #endregion
        //--------------------------------------

        #region Private and Protected Methods

        /// <summary>
        /// Called when a solution has been found to this puzzle.
        /// </summary>
        private void CompletePuzzle() {
            _isComplete = true;
            var currentPosition = LevelCamera.Instance.transform.position;
            var averagePosition = _pieces.GetAveragePosition();
            // The end region is centred on the pieces' average position and recalculated, so the
            // camera frames where the assembled picture ended up.
            _endCameraRegion.transform.position = averagePosition;
            _endCameraRegion.region.Recalculate();
            CursorManager.Instance.DisableControllerCursor();
            // The camera blends from the puzzle's region to the end region over _cameraMoveTime.
            // The end button is revealed only when the pan finishes.
            Easing.TweenValue(0, 1, _cameraMoveTime, _cameraMoveEase, (t) => {
                LevelCamera.Instance.Lerp(_puzzle.CameraRegion, _endCameraRegion.region, t);
            }, () => {
                _endButton.SetState(NavButtonState.Visible);
                _endButton.ControllerInputEnabled = true;
            });
            // Disabling colliders stops pieces being picked up. Disabling the drift components
            // stops their Update and ends their sway loop.
            foreach (JigsawPuzzlePiece piece in _puzzle.Pieces) {
                piece.Collider.enabled = false;
            }
            foreach (DriftingLevelPiece piece in _pieces) {
                piece.enabled = false;
            }
        }

        /// <summary>
        /// This method is called when the start button is pressed
        /// </summary>
        private void OnStartButtonPressed() {
            // Recording the start time here is what TaperInfluence measures from.
            _startButton.ControllerInputEnabled = false;
            _contentSequence.Next();
            _startButton.SetState(NavButtonState.Hidden);
            StartCoroutine(Coroutine_DriftPiecesPeriodically());
            _puzzleStartTime = Time.time;

            // Lets the controller move a free cursor over the puzzle with the hand cursor.
            _puzzle.DisableControllerCursor = false;
            CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Drifting_FlorenceHand);
        }

        private void OnNodeStart() {
            // Limit the piece bounds to inside of the camera.
            _puzzle.limitPiecesToBounds = true;
            _puzzle.enabled = true; // Enable the puzzle
            // The bounds are rebuilt from the camera's region at node start, replacing any lazy
            // value. They are handed to the puzzle so its own limit and the drift check use the
            // same box, 10 units deep.
            _pieceBounds = new Bounds(LevelCamera.Instance.CurrentRegion.Bounds.center,
                new Vector3(LevelCamera.Instance.CurrentRegion.Bounds.size.x - _driftBoundsMargin.x,
                    LevelCamera.Instance.CurrentRegion.Bounds.size.y - _driftBoundsMargin.y, 10));
            _puzzle.SetPieceBounds(PieceBounds);
        }

        public void StopDrifting() {
            // A piece calls this as it leaves the drifting state, matching the coroutine's
            // increment.
            _driftingPiecesCount--;
        }

        /// <summary>
        /// Periodically starts pieces drifting until the puzzle is complete
        /// </summary>
        /// <returns>Enumerator</returns>
        private IEnumerator Coroutine_DriftPiecesPeriodically() {
            while (!_isComplete) {
                if (_isComplete)
                    yield break;
                // At the cap, the loop waits a single frame and checks again, so a new drift can
                // start as soon as one stops.
                if (_driftingPiecesCount >= MaxPiecesToDrift) {
                    yield return null;
                } else {
                    // Fetch the first piece in my ordered list
                    DriftingLevelPiece piece = _pieces.First();
                    if (piece != null) {
                        piece.StartDrifting();
                        _driftingPiecesCount += 1;
                        // Move the piece we have just moved to the back of the list
                        _pieces.Remove(piece);
                        _pieces.Add(piece);
                    }

                    // With the defaults, drifts start at least 6 s apart with a controller and 4 s
                    // apart otherwise.
                    yield return new WaitForSeconds(GameCore.UsingController
                        ? _timeBetweenDriftsController
                        : _timeBetweenDrifts);
                }
            }
        }

        #endregion
        //--------------------------------------

        #region Public Methods & Coroutine

        /// <summary>
        /// Get bounds that pieces are allowed to move in. These bounds are calculated from
        /// current camera region and the <see cref="_driftBoundsMargin"/> field.
        /// </summary>
        public Bounds PieceBounds {
            get {
                // Calculate the region of the screen the puzzle pieces can drift within.
                if (!_pieceBounds.HasValue) {
                    // For example, a region 10 wide and 6 high with margin (1, 0.5) gives a 9 by
                    // 5.5 box on the region's centre.
                    _pieceBounds = new Bounds(_cameraRegion.region.Bounds.center,
                        new Vector3(_cameraRegion.region.Bounds.size.x - _driftBoundsMargin.x,
                            _cameraRegion.region.Bounds.size.y - _driftBoundsMargin.y, 10));
                }
                return _pieceBounds.Value;
            }
        }

        #endregion
        //--------------------------------------
    }
}
