/*
 * Runs a photo reveal puzzle as a small state machine. Tapping the dot slides the polaroid in.
 * Shaking it by touch drag, controller stick or gyro fades the image in, and once the image is
 * fully visible the puzzle is marked solved. After that the photo can be dismissed to a pinned
 * spot and reopened by tapping it. The class adds its own PhotoPuzzleTouchInput at Start and
 * listens to it, to the gyro input, to the touchable and to TouchInputManager, driving the
 * PhotoPuzzlePolaroid for every visual change. _hasTapped is cleared at the end of each Update, so
 * at most one tap-driven state change happens per frame.
 */
using Levels;
using FMODUnity;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Puzzles.Photo
{
    public class PhotoPuzzle : AbstractPuzzle
    {
        #region Types 

        /// <summary>
        /// Hidden moves to Shaking on a dot tap. Shaking moves to Viewing once the fade is full and
        /// no drag is active. Viewing moves to Pinned on dismiss, and Pinned moves back to Viewing
        /// when the polaroid is tapped. Nothing leads back to Hidden or Shaking.
        /// </summary>
        private enum PhotoState
        {
            Hidden,
            Shaking,
            Viewing,
            Pinned,
        }

        public delegate void PhotoAction(PhotoPuzzle puzzle);

        #endregion 
        #region Constants 

        private const float FADE_SMOOTHING = 1;
        private const int NUMBER_OF_GYRO_SHAKES = 20;
        private const int NUMBER_OF_TOUCH_SHAKES = 20;

        #endregion 
        #region Inspector 

        [SerializeField]
        private OverridableString _caption;
        [SerializeField]
        private Sprite _image;

        [Header("Object references")]
        [SerializeField]
        private PhotoPuzzlePolaroid _polaroid;
        [SerializeField]
        private UISimpleButton _dot;
        [SerializeField]
        private Touchable _touchable;
        [SerializeField]
        private PhotoPuzzleGyroInput _gyroInput;
        [SerializeField]
        private StudioEventEmitter _sfxComplete;

        #endregion 
        #region Paramters 

        /// <summary>
        /// _fadeValue is the target reveal amount from 0 to 1 and is raised by shakes;
        /// _fadeSmoothValue trails it in Update and is the value that reaches the image alpha.
        /// </summary>
        private float _fadeValue;
        private float _fadeSmoothValue;

        private PhotoPuzzleTouchInput _touchInput;

        private PhotoState _state;

        public bool InputEnabled { get; set; }

        /// <summary>
        /// Set by any tap handler that changes state and cleared at the end of Update. This stops
        /// one touch from chaining two transitions in a frame, for example dismissing to Pinned and
        /// then reopening through OnPolaroidTap.
        /// </summary>
        private bool _hasTapped;
        /// <summary>
        /// Holds the touch that dismissed the photo. While it is set, polaroid taps are ignored,
        /// and it is cleared one frame after that finger lifts. A controller dismissal stores null,
        /// so it never blocks taps.
        /// </summary>
        private TouchInfo _dismissTouch;

        #endregion 
        #region Events 

        public PhotoAction OnPhotoExpandedEvent;
        public PhotoAction OnPhotoDismissedEvent;
        public PhotoAction OnPhotoShakeEvent;

        #endregion
        #region Getter / Setters 

        public CanvasGroup CanvasGroup { get; private set; }
        public UISimpleButton Dot => _dot;

        #endregion 
        #region MonoBehaviour Callbacks 

        protected override void Awake()
        {
            base.Awake();

            _touchable.OnTapEvent += OnPolaroidTap;
            _dot.OnClickEvent += OnDotTap;

            if (_gyroInput != null)
            {
                _gyroInput.OnShakeEvent += OnGyroShake;
            }

            CanvasGroup = _polaroid.GetComponent<CanvasGroup>();
        }
        protected override void Start()
        {
            base.Start();

            // Listens to every touch the manager reports, not only touches on the polaroid, so
            // touching anywhere dismisses a photo that is being viewed.
            TouchInputManager.Instance.OnTouchBeginEvent += OnDismissTouch;
            TouchInputManager.Instance.OnTouchEndEvent += OnDismissRelease;

            _touchable.RegisterControllerCursorEvents();

            // Created at runtime on this GameObject. Setup gives it the polaroid's start position
            // as the drag origin and the polaroid transform, which it uses to measure the offset
            // at the start of each drag.
            _touchInput = gameObject.AddComponent<PhotoPuzzleTouchInput>();
            _touchInput.Setup(_polaroid.StartPosition, _touchable, _polaroid.transform);
            _touchInput.OnShakeEvent += OnTouchShake;
            _touchInput.OnDragEvent += OnDrag;
            _touchInput.OnDragEndEvent += OnDragEnd;

            // Starts the polaroid off screen with an invisible caption; the caption only fades in
            // after completion.
            _polaroid.Hide();
            _polaroid.SetCaptionAlpha(0);

            InputEnabled = true;
        }
        protected override void OnDestroy()
        {
            // Guards against the manager having no instance during teardown.
            if (TouchInputManager.Instance != null)
            {
                TouchInputManager.Instance.OnTouchBeginEvent -= OnDismissTouch;
                TouchInputManager.Instance.OnTouchEndEvent -= OnDismissRelease;
            }

            _touchable.UnregisterControllerCursorEvents();
        }
        protected override void Update()
        {
            base.Update();

            if (!_isSolved)
            {
                // Exponential smoothing closes deltaTime times 1 of the remaining gap each frame,
                // about 1.7% per frame at 60 fps, so roughly 63% of a jump is covered after one
                // second. This is skipped once the puzzle is solved, so the completion flash
                // controls the alpha from then on.
                _fadeSmoothValue = Mathf.Lerp(_fadeSmoothValue, _fadeValue, Time.deltaTime * FADE_SMOOTHING);
                _polaroid.SetPolaroidAlpha(Easing.EaseInSine(0, 1, _fadeSmoothValue));
            }

            // Controller interact dismisses the photo the same way a touch does. The early return
            // skips the _hasTapped reset below, so the flag stays set until the end of the next
            // Update.
            if (_state == PhotoState.Viewing && ControllerInputEnabled && ControllerUtils.InteractDown)
			{
                OnDismissTouch(null);
                return; 
            }

            // _isSolved is set as soon as the fade is full, but the state only moves to Viewing
            // once no drag is active. While a drag continues, this branch repeats every frame
            // until release, and further shakes still feed the clamped fade.
            if (_state == PhotoState.Shaking && _fadeValue >= 1)
            {
                _isSolved = true;

                if (!_touchInput.IsDragging)
                    _state = PhotoState.Viewing;
            }

            _hasTapped = false;
        }

        #endregion 
        #region Touch Methods 

        private void OnDotTap()
        {
            if (!InputEnabled) return;
            if (_hasTapped) return;

            if (_state == PhotoState.Hidden)
            {
                HapticFeedback.Trigger(HapticFeedbackPattern.ImpactMedium);
                _polaroid.ShowFirst();
                // Enables the stick both here and in the touch input, so the stick can drag the
                // polaroid and interact can dismiss it.
                _touchInput.ControllerInputEnabled = ControllerInputEnabled = true;
                OnPhotoExpandedEvent?.Invoke(this);

                _state = PhotoState.Shaking;
                _hasTapped = true;
            }
        }
        private void OnDismissTouch(TouchInfo touch)
        {
            if (!InputEnabled) return;
            if (_hasTapped) return;

            if (_state == PhotoState.Viewing)
            {
                // The completion callback of Dismiss hides the dot once the card reaches its
                // pinned pose.
                _polaroid.Dismiss(OnPolaroidShowAnimationEnd);
                _touchInput.ControllerInputEnabled = ControllerInputEnabled = false;
                OnPhotoDismissedEvent?.Invoke(this);

                _state = PhotoState.Pinned;
                _hasTapped = true;
                _dismissTouch = touch;
            }
        }
        private void OnDismissRelease(TouchInfo touch)
        {
            // Only the finger that dismissed clears the block, and only one frame later, so a tap
            // raised for that same release is still ignored.
            if (_dismissTouch != null && _dismissTouch.fingerId == touch.fingerId)
            {
                FrameDelayedCallback(() => {
                    _dismissTouch = null;
                });
            }
        }
        private void OnPolaroidTap(TouchInfo touch)
        {
            if (!InputEnabled) return;
            if (_hasTapped) return;
            if (_dismissTouch != null) return;

            if (_state == PhotoState.Pinned)
            {
                _polaroid.ShowAgain();
                _touchInput.ControllerInputEnabled = ControllerInputEnabled = true;
                OnPhotoExpandedEvent?.Invoke(this);

                _state = PhotoState.Viewing;
                _hasTapped = true;
            }
        }
        private void OnTouchShake()
        {
            if (_state == PhotoState.Shaking)
            {
                // Each shake adds 0.05, so about twenty shakes fill the reveal; Clamp01 stops
                // extra shakes from overshooting 1.
                _fadeValue = Mathf.Clamp01(_fadeValue + 0.05f);

                OnPhotoShakeEvent?.Invoke(this);
            }
        }
        private void OnGyroShake()
        {
            if (_state == PhotoState.Shaking)
            {
                _fadeValue = Mathf.Clamp01(_fadeValue + 0.05f);
                // Gyro shakes have no drag to move the polaroid, so this plays a short jolt; touch
                // shakes are shown through OnDrag instead.
                _polaroid.Shake();

                OnPhotoShakeEvent?.Invoke(this);
            }
        }
        private void OnDrag(Vector2 position)
        {
            // The touch input keeps reporting drags in Viewing and Pinned, but only a Shaking
            // polaroid follows them.
            if (_state == PhotoState.Shaking)
            {
                _polaroid.SetDrag(position);
            }
        }
        private void OnDragEnd()
        {
            if (_state == PhotoState.Shaking)
            {
                _polaroid.ReturnToIdle();
            }
        }
        private void OnPolaroidShowAnimationEnd()
        {
            _dot.gameObject.SetActive(false);
        }

        #endregion 
        #region Puzzle Methods 

        protected override void OnPuzzleComplete()
        {
            base.OnPuzzleComplete();

            // The caption waits 1 s and then fades in linearly over 2 s, alongside the image
            // flash.
            StartCoroutine(Coroutine_FadeCaption());
            if (_sfxComplete != null)
            {
                _sfxComplete.Play();
            }
            _polaroid.Flash();
        }
        
        #endregion 
        #region Coroutines 

        private IEnumerator Coroutine_FadeCaption()
        {
            yield return new WaitForSeconds(1);
            yield return Easing.TweenValue(0, 1, 2, Easing.Type.Linear, _polaroid.SetCaptionAlpha);
        }

        #endregion 
    } 
}
