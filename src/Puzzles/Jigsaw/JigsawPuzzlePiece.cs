/*
 * A jigsaw piece dragged on its puzzle's plane, rotated in steps, merged into groups and snapped
 * to its solution. Each piece holds a target position and angle in puzzle space and eases its
 * transform toward them every frame; a merged piece becomes a child of its group's root, and touch
 * and movement go through that root. Init wires the Touchable events and must run before Start.
 * Update raises OnPieceSolve when the piece becomes solved, and PutDown and Rotate call Settle,
 * which either merges the group or snaps it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Puzzles.Jigsaw
{
    [RequireComponent(typeof(Touchable))]
    public class JigsawPuzzlePiece : AbstractMonoBehaviour, IPointerEnterHandler
    {
        /// <summary>
        /// When enabled, value replaces the puzzle's snapToPosition for this piece.
        /// </summary>
        [Serializable]
        public class SnapOverride
        {
            public bool enabled;
            public bool value;
        }

        /// <summary>
        /// Used as a lerp factor per second: at 60 frames per second each frame closes about a
        /// third of the remaining gap.
        /// </summary>
        private const float MOVE_SPEED = 20f;
        /// <summary>
        /// In degrees; angles are compared through DeltaAngle, so 359.5 counts as 0.5 away from 0.
        /// </summary>
        private const float ROTATION_TOLERANCE = 1f;

        public delegate void PieceAction(JigsawPuzzlePiece piece);
        public delegate void MergeAction(JigsawPuzzlePiece parent, JigsawPuzzlePiece child);

        public event PieceAction OnPieceSolve;
        public event PieceAction OnPiecePickUp;
        public event PieceAction OnPiecePutDown;
        public event PieceAction OnInteractionEvent;
        public event MergeAction OnPieceMerge;
        public event Action OnHovered;

        public SnapOverride overrideSnapToPosition = new SnapOverride();

        [SerializeField]
        private Vector3 _solutionOffset;

        private JigsawPuzzle _puzzle;
        private Touchable _touchable;
        /// <summary>
        /// Set only on a group's root, while it is held.
        /// </summary>
        private TouchInfo _touch;
        /// <summary>
        /// Grab point relative to the root's position, so a drag keeps it under the finger.
        /// </summary>
        private Vector2 _dragOffset;
        /// <summary>
        /// Target position in puzzle space; only a root's value is used, since a merged piece moves
        /// with its parent.
        /// </summary>
        private Vector2 _localPosition;
        private float _rotation;
        /// <summary>
        /// Last frame's solved state, so OnPieceSolve fires only when the state changes.
        /// </summary>
        private bool _wasSolved;

        #region PROPERTIES

        public Vector3 SolutionOffset => _solutionOffset;
        /// <summary>
        /// Added to the target position in ApplyTransform.
        /// </summary>
        public Vector3 PositionOffset { get; set; }
        public int HoverIndex { get; set; }
        public Collider2D Collider { get; private set; }
        public JigsawPuzzlePiece Parent { get; private set; }

        public Vector2 LocalPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public float Rotation
        {
            get { return _rotation; }
            set { _rotation = value; }
        }

        public Vector3 LocalSolutionPosition => _puzzle.transform.localPosition + (Vector3)((Vector2)_solutionOffset - PuzzlePosition);

        public bool IsSolved
        {
            get
            {
                JigsawPuzzlePiece root = Root;
                // A group that is being held never counts as solved.
                if (root._touch != null) return false;
                // Uses the group's layout, so a merged piece is judged by where its group puts it.
                if (_puzzle.requirePosition && Vector2.Distance(PuzzlePosition, _solutionOffset) > _puzzle.positionDistance) return false;
                if (_puzzle.requireRotation && Mathf.Abs(Mathf.DeltaAngle(root._rotation, 0f)) > ROTATION_TOLERANCE) return false;
                // GetComponentsInChildren counts the root itself and its active descendants, so
                // this needs the group to hold as many pieces as the puzzle.
                return !_puzzle.requireMerged || root.GetComponentsInChildren<JigsawPuzzlePiece>().Length >= _puzzle.Pieces.Length;
            }
        }

        // Distance from where the other pieces, by their solution offsets, place this piece on average
        public float DistanceFromNeighbourAverage
        {
            get
            {
                Vector2 sum = Vector2.zero;
                foreach (JigsawPuzzlePiece other in _puzzle.Pieces)
                {
                    // Example: this piece's offset (0,0), another's (1,0) at (5,5) implies this
                    // piece at (4,5); rotation is not applied here.
                    if (other != this) sum += other.PuzzlePosition + (Vector2)(_solutionOffset - other._solutionOffset);
                }
                return Vector2.Distance(PuzzlePosition, sum / (_puzzle.Pieces.Length - 1));
            }
        }

        // How much further apart (+) or closer (-) than in the solution this piece is to the others, nearer ones weighing more
        public float WeightedAndSignedDistanceFromNeighbourAverage
        {
            get
            {
                float sum = 0f, weights = 0f;
                foreach (JigsawPuzzlePiece other in _puzzle.Pieces)
                {
                    if (other == this) continue;
                    float solution = Vector2.Distance(_solutionOffset, other._solutionOffset);
                    // Each term is the gap difference times 1/solution, so dividing by the summed
                    // weights gives a weighted mean; solution 1 and actual 2 gives 1 with weight
                    // 1, solution 4 and actual 4 gives 0 with weight 0.25, a result of 0.8.
                    sum += (Vector2.Distance(PuzzlePosition, other.PuzzlePosition) - solution) / solution;
                    weights += 1f / solution;
                }
                return sum / weights;
            }
        }

        /// <summary>
        /// Follows Parent links to the top of the group; a piece without a parent is its own root.
        /// </summary>
        private JigsawPuzzlePiece Root => Parent == null ? this : Parent.Root;

        // Position on the puzzle's plane, in the puzzle's space; a merged piece sits at its solution offset from its group's root
        private Vector2 PuzzlePosition
        {
            get
            {
                JigsawPuzzlePiece root = Root;
                // Root at (5,5) turned 90 degrees with offset (0,0), this piece's offset (1,0):
                // the rotated difference (0,1) puts it at (5,6).
                return root._localPosition + (Vector2)(Quaternion.Euler(0f, 0f, root._rotation) * (_solutionOffset - root._solutionOffset));
            }
        }

        private bool SnapsToPosition => overrideSnapToPosition.enabled ? overrideSnapToPosition.value : _puzzle.snapToPosition;

        /// <summary>
        /// Dragging and floating heights differ; each HoverIndex step adds stackingHeight.
        /// </summary>
        private float Height => (_touch != null ? _puzzle.draggingHeight : _puzzle.floatingHeight) + HoverIndex * _puzzle.stackingHeight;

        #endregion

        #region UNITY EVENTS

        protected override void Start()
        {
            base.Start();
            // _touchable is only assigned in Init, so Init must run first.
            _touchable.RegisterControllerCursorEvents();
        }

        protected override void Update()
        {
            base.Update();

            bool solved = IsSolved;
            if (solved && !_wasSolved) OnPieceSolve?.Invoke(this);
            _wasSolved = solved;

            // A merged piece moves with its parent's transform, so it handles no input or motion
            // of its own.
            if (Parent != null) return;

            if (_touch != null)
            {
                // Without a controller the hold ends once no touch remains, even without an end
                // event; with one, each bumper press turns the held group one increment.
                if (!GameCore.UsingController && !TouchInputManager.Instance.IsTouching) PutDown();
                else if (GameCore.UsingController && _puzzle.rotationEnabled && ControllerUtils.LeftBumperDown) Rotate(1f);
                else if (GameCore.UsingController && _puzzle.rotationEnabled && ControllerUtils.RightBumperDown) Rotate(-1f);
            }
            else if (_puzzle.limitPiecesToBounds)
            {
                // Only a group that is not held is pulled back into bounds.
                ReturnToBounds();
            }

            ApplyTransform(LocalDeltaTime * MOVE_SPEED);
        }

        #endregion

        #region PUBLIC API

        public void Init(JigsawPuzzle puzzle)
        {
            _puzzle = puzzle;
            // Starting targets come from the current transform so the piece does not move at
            // first.
            _localPosition = transform.localPosition;
            _rotation = transform.localEulerAngles.z;
            Collider = GetComponent<Collider2D>();

            _touchable = GetComponent<Touchable>();
            _touchable.OnTouchBeginEvent += OnTouchBegin;
            _touchable.OnTouchingEvent += OnDrag;
            // Both touching and drag events move the piece the same way.
            _touchable.OnDragEvent += OnDrag;
            _touchable.OnTouchEndEvent += OnTouchEnd;
            _touchable.OnTapEvent += OnTap;
        }

        public void SetPositionsInstantly()
        {
            // A factor of 1 jumps straight to the target; merged pieces follow their root.
            if (Parent == null) ApplyTransform(1f);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnHovered?.Invoke();
        }

        #endregion

        #region TOUCH HANDLING

        private bool CanUse(bool setting) => enabled && _puzzle.enabled && setting;

        private void OnTouchBegin(TouchInfo touch)
        {
            JigsawPuzzlePiece root = Root;
            // Any piece of a group starts the drag on its root; a group already held, or one whose
            // piece or puzzle is disabled or whose dragging is off, ignores the touch.
            if (root._touch != null || !root.CanUse(_puzzle.draggingEnabled)) return;

            root._touch = touch;
            root._dragOffset = GetPlanePoint(touch.position) - root._localPosition;
            HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
            root.OnInteractionEvent?.Invoke(root);
            root.OnPiecePickUp?.Invoke(root);
        }

        private void OnDrag(TouchInfo touch)
        {
            JigsawPuzzlePiece root = Root;
            // Other fingers are ignored.
            if (root._touch == null || root._touch.fingerId != touch.fingerId) return;
            root._localPosition = GetPlanePoint(touch.position) - root._dragOffset;
        }

        private void OnTouchEnd(TouchInfo touch)
        {
            JigsawPuzzlePiece root = Root;
            if (root._touch == null || root._touch.fingerId != touch.fingerId) return;
            root.PutDown();
        }

        private void OnTap(TouchInfo touch)
        {
            // A tap turns the whole group one increment in the negative direction, touch only.
            if (!GameCore.UsingController && Root.CanUse(_puzzle.rotationEnabled)) Root.Rotate(-1f);
        }

        #endregion

        #region PRIVATE API

        private void PutDown()
        {
            // Cleared before Settle so merging and snapping happen with the group released and
            // IsSolved no longer blocked.
            _touch = null;
            HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
            OnPiecePutDown?.Invoke(this);
            Settle();
        }

        private void Rotate(float direction)
        {
            // Repeat wraps into 0..360: 350 plus a 15 increment becomes 5.
            _rotation = Mathf.Repeat(_rotation + direction * _puzzle.rotationIncrement, 360f);
            OnInteractionEvent?.Invoke(this);
            // While held, settling waits for the put down.
            if (_touch == null) Settle();
        }

        // After a put down: join a group that lines up with this one, else snap to the solution when close
        private void Settle()
        {
            // A merge ends the settle; snapping moves only the position onto the solution and
            // leaves the angle as it is.
            if (_puzzle.mergingEnabled && TryMerge()) return;

            if (SnapsToPosition && Mathf.Abs(Mathf.DeltaAngle(_rotation, 0f)) <= ROTATION_TOLERANCE
                && Vector2.Distance(_localPosition, _solutionOffset) <= _puzzle.positionDistance)
            {
                _localPosition = _solutionOffset;
            }
        }

        private bool TryMerge()
        {
            // Tries every piece of this group against every active piece of other groups; the
            // first match wins, so a put down makes at most one merge.
            foreach (JigsawPuzzlePiece mine in GetComponentsInChildren<JigsawPuzzlePiece>())
            {
                foreach (JigsawPuzzlePiece other in _puzzle.Pieces)
                {
                    JigsawPuzzlePiece otherRoot = other.Root;
                    // A root equal to this one means the piece is already in this group.
                    if (otherRoot == this || !other.isActiveAndEnabled) continue;
                    if (Mathf.Abs(Mathf.DeltaAngle(_rotation, otherRoot._rotation)) > ROTATION_TOLERANCE) continue;

                    // Where other should sit relative to mine, turned by the group's angle:
                    // offsets (0,0) and (1,0) at 90 degrees put other one unit above mine.
                    Vector2 expected = Quaternion.Euler(0f, 0f, _rotation) * (other._solutionOffset - mine._solutionOffset);
                    if (Vector2.Distance(other.PuzzlePosition - mine.PuzzlePosition, expected) > _puzzle.mergingDistance) continue;

                    Parent = otherRoot;
                    // Keeps world placement, so the group joins where it lies; from now on Update
                    // returns early for this piece and its own targets go unused.
                    transform.SetParent(otherRoot.transform, true);
                    _puzzle.OnPieceConnected(this);
                    otherRoot.OnPieceMerge?.Invoke(otherRoot, this);
                    OnPieceMerge?.Invoke(otherRoot, this);
                    return true;
                }
            }

            return false;
        }

        private void ReturnToBounds()
        {
            // Explicit piece bounds win; otherwise the puzzle's camera region, or the camera's
            // current region when the screen is chosen or no region is set.
            Bounds bounds = _puzzle.OverridePieceBounds ? _puzzle.PieceBounds
                : (_puzzle.useScreenAsBounds || _puzzle.CameraRegion == null ? LevelCamera.Instance.CurrentRegion : _puzzle.CameraRegion).Bounds;
            Vector3 extents = _puzzle.useRendererAsPieceBounds ? GetComponent<Renderer>().bounds.extents : Collider.bounds.extents;

            Vector3 world = _puzzle.transform.TransformPoint(_localPosition);
            // Insetting by the piece's extents keeps all of it inside: bounds from -5 to 5 and
            // extents 1 clamp x to -4..4.
            Vector3 clamped = new Vector3(Mathf.Clamp(world.x, bounds.min.x + extents.x, bounds.max.x - extents.x),
                Mathf.Clamp(world.y, bounds.min.y + extents.y, bounds.max.y - extents.y), world.z);

            if (clamped != world)
            {
                // Eased back at boundsReturnSpeed rather than jumping, and only while outside.
                _localPosition = Vector2.Lerp(_localPosition, _puzzle.transform.InverseTransformPoint(clamped), LocalDeltaTime * _puzzle.boundsReturnSpeed);
            }
        }

        private void ApplyTransform(float t)
        {
            Vector3 target = (Vector3)_localPosition + Vector3.back * Height + PositionOffset;
            // Vector3.back moves the piece toward -z by Height; Lerp clamps t, so a factor above 1
            // acts as 1.
            transform.localPosition = Vector3.Lerp(transform.localPosition, target, t);
            transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0f, 0f, _rotation), t);
        }

        private Vector2 GetPlanePoint(Vector2 screenPosition)
        {
            Ray ray = LevelCamera.Instance.Camera.ScreenPointToRay(screenPosition);
            // The hit distance along the ray gives the point on the puzzle's plane, which is then
            // taken into puzzle space, with z dropped by the Vector2 conversion.
            _puzzle.Plane.Raycast(ray, out float distance);
            return _puzzle.transform.InverseTransformPoint(ray.GetPoint(distance));
        }

        #endregion
    }
}
