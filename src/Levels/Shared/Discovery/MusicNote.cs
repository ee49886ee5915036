/*
 * A pooled note that drifts around a fixed anchor point, kept apart from its neighbours and inside
 * a box, until it is collected. Setup stores the anchor, a starting offset, the shared note list
 * and the box size, then places the note to the right of its target and fades it in. While
 * visible, each Update bobs the floating child, steers the offset with separation and bounds
 * forces, and eases the note toward its target. Collect fires OnRelease, hides the note and fires
 * OnCollect; Hide pops the note and returns it to ObjectPool when the pop finishes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Shared.Discovery {
    public class MusicNote : AbstractMonoBehaviour {
        private const float HIDE_TIME = 0.2f;
        private const float POSITION_SMOOTHING = 2.5f;
        private Easing.Type HIDE_EASE = Easing.Type.ExpoOut;

        [SerializeField] private Touchable _touchable;
        [SerializeField] private Transform _floatingChild;
        [SerializeField] private MusicNotePop _pop;

        public event NoteAction OnTap;
        public event NoteAction OnRelease;
        public NoteAction OnCollect;

        public delegate void NoteAction(MusicNote note);

        private Vector3 _floatingChildPosition;
        private bool _hidden;
        private Transform _targetTransform;
        private Vector3 _offset;
        private float _startTime;
        private float _randomFloatOffset;
        private Vector3 _initialSize;
        private float _smoothing;
        private List<MusicNote> _notes;
        private Vector3 _boundsSize;
        private Vector2 _velocity = Vector2.zero;
        private float _distance;
        private SpriteRenderer[] _spriteRenderers;
        private BoxCollider2D _collider;

        private Vector3 _cachedPosition;

        /// <summary>
        /// The anchor stays fixed after Setup while _offset drifts, so this is the point the note
        /// is steered to.
        /// </summary>
        private Vector3 TargetPosition {
            get { return _cachedPosition + _offset; }
        }

        protected override void Awake() {
            base.Awake();

            _floatingChildPosition = _floatingChild.localPosition;
            _initialSize = _floatingChild.localScale;
            _spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            _collider = GetComponent<BoxCollider2D>();
            // Detached from its parent, so its world position is set only by this component.
            transform.SetParent(null);
        }

        protected override void Update() {
            base.Update();
            if (_hidden) {
                return;
            }
            UpdateFloatingChild();
            UpdateBoidPosition();
            UpdatePosition();
        }

        internal void Setup(Transform targetTransform, Vector3 targetPosition,
                Vector3 offset, List<MusicNote> notes, Vector3 boundsSize, float distance) {
            _targetTransform = targetTransform;

            _cachedPosition = targetPosition;

            _offset = offset;
            _notes = notes;
            _boundsSize = boundsSize;
            _startTime = Time.time;
            _randomFloatOffset = Random.value;
            _distance = distance;
            _floatingChild.localScale = _initialSize;
            _hidden = false;
            AnimateIn();
            FadeIn();
        }

        private void UpdateBoidPosition() {
            // Damping: each frame the velocity loses 5 times deltaTime of itself, about 10% at a
            // deltaTime of 0.02.
            _velocity -= (_velocity * Time.deltaTime) * 5f;
            Vector2 r = Vector2.zero;
            int neighbors = 0;
            foreach (MusicNote note in _notes) {
                // Skips destroyed or inactive notes.
                if (note == null || note.gameObject == null || !note.gameObject.activeSelf) {
                    continue;
                }
                float distance = Vector2.Distance(TargetPosition, note.TargetPosition);
                // Distance 0 is skipped, which excludes this note itself. The push is the unit
                // direction away divided by the distance, so closer notes push harder: at 0.1 the
                // push is 10, at 0.25 it is 4.
                if (distance > 0 && distance < .3f) {
                    Vector2 dir = TargetPosition - note.TargetPosition;
                    dir = dir.normalized;
                    dir /= distance;
                    r += dir;
                    neighbors++;
                }
            }

            if (neighbors > 0) {
                // Averaged over the neighbours and doubled before being added to the velocity.
                r /= neighbors;
                _velocity += r * 2f;
            }

            Vector2 boundsForce = Vector2.zero;

            // The box of _boundsSize is centred on the anchor, not on the drifting target.
            Vector3 cameraPos = _cachedPosition;

            float rightX = cameraPos.x + _boundsSize.x * 0.5f;
            float leftX = cameraPos.x - _boundsSize.x * 0.5f;

            float topY = cameraPos.y + _boundsSize.y * 0.5f;
            float bottomY = cameraPos.y - _boundsSize.y * 0.5f;

            // Each overshoot adds a push back in proportion to it. Being 0.2 past the right edge
            // gives a push of 0.2 to the left, which becomes 0.3 after the 1.5 factor.
            if (TargetPosition.x > rightX) {
                boundsForce += Vector2.left * (TargetPosition.x - rightX);
            }
            if (TargetPosition.x < leftX) {
                boundsForce += Vector2.right * (leftX - TargetPosition.x);
            }
            if (TargetPosition.y > topY) {
                boundsForce += Vector2.down * (TargetPosition.y - topY);
            }
            if (TargetPosition.y < bottomY) {
                boundsForce += Vector2.up * (bottomY - TargetPosition.y);
            }

            _velocity += boundsForce * 1.5f;

            // Speed is capped at 0.05 units per second, so the offset changes slowly.
            if (_velocity.magnitude > 0.05f) {
                _velocity = _velocity.normalized * 0.05f;
            }

            Debug.DrawLine(transform.position, transform.position + (Vector3)r + (Vector3)boundsForce, Color.cyan);

            _offset += (Vector3) _velocity * Time.deltaTime;
        }

        private void UpdateFloatingChild() {
            // Bobs the child by up to 0.03 on each axis. The random offset shifts only the x
            // phase, so notes set up at the same moment still differ horizontally.
            _floatingChild.SetLocalPosition(
                _floatingChildPosition.x + Mathf.Sin(_startTime + _randomFloatOffset + Time.time * 1f) * 0.03f,
                _floatingChildPosition.y + Mathf.Sin(_startTime + Time.time * 1f) * 0.03f
            );
        }

        private void AnimateIn() {
            transform.position = TargetPosition + Vector3.right * _distance;
            // _smoothing ramps from 0 to 2.5 over 2 seconds, so the note starts almost still at
            // its start point and then speeds up toward the target.
            Easing.TweenValue(0, POSITION_SMOOTHING, 2, Easing.Type.Linear, t => _smoothing = t);
        }

        private void FadeIn() {
            // Gathers the renderers here as well if they are not set yet.
            if (_spriteRenderers == null) {
                _spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true);
            }

            foreach (SpriteRenderer spriteRenderer in _spriteRenderers) {
                Easing.TweenValue(0, 1, 1, Easing.Type.Linear,
                    t => { spriteRenderer.color = spriteRenderer.color.ToAlpha(t); });
            }
        }
        

        private void UpdatePosition() {
            // Moves deltaTime times _smoothing of the remaining distance per frame; at 2.5 and a
            // deltaTime of 0.016 that is 4%.
            transform.position = Vector3.Lerp(transform.position, TargetPosition, Time.deltaTime * _smoothing);
        }

        public void Collect() {
            // Notes that are already hidden ignore further collects.
            if (_hidden) {
                return;
            }
            OnRelease?.Invoke(null);
            Hide();
            OnCollect?.Invoke(this);
        }

        internal void Hide() {
            // Set first, so Update stops steering and a second Collect returns early while the pop
            // and the 0.2-second shrink play.
            _hidden = true;

            _pop.Pop(() => {
                ObjectPool.Recycle(this);
            });

            Easing.TweenScale(_floatingChild, _initialSize, Vector3.zero, HIDE_TIME, HIDE_EASE);
        }

        public bool HasCollidedWith(Bounds bounds) {
            if (_collider == null || !gameObject.activeSelf) {
                return false;
            }
            Bounds noteBounds = _collider.bounds;
            // Flattens the collider bounds to z 0 before the intersection test.
            noteBounds.center = new Vector3(noteBounds.center.x, noteBounds.center.y, 0);
            return bounds.Intersects(noteBounds);
        }
    }
}
