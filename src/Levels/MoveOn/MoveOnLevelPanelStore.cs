/*
 * Runs the store panel as a camera walk past a row of customers. On panel start the camera eases
 * from a raised region down to a start region, and then a camera button fades in. Pressing it
 * flashes the screen white, aims the camera at the first customer and lets Update drive the
 * camera. Each customer tap advances the index and, after half a second, retargets the camera.
 * After the last customer, the camera runs past the end region while the screen fades to white,
 * and then the node completes.
 */
using System;
using System.Collections;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.MoveOn
{
    public class MoveOnLevelPanelStore : AbstractMoveOnLevelPanel
    {
        private const string BGM_VOLUME_PROPERTY = "volume";

        [SerializeField]
        private UISimpleButton _cameraButton;
        [SerializeField]
        private MoveOnLevelPanelStoreCustomer[] _customers;

        [SerializeField]
        private ArrivalBehaviour _cameraMove;

        [SerializeField]
        private CameraRegionComponent _raisedCamera;
        [SerializeField]
        private CameraRegionComponent _startCamera;
        [SerializeField]
        private CameraRegionComponent _endCamera;

        [Header("Audio")]
        [SerializeField]
        private StudioEventEmitter _bgm;
        [SerializeField]
        private StudioEventEmitter _sfxCamera;

        private Image _cameraButtonImage;
        private int _currentCustomerIndex;
        /// <summary>
        /// World X of the current customer's camera region; Update passes it to _cameraMove each
        /// frame while _enabled is set.
        /// </summary>
        private float _targetPosition;

        /// <summary>
        /// True only from the end of the flash until coroutine_End starts, which is the span in
        /// which Update moves the camera.
        /// </summary>
        private bool _enabled;

        public Action OnPanelComplete;

        protected override void Start()
        {
            base.Start();

            foreach (MoveOnLevelPanelStoreCustomer customer in _customers)
            {
                customer.OnCompleteEvent += OnCustomerTapped;
            }

            _cameraButtonImage = _cameraButton.GetComponent<Image>();
            _cameraButton.OnClickEvent += OnPhotoButtonClick;

            // Hides the button image immediately with a zero duration, and keeps raycasts and
            // interaction off until coroutine_Start finishes the camera descent.
            _cameraButtonImage.CrossFadeAlpha(0, 0, true);
            _cameraButtonImage.raycastTarget = false;
            _cameraButton.IsInteractive = false;
        }

        protected override void Update()
        {
            base.Update();

            if (!_enabled)
                return;

            LevelCamera.Instance.transform.SetLocalPosition(
                x: _cameraMove.UpdatePosition(_targetPosition));
        }

        internal override void OnTransitionStart()
        {
            base.OnTransitionStart();
            // Starts the music and raises its volume parameter from 0 to 1 over one second.
            _bgm.Play();

            Easing.TweenValue(
                0,
                1,
                1,
                Easing.Type.Linear,
                SetBackgroundMusicVolume);
        }

        private IEnumerator coroutine_FadeCursor()
        {
            // Waits 1.5 seconds, then blends between the two hand cursors as t rises by a third of
            // each frame's time, which takes about 3 seconds. At the end it sets the gallery
            // cursor as a fixed override.
            yield return new WaitForSeconds(1.5f);

            float t = 0.0F;
            while (t < 1.0F)
            {
                CursorManager.Instance.SetCursorTransition(
                    CursorConfig.Cursors.MovingOn_FlorenceHand,
                    CursorConfig.Cursors.MovingOn_FlorenceHandGallery, t);
                yield return null;

                t += LocalDeltaTime / 3;
            }

            CursorManager.Instance.SetMouseCursorOverride(
                CursorConfig.Cursors.MovingOn_FlorenceHandGallery);
        }

        protected override void OnPanelStart()
        {
            base.OnPanelStart();

            StartCoroutine(coroutine_Start());
        }

        private void OnCustomerTapped()
        {
            // Example: with 3 customers, the first two taps raise the index to 1 and 2, and each
            // retargets after 0.5 seconds. The third tap makes it 3, which equals the length, so
            // the end sequence starts instead of indexing past the array.
            _currentCustomerIndex++;

            // Ends if the customers shown are equal or greater to _customers count
            if (_currentCustomerIndex >= _customers.Length)
            {
                StartCoroutine(coroutine_End());
                return;
            }

            TimeDelayedCallback(0.5f, delegate ()
            {
                SetFrame(_currentCustomerIndex);
            });
        }

        private void OnNextButtonClick()
        {
            CompleteContentNode();
        }

        private void SetFrame(int index)
        {
            _targetPosition =
                _customers[index].CameraRegion.Position.x;

            // Only the current customer's collider is turned on here, and each customer turns its
            // own collider off once pressed, so customers are tapped in array order.
            _customers[index].EnableCollider();
        }

        private void SetBackgroundMusicVolume(float volume)
        {
            _bgm.SetParameter(BGM_VOLUME_PROPERTY, volume);
        }

        private void OnPhotoButtonClick()
        {
            StartCoroutine(coroutine_CameraFlash());
            _sfxCamera.Play();
        }

        private IEnumerator coroutine_Start()
        {
            CameraRegion start = _raisedCamera.region;
            CameraRegion end = _startCamera.region;

            // Yielding on the tween holds the coroutine until the 5-second QuadOut move between
            // the two regions ends.
            yield return Easing.TweenValue(
                0,
                1,
                5,
                Easing.Type.QuadOut,
                delegate (float value)
                {
                    LevelCamera.Instance.Lerp(start, end, value);
                });

            _cameraButton.GetComponent<Image>().CrossFadeAlpha(1, 1, true);
            _cameraButton.IsInteractive = _cameraButton.ControllerInputEnabled = true;
            _cameraButtonImage.raycastTarget = true;
        }

        private IEnumerator coroutine_CameraFlash()
        {
            _cameraButton.GetComponent<Image>().CrossFadeAlpha(0, 1, true);
            _cameraButton.IsInteractive = _cameraButton.ControllerInputEnabled = false;
            _cameraButtonImage.raycastTarget = false;

            // The white flash raises the fader alpha over 0.2 seconds and lowers it over 2
            // seconds, and the camera is only retargeted after the fade-out.
            LevelUI.Instance.SetFaderColor(Color.white);
            yield return Easing.TweenValue(
                0,
                1,
                0.2f,
                Easing.Type.Linear,
                LevelUI.Instance.SetFaderAlpha);

            yield return Easing.TweenValue(
                1,
                0,
                2,
                Easing.Type.Linear,
                LevelUI.Instance.SetFaderAlpha);

            SetFrame(0);

            _enabled = true;
            // Gives _cameraMove the camera's current X before Update starts driving the camera.
            _cameraMove.Override(LevelCamera.Instance.transform.localPosition.x);

            StartCoroutine(coroutine_FadeCursor());
        }

        private IEnumerator coroutine_End()
        {
            // Stops Update from driving the camera, so that only this loop moves it.
            _enabled = false;

            float cameraPosition =
                LevelCamera.Instance.transform.localPosition.x;
            float cameraEndPosition =
                _endCamera.region.Position.x;

            LevelUI.Instance.SetFaderColor(Color.white);

            // Aiming one unit past the end region lets the camera cross cameraEndPosition so the
            // loop can exit. The fader fills over the last 0.5 units: with the end at 20, alpha is
            // 0 at 19.5, 0.5 at 19.75 and 1 at 20.
            while (cameraPosition < cameraEndPosition)
            {
                cameraPosition = _cameraMove.UpdatePosition(
                    cameraEndPosition + 1);

                LevelCamera.Instance.transform.SetLocalPosition(
                    x: cameraPosition);

                LevelUI.Instance.SetFaderAlpha(
                    Mathf.InverseLerp(
                        cameraEndPosition - 0.5f,
                        cameraEndPosition,
                        cameraPosition));

                yield return null;
            }

            CompleteContentNode();
        }
    }
}
