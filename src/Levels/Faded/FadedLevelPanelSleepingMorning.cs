/*
 * Snooze panel that steps through frames with an alarm that must be snoozed once per frame. Frames
 * are the children of _framesParent, in hierarchy order. coroutine_Next blacks out the fader,
 * waits, shows the frame for the current snooze count, and then makes the alarm interactive and
 * shaking. Each accepted snooze plays a sound and advances the count. When the count reaches the
 * number of frames, the panel completes after one second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Faded
{
    public class FadedLevelPanelSleepingMorning : AbstractFadedLevelInteractivePanel
    {
        private const float ALARM_DELAY = 0.5f;

        [Header("Panel")]
        [SerializeField]
        private FadedLevelGameAlarm _alarm;

        [SerializeField]
        private CanvasGroup _fader;

        [SerializeField]
        private GameObject _framesParent;

        [Header("Audio")]
        [SerializeField]
        private FMODUnity.StudioEventEmitter _sfxBeep;

        [SerializeField]
        private FMODUnity.StudioEventEmitter _sfxSnooze;

        /// <summary>
        /// Filled in Awake from _framesParent's children; SetFrame indexes it with the snooze
        /// count.
        /// </summary>
        private GameObject[] _frames;

        /// <summary>
        /// Blocks snoozes during the delays in coroutine_Next, so an early tap does not skip a
        /// frame.
        /// </summary>
        private bool _interactable;

        /// <summary>
        /// The fader eases toward transparent while this is true and toward opaque while it is
        /// false.
        /// </summary>
        private bool _showing;

        private int _interactionCount;

        private bool _isPanelComplete;

        /// <summary>
        /// Delay before the next frame is shown: 0.5 s when the panel starts, 1 s after every
        /// snooze.
        /// </summary>
        private float _firstDelay;

        public override bool ControllerInputEnabled
        {
            set => base.ControllerInputEnabled = _alarm.ControllerInputEnabled = value;
        }

        protected override void Awake()
        {
            base.Awake();

            _alarm.OnInteractionEvent += OnInteraction;
            _alarm.OnShakeEvent += OnAlarmShake;

            _fader.alpha = 1f;

            // Gather frames
            List<GameObject> frames = new List<GameObject>();
            foreach (Transform child in _framesParent.transform)
            {
                frames.Add(child.gameObject);
            }

            _frames = frames.ToArray();
        }

        /// <summary>
        /// The fader eases clear at a rate of 2 but goes black at a rate of 10, so each reveal is
        /// slow and each blackout quick.
        /// </summary>
        protected override void Update()
        {
            base.Update();

            // Update fade
            _fader.alpha = Mathf.Lerp(_fader.alpha, _showing ? 0 : 1, LocalDeltaTime * (_showing ? 2f : 10f));
        }

        protected override void OnPanelStart()
        {
            base.OnPanelStart();

            _firstDelay = ALARM_DELAY;
            StartCoroutine(coroutine_Next());
        }

        #region Events

        private void OnInteraction()
        {
            // Lazy return
            if (!_interactable)
            {
                return;
            }

            // Ensure that the panel isn't complete
            if (_isPanelComplete)
            {
                return;
            }

            _sfxSnooze.Play();

            _interactionCount++;

            // With 3 frames, frame 0 shows first; snoozes 1 and 2 show frames 1 and 2, and snooze
            // 3 completes the panel.
            if (_interactionCount >= _frames.Length)
            {
                CompletePanel();
                return;
            }

            _firstDelay = 1f;
            ShowNext();
        }

        private void OnAlarmShake()
        {
            _sfxBeep.Play();
        }

        #endregion

        #region Sequences

        private void ShowNext()
        {
            StartCoroutine(coroutine_Next());
        }

        private void CompletePanel()
        {
            _isPanelComplete = true;
            StartCoroutine(coroutine_Complete());
        }

        #endregion

        #region Utility

        private void SetFrame(int frame)
        {
            // Turn all off
            for (int i = 0; i < _frames.Length; ++i)
            {
                // Only one frame is active at a time.
                _frames[i].SetActive(false);
            }

            // Then turn on desired
            _frames[frame].SetActive(true);
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// Clears _showing and _interactable, waits _firstDelay, then reveals the frame for the
        /// current count. After ALARM_DELAY it accepts snoozes and starts the alarm's shake.
        /// </summary>
        private IEnumerator coroutine_Next()
        {
            _showing = false;
            _interactable = false;
            yield return WaitForSeconds(_firstDelay);
            _showing = true;

            SetFrame(_interactionCount);

            yield return WaitForSeconds(ALARM_DELAY);
            _interactable = true;

            _alarm.Show();
        }

        private IEnumerator coroutine_Complete()
        {
            // The alarm stops taking clicks, and _showing keeps the fader clear for the final
            // second before the node completes.
            _alarm.CanvasGroup.interactable = false;
            _showing = true;
            yield return WaitForSeconds(1f);

            // Then complete
            CompleteContentNode();
        }

        #endregion
    }
}
