/*
 * Alarm clock UI element that shakes until it is pressed, then shrinks while held and slides off
 * screen once released. Show resets it and starts an endless shake coroutine. A press stops that
 * coroutine and its haptics, and a release fires OnInteractionEvent. Each Update eases scale from
 * _pressInfluence and eases position from _positionInfluence toward either the start or the hidden
 * offset. Controller input is handled by calling the pointer handlers with null.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Levels.Faded
{
    [RequireComponent(typeof(CanvasGroup))]
    public class FadedLevelGameAlarm : ControllerInputMonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        /// <summary>
        /// _isBeingPressed is true between an accepted press and its release. _wasPressed is true
        /// from a release until the next Show, and also before the first Show. While it is true,
        /// presses are ignored and the alarm eases off screen.
        /// </summary>
        private bool _isBeingPressed;
        private bool _wasPressed;

        private RectTransform _rectTransform;

        private CanvasGroup _canvasGroup;

        public CanvasGroup CanvasGroup => _canvasGroup;

        public event Action OnInteractionEvent;

        public event Action OnShakeEvent;

        private Vector2 _startAnchorPosition;

        /// <summary>
        /// Hidden position, 900 units below the resting anchored position.
        /// </summary>
        private Vector2 _outAnchoredPosition;

        private Vector3 _startScale;

        /// <summary>
        /// _pressInfluence drives the press scale and _positionInfluence drives the slide off
        /// screen; both are eased each frame.
        /// </summary>
        private float _pressInfluence;

        private float _positionInfluence;

        /// <summary>
        /// Awake sets _wasPressed to true, so the alarm starts off screen and ignores presses until
        /// Show calls ResetTransform.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            // Cache components
            _rectTransform = GetComponent<RectTransform>();
            _canvasGroup = GetComponent<CanvasGroup>();

            // Store reference anchored position for when we hide
            _startAnchorPosition = _rectTransform.anchoredPosition;
            _startScale = _rectTransform.localScale;

            // Store the _outAnchoredPosition which is a constant
            _outAnchoredPosition = _startAnchorPosition + new Vector2(0f, -900f);

            // Initialize our spring values
            _wasPressed = true;
        }

        protected override void Update()
        {
            base.Update();

            // A controller press or release is routed through the same pointer handlers with null
            // event data; neither handler reads that data.
            if (ControllerInputEnabled)
            {
                if (ControllerUtils.InteractDown)
                {
                    OnPointerDown(null);
                }
                else if (ControllerUtils.InteractUp)
                {
                    OnPointerUp(null);
                }
            }

            // Update our spring values
            if (_isBeingPressed)
            {
                // While held, scale is eased toward 80% of the start size with ExpoOut. A press
                // sets influence to 1, so the shrink is immediate.
                _pressInfluence = MathUtils.FrameLerp(_pressInfluence, 0.1f, true);
                _rectTransform.localScale = Vector3.LerpUnclamped(_startScale, _startScale * 0.8f,
                    Easing.Ease(Easing.Type.ExpoOut, 0f, 1f, _pressInfluence));
            }
            else
            {
                // After release, ElasticIn easing on the decaying influence lets the scale spring
                // back to normal.
                _pressInfluence = MathUtils.FrameLerp(_pressInfluence, 0.8f, false);
                _rectTransform.localScale = Vector3.LerpUnclamped(_startScale, _startScale * 0.8f,
                    Easing.Ease(Easing.Type.ElasticIn, 0f, 1f, _pressInfluence));
            }

            // Position follows _wasPressed: after a release the alarm slides toward the hidden
            // offset with QuintIn, and ResetTransform brings it back.
            _positionInfluence = MathUtils.FrameLerp(_positionInfluence, 0.3f, _wasPressed);
            _rectTransform.anchoredPosition =
                Easing.Vector2Ease(Easing.Type.QuintIn, _startAnchorPosition, _outAnchoredPosition, _positionInfluence);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // LevelUI may already be gone during teardown, hence the null check before
            // unsubscribing.
            if (LevelUI.Instance != null)
            {
                LevelUI.Instance.OnHomeYesClickedAction -= StopAllCoroutines;
            }
        }

        /// <summary>
        /// Stopping coroutines first keeps repeated Show calls from running two shake loops.
        /// Choosing "yes" on the home prompt also stops the shake.
        /// </summary>
        public void Show()
        {
            StopAllCoroutines();

            // Reset position
            ResetTransform();

            // Then start shake
            StartCoroutine(coroutine_Shake());

            // Register our callback
            LevelUI.Instance.OnHomeYesClickedAction += StopAllCoroutines;
        }

        #region Utility

        private void ResetTransform()
        {
            _wasPressed = false;
            _rectTransform.anchoredPosition = _startAnchorPosition;
            _rectTransform.localScale = _startScale;
        }

        #endregion

        #region Events

        public void OnPointerDown(PointerEventData eventData)
        {
            // Return if we were already pressed recently - they held down
            if (_wasPressed)
            {
                return;
            }

            // Stop shake
            StopAllCoroutines();
            HapticFeedback.Halt();

            // Remove callback
            LevelUI.Instance.OnHomeYesClickedAction -= StopAllCoroutines;

            // Update state
            _isBeingPressed = true;
            _pressInfluence = 1f;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A release only counts if a press was accepted, so a stray up event does not fire
            // OnInteractionEvent.
            if (!_isBeingPressed)
            {
                return;
            }

            _isBeingPressed = false;
            _wasPressed = true;

            OnInteractionEvent?.Invoke();

            HapticFeedback.Trigger(HapticFeedbackPattern.ImpactLight);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Loops until StopAllCoroutines. Each cycle fires OnShakeEvent and a failure haptic, then
        /// jitters the position for 0.45 s of LocalDeltaTime and pauses 0.05 s. The random offset
        /// of up to ±25 per axis shrinks linearly; at t = 0.225 it is at most ±12.5.
        /// </summary>
        private IEnumerator coroutine_Shake()
        {
            while (true)
            {
                // Dispatch
                OnShakeEvent?.Invoke();

                // First phase jitters
                float t = 0f;
                HapticFeedback.Trigger(HapticFeedbackPattern.NotificationFailure);
                while (t < 0.45f)
                {
                    _rectTransform.anchoredPosition = _startAnchorPosition +
                                                      new Vector2(UnityEngine.Random.Range(-25f, 25f),
                                                          UnityEngine.Random.Range(-25f, 25f)) *
                                                      (1f -
                                                       t / 0.45f); // 0.45 is actually the maximum t (can't be animated)
                    t += LocalDeltaTime;
                    yield return null;
                }

                yield return new WaitForSeconds(0.05f);
            }
        }

        #endregion
    }
}
