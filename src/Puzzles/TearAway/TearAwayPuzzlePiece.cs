/*
 * Draggable piece of a tear-away puzzle. A drag moves it along the puzzle's plane. On release, if
 * it ended more than the puzzle's drag distance from its start, it is marked solved, reported to
 * the puzzle and faded out; otherwise it eases back home. Update reapplies the stored local x/y
 * and depth every frame, so dragging, easing back and hover depth all work by changing
 * _localPosition and _depth. Init must be called before a drag ends, because the release reads the
 * puzzle.
 */
using System.Collections;
using UnityEngine;

namespace Puzzles.TearAway
{
    [RequireComponent(typeof(Touchable))]
    public class TearAwayPuzzlePiece : AbstractMonoBehaviour
    {
        private const float HOVER_DEPTH = 0.1f;
        private Touchable _touchable;
        private Collider2D _collider;
        private TearAwayPuzzle _puzzle;
        private TouchInfo _draggingTouch;

        private Vector2 _dragOffset;
        private Vector2 _localPosition;
        private Vector2 _initialPosition;

        public bool IsSolved
        {
            get { return _solved; }
        }

        private bool IsDragging
        {
            get { return _draggingTouch != null; }
        }

        private bool _solved;

        //	animation
        private float _depth;
        private SpriteRenderer _sprite;

        protected override void Awake()
        {
            base.Awake();

            _touchable = GetComponent<Touchable>();
            _collider = GetComponent<Collider2D>();
            _sprite = GetComponentInChildren<SpriteRenderer>();
            _touchable.OnDragBeginEvent += OnDragBegin;
            _touchable.OnDragEvent += OnDrag;
            _touchable.OnDragEndEvent += OnDragEnd;

            if (_collider.enabled)
            {
                _touchable.RegisterControllerCursorEvents();
            }

            _initialPosition = transform.localPosition;
            _localPosition = _initialPosition;
        }

        protected override void Update()
        {
            base.Update();
            // The local position is rebuilt from stored values each frame, so any other change to
            // this transform is overwritten on the next Update.
            transform.SetLocalPosition(_localPosition.x, _localPosition.y, _depth);

            // If the touch has gone away without a drag-end event, this ends the drag. The check
            // is skipped while a controller is in use.
            if (IsDragging && !TouchInputManager.Instance.IsTouching && !GameCore.UsingController)
            {
                OnDragEnd(_draggingTouch);
            }
        }

        internal void Init(TearAwayPuzzle puzzle)
        {
            _puzzle = puzzle;
        }

        internal void SetStatic()
        {
            // Static pieces rest at positive hover depth and have no active collider to be grabbed
            // by.
            _depth = HOVER_DEPTH;
            _collider.enabled = false;
        }
        
        private void OnDragBegin(TouchInfo touch)
        {
            // Only one touch drives a piece at a time, and a solved piece ignores new drags.
            if (_draggingTouch != null) return;
            if (_solved) return;

            HapticFeedback.Trigger(HapticFeedbackPattern.ImpactHeavy);

            _draggingTouch = touch;
            // Stores the offset from the piece to the grab point, so the piece keeps its position
            // relative to the finger instead of jumping its origin to it.
            _dragOffset = GetWorldPoint(touch.startPosition) - (Vector2) transform.position;
            // Depth is negative while the piece is held and goes back to 0 on release.
            _depth = -HOVER_DEPTH;
        }

        private void OnDrag(TouchInfo touch)
        {
            if (_draggingTouch == null) return;
            if (touch.fingerId != _draggingTouch.fingerId) return;

            // The current screen position is rebuilt from the start position plus the touch's
            // total movement.
            var touchPosition = touch.startPosition + touch.lifetimeDeltaPosition;
            var newPosition = (Vector3) (GetWorldPoint(touchPosition) - _dragOffset);
            // Only x and y follow the touch; the world z is kept.
            newPosition.z = transform.position.z;
            transform.position = newPosition;

            // Copies the result back into _localPosition; without this, the next Update would
            // return the piece to where it was.
            _localPosition.x = transform.localPosition.x;
            _localPosition.y = transform.localPosition.y;
        }

        private void OnDragEnd(TouchInfo touch)
        {
            if (_draggingTouch == null) return;
            if (touch.fingerId != _draggingTouch.fingerId) return;

            _draggingTouch = null;

            // The distance is measured in local units and must be greater than DragDistance. With
            // 0.1, a release 0.06 right and 0.08 up is exactly 0.1 and eases back, while 0.09 and
            // 0.08 gives about 0.12 and tears the piece off.
            if (!_solved && Vector2.Distance(_initialPosition, _localPosition) > _puzzle.DragDistance)
            {
                // _solved is set before CheckSolution, because CheckSolution reads IsSolved on
                // every active piece, including this one.
                _solved = true;
                _puzzle.CheckSolution();
                StartCoroutine(coroutine_Disintegrate());
                _collider.enabled = false;
                _touchable.UnregisterControllerCursorEvents();
            }
            else if (!_solved)
            {
                StartCoroutine(coroutine_MoveBack());
            }

            HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
            _depth = 0;
        }

        private void CancelTouch(TouchInfo touch = null)
        {
            // With no argument, the current drag's touch is ended; if nothing is being dragged, it
            // only logs a warning.
            if (touch == null)
            {
                if (_draggingTouch == null)
                {
                    Debug.LogWarning("Can't cancel touch; no touch data", this);
                    return;
                }

                touch = _draggingTouch;
            }

            OnDragEnd(touch);
        }

        public Vector2 GetWorldPoint(Vector2 screenPoint)
        {
            var distance = 0f;

            var ray = LevelCamera.Instance.Camera.ScreenPointToRay(screenPoint);
            // The exact hit on the puzzle plane is preferred. The fallback uses the z distance
            // between puzzle and camera as the depth. The Vector3 result is narrowed to Vector2,
            // dropping z.
            if (_puzzle.Plane.Raycast(ray, out distance))
            {
                return ray.GetPoint(distance);
            }

            return LevelCamera.Instance.Camera.ScreenToWorldPoint(
                new Vector3(screenPoint.x, screenPoint.y,
                    _puzzle.transform.position.z - LevelCamera.Instance.Camera.transform.position.z));
        }

        private IEnumerator coroutine_Disintegrate()
        {
            var start = Time.time;
            var end = start + 1;
            // Alpha falls linearly from 1 to 0 over one second and is forced to 0 after the loop.
            while (Time.time < end)
            {
                var t = Mathf.InverseLerp(start, end, Time.time);
                _sprite.color = new Color(
                    _sprite.color.r,
                    _sprite.color.g,
                    _sprite.color.b,
                    1 - t);

                yield return null;
            }

            _sprite.color = _sprite.color.ToAlpha(0);
        }

        private IEnumerator coroutine_MoveBack()
        {
            var start = Time.time;
            var end = start + 1;
            var startPosition = _localPosition;

            while (Time.time < end)
            {
                // If a new drag starts, the return stops instead of fighting the touch.
                if (IsDragging)
                {
                    yield break;
                }

                var t = Mathf.InverseLerp(start, end, Time.time);
                _localPosition = Easing.Vector2Ease(Easing.Type.QuartOut, startPosition, _initialPosition, t);
                yield return null;
            }

            // Snaps exactly home, because the last eased frame can stop short of it.
            _localPosition = _initialPosition;
        }
    }
}
