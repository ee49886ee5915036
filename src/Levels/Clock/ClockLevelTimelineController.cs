/*
 * Turns drags around the clock face into rotation. Each drag step's angle change moves the hands
 * freely but adds at most 5.5 degrees to clamped progress, which Update maps to the timeline
 * puzzle's 0..1 Progress. SetPuzzleTarget swaps the puzzle and keeps the hands where they are by
 * folding their angle into an offset.
 */
using Puzzles.Timeline;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Clock
{
    [RequireComponent(typeof(Image), typeof(Touchable))]
    public class ClockLevelTimelineController : AbstractTimelinePuzzleController
    {
        /// <summary>
        /// The number of turns needed for full progress; replaced by SetPuzzleTarget.
        /// </summary>
        private float _progressRotations = 12;

        #region Inspector

        [Header("Clock Images")]
        [SerializeField] private RectTransform _minuteHand = default;
        [SerializeField] private RectTransform _hourHand = default;

        #endregion

        #region Properties

        public float TotalProgress => _progress;

        #endregion

        #region Member variables

        private Touchable _touchable = default;
        private Image _image = default;

        /// <summary>
        /// Screen position of the clock's centre, which touch angles are measured around; set one
        /// frame after Start.
        /// </summary>
        private Vector2 _screenPosition = default;

        private float _lastAngle = default;
        /// <summary>
        /// Hand angle carried over from earlier targets, added to the new angle so the hands don't
        /// jump when the puzzle changes.
        /// </summary>
        private float _rotationOffset = 0;
        private float _handsProgress = 0;
        private float _progress = 0;

        #endregion

        #region Implemented methods

        protected override void Awake()
        {
            base.Awake();

            _image = GetComponent<Image>();
            _touchable = GetComponent<Touchable>();
        }

        protected override void Start()
        {
            base.Start();

            _touchable.OnDragBeginEvent += OnDragBegin;
            _touchable.OnDragEvent += OnDrag;

            _image.canvas.renderMode = RenderMode.WorldSpace;
            _image.canvas.worldCamera = LevelCamera.Instance.Camera;

            // First frame position doesn't work because it's immediately in on Start before the canvas is in position.
            FrameDelayedCallback(() => { _screenPosition = LevelCamera.Instance.Camera.WorldToScreenPoint(transform.position); });
        }

        internal void SetPuzzleTarget(TimelinePuzzle puzzle, float progressRotations)
        {
            _timelinePuzzle = null;

            // The hands keep their visible angle while the new puzzle's progress starts from zero.
            _rotationOffset += _handsProgress;
            _handsProgress = 0;

            _progress = 0;

            _progressRotations = progressRotations;

            _timelinePuzzle = puzzle;
        }
        
        protected override void Update()
        {
            base.Update();

            // Touch angles grow clockwise, and negating them gives a clockwise z rotation. The
            // hour hand turns at 1/12 of the minute hand's rate, and both ease toward their
            // targets by 20 times the frame delta.
            float totalRotation = -(_handsProgress + _rotationOffset);

            _minuteHand.localRotation = Quaternion.Lerp(_minuteHand.localRotation, Quaternion.Euler(0, 0, totalRotation), LocalDeltaTime * 20);
            _hourHand.localRotation = Quaternion.Lerp(_hourHand.localRotation, Quaternion.Euler(0, 0, totalRotation / 12f), LocalDeltaTime * 20);

            if (_timelinePuzzle != null)
                _timelinePuzzle.Progress = Mathf.Clamp(_progress / 360 / _progressRotations, 0, 1);
        }

        private void OnDragBegin(TouchInfo touch)
        {
            _lastAngle = GetTouchAngle(touch.position);
        }

        private void OnDrag(TouchInfo touch)
        {
            float angle = GetTouchAngle(touch.position);
            float deltaAngle = angle - _lastAngle;

            // Corrects for crossing 12 o'clock. For example, going from 358 to 2 gives -356, which
            // becomes +4.
            if (Mathf.Abs(deltaAngle) > 300)
                deltaAngle -= Mathf.Sign(deltaAngle) * 360;

            _handsProgress += deltaAngle;

            // A fast spin moves the hands by its full angle, but progress counts at most 5.5
            // degrees per drag event.
            deltaAngle = Mathf.Clamp(deltaAngle,-5.5f,5.5f);
            _progress += deltaAngle;

            // Progress stays between 0 and the full number of turns, so turning back past the
            // start or beyond the end has no effect on the puzzle.
            _progress = Mathf.Clamp(_progress, 0, 360 * _progressRotations);

            _lastAngle = angle;
        }

        private float GetTouchAngle(Vector2 touchPosition)
        {
            Vector2 toTouch = touchPosition - _screenPosition;
            
            // Atan2 measures counter-clockwise from the right. Subtracting 90 measures from
            // straight up, Repeat wraps the result into 0..360, and 360 minus that makes it
            // clockwise. For example, a touch to the right gives 0 - 90 → 270 → 90, and a touch
            // straight up gives 360.
            return 360 - Mathf.Repeat(Mathf.Atan2(toTouch.y, toTouch.x) * Mathf.Rad2Deg - 90, 360);
        }

        #endregion
    }
}
