/*
 * Runs a photo puzzle as a small state machine. Tapping the dot while Hidden fades the screen to
 * white, moves the camera to the renderer's view, and fades back in. When the renderer reports a
 * photo, the polaroid is shown, the camera fades back to the region it started from, and the state
 * becomes Viewing. Any touch while Viewing dismisses the polaroid to Pinned. Tapping the polaroid
 * while Pinned expands it again. Expand and dismiss are announced through the PhotoAction events.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Puzzles.PhotoApp
{
    public class PhotoAppPuzzle : AbstractPuzzle
    {
        [Header("Properties")]
        [SerializeField]
        private OverridableString _caption;
        [SerializeField]
        private Sprite _image;

        [Header("References")]
        [SerializeField]
        private UISimpleButton _dot;
        [SerializeField]
        private Touchable _touchable;
        [SerializeField]
        private PhotoAppPuzzlePolaroid _polaroid;
        [SerializeField]
        private AbstractPhotoAppPuzzleRenderer _renderer;

        private PhotoState _state;
        /// <summary>
        /// Remembers the touch that dismissed the polaroid, so the tap made by that same touch
        /// cannot expand it again straight away.
        /// </summary>
        private TouchInfo _dismissTouch;

        public delegate void PhotoAction(PhotoAppPuzzle puzzle);
        public PhotoAction OnPhotoExpandedEvent;
        public PhotoAction OnPhotoDismissedEvent;

        public bool InputEnabled { get; set; }

        public CanvasGroup CanvasGroup
        {
            get; private set;
        }

        public UISimpleButton Dot => _dot;

        protected override void Awake()
        {
            base.Awake();
            
            _touchable.OnTapEvent += OnPolaroidTap;
            _dot.OnClickEvent += OnDotTap;
            // Is null if the polaroid has no CanvasGroup.
            CanvasGroup = _polaroid.GetComponent<CanvasGroup>();
            
            // Without a renderer nothing calls OnPhotoTaken, so the state never moves past Taking.
            if (_renderer != null)
            {
                _renderer.OnPhotoTakenEvent += OnPhotoTaken;
            }
        }

        protected override void Start()
        {
            base.Start();
            
            TouchInputManager.Instance.OnTouchBeginEvent += OnDismissTouch;
            TouchInputManager.Instance.OnTouchEndEvent += OnDismissRelease;

            // InputEnabled stays false until Start, so taps and dismiss touches before then are
            // ignored.
            InputEnabled = true;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The manager may already be destroyed during teardown, hence the null check.
            if (TouchInputManager.Instance != null)
            {
                TouchInputManager.Instance.OnTouchBeginEvent -= OnDismissTouch;
                TouchInputManager.Instance.OnTouchEndEvent -= OnDismissRelease;
            }
        }

        private void OnDotTap()
        {
            if (!InputEnabled)
            {
                return;
            }
            
            // Only the first tap from Hidden starts the photo sequence. Taps while Taking, Viewing
            // or Pinned do nothing here.
            if (_state == PhotoState.Hidden)
            {
                _state = PhotoState.Taking;
                StartCoroutine(coroutine_FadeToPuzzle());
            }
        }

        private void OnDismissTouch(TouchInfo touch)
        {
            if (!InputEnabled)
            {
                return;
            }
            
            if (_state == PhotoState.Viewing)
            {
                // The dot is hidden only when the dismiss animation finishes, through
                // OnPolaroidShowAnimationEnd.
                _polaroid.Dismiss(OnPolaroidShowAnimationEnd);
                
                if (OnPhotoDismissedEvent != null)
                {
                    OnPhotoDismissedEvent(this);
                }

                _state = PhotoState.Pinned;
                _dismissTouch = touch;
            }
        }

        private void OnDismissRelease(TouchInfo touch)
        {
            if (_dismissTouch != null && _dismissTouch.fingerId == touch.fingerId)
            {
                // Clearing a frame later keeps _dismissTouch set for the rest of this frame. A tap
                // reported for the same release is then still rejected at the _dismissTouch check
                // in OnPolaroidTap.
                FrameDelayedCallback(() => _dismissTouch = null);
            }
        }

        private void OnPolaroidTap(TouchInfo touch)
        {
            if (!InputEnabled)
            {
                return;
            }
            
            // A tap is ignored while the dismissing finger is still down or was just released.
            if (_dismissTouch != null)
            {
                return;
            }
            
            if (_state == PhotoState.Pinned)
            {
                
                _polaroid.ShowAgain();
                
                if (OnPhotoExpandedEvent != null)
                {
                    OnPhotoExpandedEvent(this);
                }

                _state = PhotoState.Viewing;
            }
        }

        private void OnPhotoTaken()
        {
            // The switch to Viewing is deferred by a frame. Touch-begin events handled in this
            // frame still see Taking, so they cannot dismiss the polaroid at once.
            FrameDelayedCallback(() => _state = PhotoState.Viewing);
            
            _polaroid.gameObject.SetActive(true);
            StartCoroutine(coroutine_FadeBack());
            
            if (OnPhotoExpandedEvent != null)
            {
                OnPhotoExpandedEvent(this);
            }
        }

        private void OnPolaroidShowAnimationEnd()
        {
            _dot.gameObject.SetActive(false);
        }

        protected override void OnPuzzleComplete()
        {
            base.OnPuzzleComplete();
            // The caption waits 1 second and then fades in over 2 seconds while the polaroid
            // flashes.
            StartCoroutine(Coroutine_FadeCaption());
            _polaroid.Flash();
        }

        private IEnumerator Coroutine_FadeCaption()
        {
            yield return new WaitForSeconds(1f);
            yield return Easing.TweenValue(0f, 1f, 2f, Easing.Type.Linear, _polaroid.SetCaptionAlpha);
        }

        private IEnumerator coroutine_FadeToPuzzle()
        {
            // The region is captured before the camera moves so that coroutine_FadeBack can return
            // to it. Each fade takes 0.3 seconds, and the camera switches while the screen is
            // fully white.
            _startRegion = LevelCamera.Instance.CurrentRegion;
            LevelUI.Instance.SetFaderColor(Color.white);
            yield return TweenValue(0, 1, 0.3f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
            _renderer.SetCamera();
            yield return TweenValue(1, 0, 0.3f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
        }

        private CameraRegion _startRegion;

        private IEnumerator coroutine_FadeBack()
        {
            LevelUI.Instance.SetFaderColor(Color.white);
            yield return TweenValue(0, 1, 0.3f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
            LevelCamera.Instance.Set(_startRegion);
            yield return TweenValue(1, 0, 0.3f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
        }

        /// <summary>
        /// Hidden is the default value, so a new puzzle starts Hidden.
        /// </summary>
        private enum PhotoState
        {
            Hidden,
            Taking,
            Viewing,
            Pinned,
            Editing
        }
    }
}
