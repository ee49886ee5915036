/*
 * Turns turns of an analog clock into a scrubbed sequence of sprite frames that cross-fade into
 * one another. Each clock change adds a scaled delta to a timeline value, clamped to 0..5. Every
 * Update maps that value to t in 0..1 and sets the alpha of the frames around the current
 * position. When t reaches 1 the clock is locked and the fader sprite is tweened toward full
 * alpha. The next button appears a second later, and pressing it completes the ContentNode. Start
 * hooks the ContentNode events that enable clock controller input and set the cursor, then hides
 * the button and the fader.
 */
using Levels.Minigames;
using Levels.Minigames.AnalogClock;
using UnityEngine;

namespace Levels.Erosion
{
    [RequireComponent(typeof(ContentNode))]
    public class ErosionLevelDeskPanel : AbstractMonoBehaviour
    {
        /// <summary>
        /// Timeline value at which scrubbing is finished; HandleClockInput uses t = _timelineValue
        /// / 5.
        /// </summary>
        private const float TOTAL_TIMELINE_VALUE = 5f;
        
        [SerializeField]
        private AnalogClockMinigame _clock;

        [SerializeField]
        private SpriteRenderer _fader;

        [SerializeField]
        private SpriteRenderer[] _frames;

        /// <summary>
        /// Multiplier on each clock delta; at 0.5, clock deltas must add up to 10 to fill the
        /// 5-unit timeline.
        /// </summary>
        [Space(10)]
        [SerializeField]
        private float _speed = 0.5f;
        
        [SerializeField]
        private NavButton _nextButton;

        /// <summary>
        /// Set once t reaches 1. Afterwards both HandleClockInput and OnClockChange return early,
        /// so the completion steps run only once and the timeline stops moving.
        /// </summary>
        private bool _isComplete;

        private float _timelineValue;

        private ContentNode _contentNode;
        
        protected override void Start()
        {
            base.Start();

            _contentNode = GetComponent<ContentNode>();
            // The clock only accepts controller input once the node has started, not while it is
            // still transitioning in.
            _contentNode.OnStartEvent += () => { _clock.ControllerInputEnabled = true; };
            _contentNode.OnPreStart += () =>
            {
                CursorManager.Instance.SetMouseCursorOverride(CursorConfig.Cursors.Erosion_FlorenceHand);
            };

            _clock.OnChangedEvent += OnClockChange;
            _nextButton.OnClickEvent += OnNextButtonPressed;

            // The button starts hidden and the fader starts transparent; both are revealed only by
            // the completion branch.
            _nextButton.SetStateImmediate(NavButtonState.Hidden);
            SetFaderAlpha(0f);
        }
        
        protected override void Update()
        {
            base.Update();

            HandleClockInput();
        }

        private void HandleClockInput()
        {
            // Fraction of one frame's span given to a cross-fade, split half before and half after
            // each frame boundary.
            float overlapScale = 0.6f;
            
            if (_isComplete)
            {
                return;
            }

            float t = Mathf.Clamp01(_timelineValue / TOTAL_TIMELINE_VALUE);

            if (t >= 1f)
            {
                _isComplete = true;
                _clock.SetInteractable(false);

                _clock.ControllerInputEnabled = false;
                _nextButton.ControllerInputEnabled = true;

                // Each tweened value goes to SetFaderAlpha, so the fader rises from transparent
                // toward opaque over the timeline's final moments.
                TweenValue(1f, value =>
                {
                    SetFaderAlpha(value);
                });

                // The next button is revealed one second after completion, with its controller
                // input already enabled.
                TimeDelayedCallback(1f, () =>
                {
                    _nextButton.SetState(NavButtonState.Visible);
                });
                return;
            }

            // With 5 frames, progressPerFrame is 0.2 and transitionOffset is 0.2 * 0.6 * 0.5 =
            // 0.06. At t = 0.5, index = (int)Lerp(0, 4, 0.5) = 2.
            float progressPerFrame = 1f / _frames.Length;
            float transitionOffset = progressPerFrame * overlapScale * 0.5f;
            int index = (int)Mathf.Lerp(0, _frames.Length - 1, t);
            
            for (int i = 0; i < _frames.Length; ++i)
            {
                // Every frame is cleared first, so frames outside the neighbourhood of index stay
                // invisible.
                SetSpriteAlpha(_frames[i], 0f);
            }

            for (int i = 0; i < _frames.Length; ++i)
            {
                // Only index - 1, index and index + 1 are blended; other frames keep the zero
                // alpha set above.
                if (i < index - 1 || i > index + 1)
                {
                    continue;
                }

                float alpha = 0f;

                // Frame i owns the band [i / n, (i + 1) / n] of t. Each boundary has an overlap
                // window 2 * transitionOffset wide. With 5 frames, frame 2 has overlapLeft
                // 0.34–0.46 and overlapRight 0.54–0.66.
                MinMax frameRange = new MinMax(progressPerFrame * i, progressPerFrame * (i + 1));
                MinMax overlapLeft = new MinMax(frameRange.min - transitionOffset, frameRange.min + transitionOffset);
                MinMax overlapRight = new MinMax(frameRange.max - transitionOffset, frameRange.max + transitionOffset);
                MinMax overlapRange = new MinMax(overlapLeft.min, overlapRight.max);

                float startAlpha = 0f;
                float endAlpha = 0f;

                // The first frame is opaque before its left overlap and the last is opaque after
                // its right overlap. This avoids a blank screen at t = 0 and at the end.
                if (i == 0)
                {
                    startAlpha = 1f;
                }

                if (i == _frames.Length - 1)
                {
                    endAlpha = 1f;
                }

                if (t < overlapLeft.min)
                {
                    // We're in a region where there is no overlap (left)
                    alpha = startAlpha;
                }
                else if (t > overlapRight.max)
                {
                    // We're in a region where there is no overlap (right)
                    alpha = endAlpha;
                }
                else if (overlapLeft.Contains(t))
                {
                    // Inside the left window the frame fades in, blended by how far t is through
                    // overlapLeft; the outgoing neighbour fades out in the same window.
                    alpha = Mathf.Lerp(startAlpha, 1f, overlapLeft.GetPercentage(t));
                }
                else if (overlapRight.Contains(t))
                {
                    alpha = Mathf.Lerp(1f, endAlpha, overlapRight.GetPercentage(t));
                }
                else
                {
                    // Between its two overlap windows the frame is fully opaque.
                    alpha = 1f;
                }

                SetSpriteAlpha(_frames[i], alpha);
            }
        }

        /// <summary>
        /// Directly set the alpha of the internal fader without any fuss
        /// </summary>
        /// <param name="alpha"></param>
        private void SetFaderAlpha(float alpha)
        {
            // RGB is always white, so only the alpha changes the fader's look.
            _fader.color = new Color(1f, 1f, 1f, alpha);
        }

        /// <summary>
        /// Directly set the alpha of the specified sprite renderer
        /// </summary>
        /// <param name="spriteRenderer"></param>
        /// <param name="alpha"></param>
        private void SetSpriteAlpha(SpriteRenderer spriteRenderer, float alpha)
        {
            spriteRenderer.color = new Color(1f, 1f, 1f, alpha);
        }

        #region Events

        private void OnClockChange(float delta)
        {
            if (_isComplete)
            {
                return;
            }

            // Deltas can be negative and rewind the timeline; the clamp keeps the value within
            // 0..5.
            _timelineValue += delta * _speed;
            _timelineValue = Mathf.Clamp(_timelineValue, 0f, TOTAL_TIMELINE_VALUE);
        }

        private void OnNextButtonPressed()
        {
            // Controller input on the button is switched off before the node is completed.
            _nextButton.ControllerInputEnabled = false;
            _contentNode.CompleteNode();
        }
        #endregion
    }
}
