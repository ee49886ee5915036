/*
 * Gives one jigsaw piece its drift and sway. Once the level calls StartDrifting, Update pushes the
 * piece outward at a speed that eases up toward the level's maximum. A touch or the level's time
 * limit stops the drift, and each stop is reported back so the level can start another. A
 * coroutine started in Awake rocks the piece with slow random rotations while the component stays
 * enabled. Tuning values come from the DriftingLevel found in the scene.
 */
using System.Collections;
using UnityEngine;

namespace Levels.Drifting {
    public class DriftingLevelPiece : AbstractMonoBehaviour {
        #region Fields

        private Puzzles.Jigsaw.JigsawPuzzlePiece _piece = default;
        private Touchable _touchable = default;
        private float _driftInfluence = default;
        private bool _dragging = default;
        private DriftingLevel _level;
        private bool _isDrifting = default;
        private Puzzles.Jigsaw.JigsawPuzzle _puzzle = default;
        private bool _hasTouched = default;
        private float _draftStartTime = default;
        #endregion
        //--------------------------------------
        
        #region Unity Methods

        protected override void Awake() {
            base.Awake();
            _level = FindObjectOfType<DriftingLevel>();
            _piece = GetComponent<Puzzles.Jigsaw.JigsawPuzzlePiece>();
            _touchable = GetComponent<Touchable>();
            _puzzle = GetComponentInParent<Puzzles.Jigsaw.JigsawPuzzle>();
            _touchable.OnTouchBeginEvent += OnTouchBegin;
            _touchable.OnTouchEndEvent += OnTouchEnd;
            StartCoroutine(rotation_cr());
        }

        /// <summary>
        /// Resetting the influence means a later drift starts slowly again. Any drift in progress
        /// is stopped.
        /// </summary>
        private void OnTouchBegin(TouchInfo touch) {
            _dragging = true;
            _driftInfluence = 0;
            StopDrifting();
            _hasTouched = true;
        }
        
        private void OnTouchEnd(TouchInfo touch) {
            _dragging = false;
            _driftInfluence = 0;
            StopDrifting();
        }

        internal void StartDrifting() {
            _isDrifting = true;
            _draftStartTime = Time.time;
        }
        
        /// <summary>
        /// The guard lowers the level's counter only once per drift, even though both touch events
        /// call this.
        /// </summary>
        private void StopDrifting() {
            if (_isDrifting) {
                _isDrifting = false;
                _level.StopDrifting();
            }
        }
        
        protected override void Update() {
            base.Update();

            if (!_isDrifting)
                return;
            if (_level.IsComplete)
                return;
            
            // With _driftMaxTime at 10, a piece started at 20 s stops on the first frame after 30
            // s.
            if(Time.time > _draftStartTime + _level._driftMaxTime) {
                StopDrifting();
                return;
            }
            
            // Each frame closes a fraction of LocalDeltaTime times acceleration of the gap to 1.
            // At 60 fps and 0.1 that is about 0.0017 of the gap, so speed builds over seconds.
            _driftInfluence = Mathf.Lerp(_driftInfluence, 1, LocalDeltaTime * (GameCore.UsingController ? _level._driftAccelerationController :_level._driftAcceleration));
            // The direction is the piece's local position normalised, so it moves straight away
            // from its parent's origin. A step that would leave PieceBounds is skipped, but the
            // piece keeps drifting.
            var pos = _piece.LocalPosition + (Vector2)(transform.localPosition.normalized * LocalDeltaTime * _level._driftMaxSpeed * _driftInfluence);
            // Prevent puzzle pieces from being pushed off screen
            if (_level.PieceBounds.Contains(pos))
                _piece.LocalPosition = pos;
        }
        #endregion
        //--------------------------------------

        #region Private and Protected Methods

        private void SetRotation(float value) {
            _piece.Rotation = value;
        }

        private IEnumerator rotation_cr() {
            // The piece starts tilted up to 5 on the side opposite its first target. For example,
            // direction 1 starts near -3 and swings toward up to +5.
            int direction = Random.value > 0.5f ? 1 : -1;
            _piece.Rotation = Random.Range(0f, 5f) * -direction;
            while (enabled) {
                float target = Random.Range(0f, 5f) * direction;

                // Each swing eases over 4 to 10 s, and the direction flips after every swing. The
                // loop ends after the current swing once the component is disabled.
                yield return TweenValue(_piece.Rotation, target, Random.Range(4f, 10f), Easing.Type.SineInOut, SetRotation);
                direction *= -1;
                yield return null;
            }
        }
        #endregion
        //--------------------------------------
    }
}
