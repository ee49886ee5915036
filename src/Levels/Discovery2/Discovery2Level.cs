/*
 * Runs the level as a fixed chain of presses and events. The play button fades out the intro and
 * then starts the timeline puzzle. The controller's zoom reveals the next button, which advances
 * the content sequence and fades the music into an end sting. The outro's completion reveals the
 * end button, which completes the level. Start hides the next and end buttons, so each one appears
 * only when its event fires.
 */
using System;
using System.Collections;
using FMODUnity;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Discovery2 {
    public class Discovery2Level : AbstractLevel {
        [SerializeField]
        private ContentSequence _contentSequence = default;

        [Header("Content references")]
        [SerializeField]
        private ContentNode _intro = default;
        [SerializeField]
        private CanvasGroup _titleCard = default;
        [SerializeField]
        private SpriteRenderer[] _introRenderers = default;
        [SerializeField]
        private Puzzles.Timeline.TimelinePuzzle _puzzle = default;
        [SerializeField]
        private Discovery2LevelTimelineController _controller = default;
        [SerializeField]
        private ContentNode _outro = default;

        [Header("Button references")]
        [SerializeField]
        private UISimpleButton _playButton = default;
        [SerializeField]
        private NavButton _nextButton = default;
        [SerializeField]
        private NavButton _endButton = default;

        [Header("Audio")]
        [SerializeField]
        private StudioEventEmitter _music = default;
        [SerializeField]
        private StudioEventEmitter _phoneMusic = default;
        [SerializeField]
        private StudioEventEmitter _endSting = default;

        /// <summary>
        /// Each reveal handler also turns on controller input for its button, because Start leaves
        /// only the play button accepting it.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            _playButton.OnClickEvent += OnPlayButtonClicked;
            _outro.OnCompleteEvent += () => {
                _endButton.ControllerInputEnabled = true;
                _endButton.SetState(NavButtonState.Visible);
            };
            _controller.OnZoomComplete += () => {
                _nextButton.ControllerInputEnabled = true;
                _nextButton.SetState(NavButtonState.Visible);
            };
            _nextButton.OnClickEvent += OnNextButtonClicked;
            _endButton.OnClickEvent += CompleteLevel;
        }

        protected override void Start() {
            base.Start();
            LevelCamera.Instance.SetDelayed(_intro.CameraRegion);
            _nextButton.SetStateImmediate(NavButtonState.Hidden);
            _endButton.SetStateImmediate(NavButtonState.Hidden);
            _playButton.ControllerInputEnabled = true;
        }

        /// <summary>
        /// The intro node completes at once while the fade coroutine keeps running. The play button
        /// is then shut off for both touch and controller, so a second press cannot restart the
        /// fade or replay the phone music.
        /// </summary>
        private void OnPlayButtonClicked() {
            StartCoroutine(coroutine_FadeOutIntro());
            _intro.CompleteNode();
            _phoneMusic.Play();
            HapticFeedback.Trigger(HapticFeedbackPattern.ImpactMedium);
            _playButton.IsInteractive = _playButton.ControllerInputEnabled = false;
        }

        /// <summary>
        /// Controller input is switched off as the button hides, so the sequence can only be
        /// advanced once from here.
        /// </summary>
        private void OnNextButtonClicked() {
            _contentSequence.Next();
            _nextButton.SetState(NavButtonState.Hidden);
            StartCoroutine(coroutine_FadeOutMusic());
            _nextButton.ControllerInputEnabled = false;
        }

        private void SetMusicVolume(float volume) {
            _music.SetParameter("volume", volume);
        }

        private IEnumerator coroutine_FadeOutMusic() {
            // The two-second fade is not yielded on, so the sting plays one second in, when the
            // linear fade has the volume at 0.5.
            Easing.TweenValue(1, 0, 2, Easing.Type.Linear, SetMusicVolume);
            yield return WaitForSeconds(1);
            _endSting.Play();
        }

        private IEnumerator coroutine_FadeOutIntro() {
            // Yielding on the tween makes the puzzle start only after the one-second fade. t runs
            // from 1 to 0 and is written as alpha to the title card and to every intro sprite, and
            // each sprite keeps its own red, green and blue.
            yield return Easing.TweenValue(1, 0, 1, Easing.Type.Linear, (t) => {
                _titleCard.alpha = t;
                foreach(var sr in _introRenderers) {
                    sr.color = new Color(sr.color.r, sr.color.g, sr.color.b, t);
                }
            });
            _puzzle.StartPuzzle();
        }
    }
}
