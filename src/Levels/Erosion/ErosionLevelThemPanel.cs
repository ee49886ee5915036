/*
 * Turning the clock adds to a timeline value. Each frame that value drives the container's scale,
 * the start music's progress, crossfades between the frame sprites and the cursor blend. When the
 * timeline reaches its total, the panel locks the clock, fades in the fader and reveals the next
 * button. Pressing that button completes the node and crossfades from the start music to the end
 * music.
 */
using Levels.Minigames.AnalogClock;
using UnityEngine;
using FMODUnity;

namespace Levels.Erosion {
    [RequireComponent(typeof(ContentNode))]
    public class ErosionLevelThemPanel : AbstractMonoBehaviour {
        /// <summary>
        /// Clock change, after scaling by _speed, that must accumulate before the panel completes.
        /// </summary>
        private const float TOTAL_TIMELINE_VALUE = 7.0f;

        private const float CONTAINER_SCALE_START = 1.0f;
        private const float CONTAINER_SCALE_END = 0.7f;

        [Space(10.0f)]
        [SerializeField]
        private float _speed = 1.0f;
        [SerializeField]
        private AnalogClockMinigame _clock;
        [SerializeField]
        private SpriteRenderer _fader;
        [SerializeField]
        private NavButton _nextButton;
        [SerializeField]
        private Transform _frameContainer;
        [SerializeField]
        private SpriteRenderer[] _frames;
        [SerializeField]
        private CursorConfig.Cursors[] _cursors;
        [Space(10.0f)]
        [SerializeField]
        private FMODUnity.StudioEventEmitter _bgmStart;
        [SerializeField]
        private FMODUnity.StudioEventEmitter _bgmEnd;

        /// <summary>
        /// Once set, both the clock handler and the per-frame update return early.
        /// </summary>
        private bool _isComplete;
        private float _timelineValue;
        private ContentNode _contentNode;
        /// <summary>
        /// Set on node start; cursor blending is skipped until then, although frames still update.
        /// </summary>
        private bool _started;

        protected override void Start() {
            base.Start();

            _contentNode = GetComponent<ContentNode>();
            _contentNode.OnStartEvent += () => {
                _clock.ControllerInputEnabled = true;
                _started = true;
            };
            _contentNode.OnPreStart += () => {
                CursorManager.Instance.SetMouseCursorOverride(_cursors[0]);
            };
            _clock.OnChangedEvent += OnClockChange;
            _nextButton.OnClickEvent += OnNextButtonPressed;
            _nextButton.SetStateImmediate(NavButtonState.Hidden);

            SetFaderAlpha(0.0f);
        }

        protected override void Update() {
            base.Update();

            HandleClockInput();
        }

        private void HandleClockInput() {

            const float SMOOTH_MULT = 0.6f;

            if (_isComplete) {
                return;
            }

            // Normalised progress. For example, a timeline value of 3.5 gives 0.5.
            float tweenProgress = Mathf.Clamp01(_timelineValue / TOTAL_TIMELINE_VALUE);
            // This branch runs once, because _isComplete stops later frames. It switches input
            // from the clock to the button and fades the fader in over 1 second. The button
            // appears after 1 second.
            if (tweenProgress >= 1.0f) {
                _isComplete = true;

                _clock.SetInteractable(false);
                _clock.ControllerInputEnabled = false;

                _nextButton.ControllerInputEnabled = true;
                TweenValue(1.0f, (float t) => {
                    SetFaderAlpha(t);
                });

                TimeDelayedCallback(1.0f, () => {
                    _nextButton.SetState(NavButtonState.Visible);
                });

                CursorManager.Instance.SetMouseCursorOverride(_cursors[_cursors.Length - 1]);
                return;
            }

            _frameContainer.localScale = Easing.Vector3Ease(Easing.Type.SineInOut, Vector3.one * CONTAINER_SCALE_START,
                Vector3.one * CONTAINER_SCALE_END, tweenProgress);

            _bgmStart.SetParameter("progress", tweenProgress);

            // Each frame owns an equal slice of progress, with crossfade bands half of 0.6 slice
            // wide on each side of its edges. With 4 frames, the slice is 0.25, the half band is
            // 0.075, and roughFrameIndex is (int)Lerp(0, 3, progress).
            float frameSumWeight = 1.0f / _frames.Length;
            float smoothValue = frameSumWeight * SMOOTH_MULT * 0.5f;
            int roughFrameIndex = (int)Mathf.Lerp(0, _frames.Length - 1, tweenProgress);
            // All frames are cleared first, so frames outside the window below stay invisible.
            for (int k = 0; k < _frames.Length; k++) {
                SetSpriteAlpha(_frames[k], 0.0f);
            }

            CursorConfig.Cursors c1 = _cursors[0];
            CursorConfig.Cursors c2 = _cursors[_cursors.Length - 1];
            float ct = -1.0f;

            for (int i = 0; i < _frames.Length; i++) {
                // Only the rough frame and its neighbours get an alpha, which is enough because
                // bands only reach into adjacent slices.
                if (i < roughFrameIndex - 1 || i > roughFrameIndex + 1) {
                    continue;
                }

                float alpha = 0.0f;
                MinMax frameRange = new MinMax(frameSumWeight * i, frameSumWeight * (i + 1));
                MinMax frameRangeLower = new MinMax(frameRange.min - smoothValue, frameRange.min + smoothValue);
                MinMax frameRangeUpper = new MinMax(frameRange.max - smoothValue, frameRange.max + smoothValue);
                // Computed but not read below.
                MinMax frameRangeTransition = new MinMax(frameRangeLower.min, frameRangeUpper.max);

                float lowerBoundaryAlpha = 0.0f;
                float upperBoundaryAlpha = 0.0f;
                // The first and last frames stay fully shown beyond their outer edges, so the ends
                // of the timeline are never blank.
                if (i == 0) {
                    lowerBoundaryAlpha = 1.0f;
                }
                if (i == _frames.Length - 1) {
                    upperBoundaryAlpha = 1.0f;
                }
                // With 4 frames, frame 1 spans 0.25–0.5, with bands 0.175–0.325 and 0.425–0.575.
                // It fades in across the first band, is opaque between the bands and fades out
                // across the second.
                if (tweenProgress < frameRangeLower.min) {
                    alpha = lowerBoundaryAlpha;
                }
                else if (tweenProgress > frameRangeUpper.max) {
                    alpha = upperBoundaryAlpha;
                }
                else if (frameRangeLower.Contains(tweenProgress)) {
                    alpha = Mathf.Lerp(lowerBoundaryAlpha, 1.0f, frameRangeLower.GetPercentage(tweenProgress));
                }
                else if (frameRangeUpper.Contains(tweenProgress)) {
                    alpha = Mathf.Lerp(1.0f, upperBoundaryAlpha, frameRangeUpper.GetPercentage(tweenProgress));
                }
                else {
                    alpha = 1.0f;
                }

                SetSpriteAlpha(_frames[i], alpha);

                // The first visible frame fixes the cursor pair. As its alpha drops, ct rises
                // towards the next frame's cursor. This indexes _cursors by frame, so it needs at
                // least as many cursors as frames.
                if (alpha > 0.0f && ct < 0.0f) {
                    ct = 1.0f - alpha;
                    c1 = _cursors[i];
                    c2 = (i == _frames.Length - 1) ? _cursors[i] : _cursors[i + 1];
                }
            }

            if(_started) {
                CursorManager.Instance.SetCursorTransition(c1, c2, ct);
            }
        }

        private void SetFaderAlpha(float alpha) {
            _fader.color = new Color(1.0f, 1.0f, 1.0f, alpha);
        }

        private void SetSpriteAlpha(SpriteRenderer spriteRenderer, float alpha) {
            spriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, alpha);
        }

        private void OnClockChange(float delta) {
            if (_isComplete) {
                return;
            }

            // Turning back lowers progress; the clamp keeps it between 0 and the total.
            _timelineValue += delta * _speed;
            _timelineValue = Mathf.Clamp(_timelineValue, 0.0f, TOTAL_TIMELINE_VALUE);
        }

        /// <summary>
        /// Starts the end music before the 6-second crossfade. The start music is stopped only when
        /// the crossfade ends.
        /// </summary>
        private void OnNextButtonPressed() {
            _nextButton.ControllerInputEnabled = false;
            _contentNode.CompleteNode();
            _bgmEnd.Play();
            TweenValue(6.0f, SetMusicCrossfade, OnMusicCrossfadeEnd);
        }

        /// <summary>
        /// As value runs from 0 to 1, the start music falls from full to silent by 0.5. The end
        /// music stays silent until 0.5 and then rises. At 0.25 they are at 0.5 and 0; at 0.75 they
        /// are at 0 and 0.5.
        /// </summary>
        private void SetMusicCrossfade(float value) {
            _bgmStart.SetParameter("volume", Mathf.InverseLerp(.5f, 0f, value));
            _bgmEnd.SetParameter("volume", Mathf.InverseLerp(.5f, 1f, value));
        }

        private void OnMusicCrossfadeEnd() {
            _bgmStart.Stop();
        }
    }
}
