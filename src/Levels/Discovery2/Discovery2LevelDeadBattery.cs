/*
 * Shows a blinking dead-battery prompt and waits for the player to dismiss it, either by a touch
 * end from the Touchable or by a controller interact release. Show activates the parent, starts
 * the blink and enables controller input. The first dismissal after a short delay raises
 * OnComplete once and turns controller input off.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Discovery2
{
    [RequireComponent(typeof(Touchable))]
    public class Discovery2LevelDeadBattery : ControllerInputMonoBehaviour
    {
        [Header("Blink behaviour properties")]
        [SerializeField] private float _blinkTime = 1f;
        [SerializeField] private Image _blinker;
        [SerializeField] private GameObject _parent;

        private Touchable _touchable;

        private float _showTime;
        /// <summary>
        /// Seconds after Show before a dismissal counts; shown at t = 5, a touch at 5.2 is ignored
        /// and one at 5.3 is accepted.
        /// </summary>
        private float _delayBeforeCanDismiss = 0.3f;

        public Action OnComplete;

        private bool _hasDismissed;

        protected override void Awake()
        {
            base.Awake();

            _touchable = GetComponent<Touchable>();
            _touchable.OnTouchEndEvent += OnTouchEnd;

            _parent.SetActive(false);
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (ControllerInputEnabled && !_hasDismissed)
            {
                if (ControllerUtils.InteractUp)
                {
                    // The handler never reads its touch argument, so null is passed for controller
                    // input.
                    OnTouchEnd(null);
                }
            }
        }

        private void OnTouchEnd(TouchInfo touch)
        {
            if (_hasDismissed) return;
            if (Time.time < _showTime + _delayBeforeCanDismiss) return; // time constraint - user must spend x amount of time on screen before dismissing
            
            _hasDismissed = true;
            // Turning controller input off stops LateUpdate from polling for further interact
            // presses.
            ControllerInputEnabled = false;

            if (OnComplete != null) OnComplete();
        }

        public void Show()
        {
            _parent.SetActive(true);

            _showTime = Time.time;

            StartCoroutine(Coroutine_Blink());

            ControllerInputEnabled = true;
        }

        /// <summary>
        /// Runs for as long as the coroutine lives, starting hidden and toggling the image every
        /// _blinkTime seconds.
        /// </summary>
        private IEnumerator Coroutine_Blink()
        {
            while (true)
            {
                _blinker.enabled = false;
                yield return new WaitForSeconds(_blinkTime);
                _blinker.enabled = true;
                yield return new WaitForSeconds(_blinkTime);
            }
        }
    }
}
