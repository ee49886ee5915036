/*
 * Plays the morning alarm sequence: each accepted snooze on _alarm moves to the next child frame
 * of _framesParent, and the panel completes once the snooze count reaches the number of frames.
 * Each step runs coroutine_Next, which covers the screen with _fader, waits, reveals the frame
 * matching the snooze count, then after ALARM_DELAY accepts input again and shows the alarm.
 * _showing drives the fader in Update, and _interactable blocks snoozes during these steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Levels.Adulthood3 {
    public class Adulthood3LevelPanelSleepingMorning : AbstractAdulthood3LevelInteractivePanel {
        private const float ALARM_DELAY = 0.5f;

        [Header("Panel")]
        [SerializeField] private Adulthood3LevelGameAlarm _alarm;
        [SerializeField] private CanvasGroup _fader;
        [SerializeField] private GameObject _framesParent;
        [Header("Audio")]
        [SerializeField] private FMODUnity.StudioEventEmitter _sfxBeep;
        [SerializeField] private FMODUnity.StudioEventEmitter _sfxSnooze;
        [Header("Localization")]
        [SerializeField] private RectTransform _florenceText;

        private GameObject[] _frames;
        private bool _interactable;
        private bool _showing;
        private int _interactionCount;
        private bool _isPanelComplete;
        private float _firstDelay;

        protected override void Awake() {
            base.Awake();

            _alarm.OnInteractionEvent += OnInteraction;
            _alarm.OnShakeEvent += OnAlarmShake;

            _fader.alpha = 1;

            var frames = new List<GameObject>();

            // Frames are taken in child order, so frame i is shown after i snoozes.
            foreach (Transform child in _framesParent.transform) {
                frames.Add(child.gameObject);
            }

            _frames = frames.ToArray();

            // When the current language name contains "arabic" in lower case, the text rect's
            // height is set to zero.
            if (I2.Loc.LocalizationManager.CurrentLanguage.ToLower().Contains("arabic")) {
                _florenceText.sizeDelta = new Vector2(_florenceText.sizeDelta.x, 0);
            }
        }

        protected override void Update() {
            base.Update();

            // Fades to opaque at rate 10 but reveals at rate 2, so covering is fast and uncovering
            // slow.
            _fader.alpha = Mathf.Lerp(_fader.alpha, _showing ? 0 : 1, LocalDeltaTime * (_showing ? 2 : 10));
        }

        protected override void OnPanelStart() {
            base.OnPanelStart();

            // The first reveal waits only 0.5 seconds; later reveals wait 1 second.
            _firstDelay = ALARM_DELAY;
            StartCoroutine(coroutine_Next());
            _alarm.ControllerInputEnabled = true;
        }

        private void OnInteraction() {
            if (!_interactable) {
                return;
            }

            if (_isPanelComplete) {
                return;
            }

            _sfxSnooze.Play();

            _interactionCount++;

            // With three frames, snoozes 1 and 2 show frames 1 and 2, and the third completes the
            // panel without showing another frame.
            if (_interactionCount >= _frames.Length) {
                CompletePanel();
                return;
            }

            _firstDelay = 1;
            ShowNext();
        }

        private void OnAlarmShake() {
            _sfxBeep.Play();
        }

        private void ShowNext() {
            StartCoroutine(coroutine_Next());
        }

        private void CompletePanel() {
            // Set first so any later interaction events return early.
            _isPanelComplete = true;
            _alarm.ControllerInputEnabled = false;
            StartCoroutine(coroutine_Complete());
        }

        private void SetFrame(int frame) {
            for (int i = 0; i < _frames.Length; i++) {
                _frames[i].SetActive(false);
            }

            _frames[frame].SetActive(true);
        }

        private IEnumerator coroutine_Next() {
            _showing = false;
            _interactable = false;

            yield return WaitForSeconds(_firstDelay);

            _showing = true;
            SetFrame(_interactionCount);

            yield return WaitForSeconds(ALARM_DELAY);

            _interactable = true;

            _alarm.Show();
        }

        private IEnumerator coroutine_Complete() {
            _alarm.CanvasGroup.interactable = false;
            // Keeps the fader clear while waiting to complete the node.
            _showing = true;

            yield return WaitForSeconds(1);

            CompleteContentNode();
        }
    }
}
