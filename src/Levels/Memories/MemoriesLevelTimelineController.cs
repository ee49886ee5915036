/*
 * Drives a scrubbable timeline of frames from an analog clock minigame. Clock changes move a
 * continuous _progress between 0 and the frame count. Each Update while shown turns that progress
 * into per-frame fade and t values, plus an age label interpolated between neighbouring frames'
 * ages. Show fades in the label and slides in the clock before input is allowed. Once progress
 * comes within _crossfadeDistance of the end, the clock fades out and the next button appears;
 * pressing it raises OnTimelineComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using I2.Loc;
using Levels.Minigames.AnalogClock;

namespace Levels.Memories
{
    public class MemoriesLevelTimelineController : AbstractMonoBehaviour
    {
        public CameraRegion CameraRegion => _cameraRegionComponent.region;

        [Header("References")]
        [SerializeField] private AnalogClockMinigame _clock;
        [SerializeField] private AbstractMemoriesLevelTimelineBehaviour[] _frames;
        [SerializeField] private Text _label;
        [SerializeField] private CameraRegionComponent _cameraRegionComponent;
        [SerializeField] private CanvasGroup _clockContainer;
        [SerializeField] private NavButton _nextButton;

        [Header("Properties")]
        [SerializeField] private float _maxRotationsPerSecond = 1f;
        [SerializeField] private float _speed = 1f;
        // lerp distance between frame0 and 1, and before the last frame
        [SerializeField, Range(0f, 0.5f)] private float _crossfadeDistance = 0.4f;
        
        private bool _isShowing;
        private int _currentPanel;

        /// <summary>
        /// Position along the timeline in frame units, kept between 0 and _range by OnClockChanged.
        /// </summary>
        private float _progress;
        private float _range;

        private string _ageLabelPrefix;

        public Action OnTimelineComplete;

        public delegate void ClockAction(float panel);
        public ClockAction OnTimelinePanelChanged;

        protected override void Start()
        {
            base.Start();

            _clock.OnChangedEvent += OnClockChanged;
            _range = _frames.Length;

            // Every frame except the first starts at t 0 and fully faded out.
            for (int i = 1; i < _frames.Length; i++)
            {
                _frames[i].Set(0f, 0f);
            }

            SetLabelAlpha(0f);
            _clockContainer.alpha = 0f;
            _nextButton.SetStateImmediate(NavButtonState.Hidden);
            _nextButton.OnClickEvent += OnNextButtonClick;

            // SetLabelAge replaces KEY_REPLACE in this translated prefix with the age number.
            _ageLabelPrefix = LocalizationManager.GetTranslation(LOC_KEY);
            SetLabelAge(_frames[0].Age);
        }

        protected override void Update()
        {
            base.Update();

            if (!_isShowing)
            {
                return;
            }

            // animate each panel individually
            for (int i = 0; i < _frames.Length; i++)
            {
                if (i == 0)
                {
                    // frame 0 should only lerp in until index 1
                    float progress = Mathf.InverseLerp(1f + _crossfadeDistance, 1f - _crossfadeDistance, _progress);
                    float progressInverse = Mathf.InverseLerp(0f, 1f + _crossfadeDistance, _progress);

                    // Frame 0 is updated only while progress is below 1 + _crossfadeDistance. With
                    // 0.4 it stays fully visible up to 0.6, and its fade reaches 0 at 1.4.
                    if (_progress < 1f + _crossfadeDistance)
                    {
                        _frames[i].Set(progressInverse, progress);
                    }
                }
                else if (i == _frames.Length - 1)
                {
                    // the last frame should only lerp in shortly before its own index
                    float progress = Mathf.InverseLerp(_frames.Length - 1 - _crossfadeDistance, _frames.Length - 1 + _crossfadeDistance, _progress);
                    // With four frames and 0.4, the last frame fades in between 2.6 and 3.4, and
                    // its t runs from 2.6 to 5, one past the frame count.
                    float progressInverse = Mathf.InverseLerp(_frames.Length - 1 - _crossfadeDistance, 1 + _frames.Length, _progress);

                    if (_progress > _frames.Length - 1 - _crossfadeDistance)
                    {
                        _frames[i].Set(progressInverse, progress);
                    }
                }
                else
                {
                    float progress;
                    // Middle frame i fades in across i ± _crossfadeDistance and out across i + 1 ±
                    // _crossfadeDistance. For i = 1 and 0.4, it fades in from 0.6 to 1.4 and out
                    // from 1.6 to 2.4, while t runs from 0.6 to 2.4.
                    if (_progress < i + 1 - _crossfadeDistance)
                    {
                        progress = Mathf.InverseLerp(i - _crossfadeDistance, i + _crossfadeDistance, _progress);
                    }
                    else
                    {
                        progress = Mathf.InverseLerp(i + 1 + _crossfadeDistance, i + 1 - _crossfadeDistance, _progress);
                    }
                    float progressInverse = Mathf.InverseLerp(i - _crossfadeDistance, i + 1 + _crossfadeDistance, _progress);

                    _frames[i].Set(progressInverse, progress);
                }

                // The label is set only when progress exceeds 1 - _crossfadeDistance, and that
                // distance is at most 0.5, so this floor is never negative when used. For example,
                // progress 1.0 with 0.4 gives bottom frame 0 and goTowardsFrame 0.5, so the label
                // shows the rounded midpoint of the ages of frames 0 and 1.
                int currentBottomFrame = Mathf.FloorToInt(_progress - _crossfadeDistance);
                float goTowardsFrame = Mathf.InverseLerp(currentBottomFrame + 1 - _crossfadeDistance, currentBottomFrame + 1 + _crossfadeDistance, _progress);

                // start animation towards next panels age
                if (_progress > 1f - _crossfadeDistance && currentBottomFrame < _frames.Length - 1)
                {
                    SetLabelAge(Mathf.RoundToInt(Mathf.Lerp(_frames[currentBottomFrame].Age, _frames[currentBottomFrame + 1].Age, goTowardsFrame)));
                }
            }

            // Coming within _crossfadeDistance of the end (for example 3.6 of 4) hides the clock.
            // Hide's coroutine clears _isShowing before its first yield, so this fires only once.
            if (_progress >= _range - _crossfadeDistance)
            {
                Hide();
            }
        }

        private void OnClockChanged(float delta)
        {
            // Each clock event moves progress by at most _maxRotationsPerSecond times the frame
            // time in either direction (for example 1 × 0.016 = 0.016), however large the raw
            // delta scaled by _speed is.
            float movement = _maxRotationsPerSecond * Time.deltaTime;

            _progress += Mathf.Clamp(delta * _speed, -movement, movement);
            _progress = Mathf.Clamp(_progress, 0f, _range);

            if (OnTimelinePanelChanged != null)
            {
                OnTimelinePanelChanged(Step(_progress));
            }
        }

        private void OnNextButtonClick()
        {
            _nextButton.SetState(NavButtonState.Hidden);

            OnTimelineComplete?.Invoke();
        }

        /// <summary>
        /// Sums how far t has crossed each inner boundary's crossfade window. This gives whole
        /// numbers between windows and a smooth ramp across them: with four frames and 0.4, t 1.2
        /// gives 0.75 + 0 + 0 = 0.75.
        /// </summary>
        private float Step(float t)
        {
            float progress = 0f;
            for (int i = 1; i < _range; i++)
            {
                progress += Mathf.InverseLerp(i - _crossfadeDistance, i + _crossfadeDistance, t);
            }

            return progress;
        }

        #region Show/Hide

        public void Show()
        {
            StartCoroutine(coroutine_Show());
        }

        private void Hide()
        {
            // Controller input on the clock is cut immediately, before the fade-out starts.
            _clock.ControllerInputEnabled = false;
            StartCoroutine(coroutine_Hide());
        }

        private void SetLabelAlpha(float alpha)
        {
            _label.color = _label.color.ToAlpha(alpha);
        }

        private void SetClockAlpha(float alpha)
        {
            _clockContainer.alpha = alpha;
        }
        
        #region Age

        private void SetLabelAge(int age)
        {
            _label.text = _ageLabelPrefix.Replace(KEY_REPLACE, age.ToString());
        }

        public const string KEY_REPLACE = "{AGE}";
        public const string LOC_KEY = "level/memories/age";
        #endregion

        private IEnumerator coroutine_Hide()
        {
            _isShowing = false;
            _clock.SetInteractable(false);

            yield return Easing.TweenValue(
                1f,
                0f,
                1f,
                Easing.Type.Linear,
                SetClockAlpha
            );
            // Raycasts are blocked until the fade finishes; after that the next button is shown
            // and accepts controller input.
            _clockContainer.blocksRaycasts = false;

            _nextButton.SetState(NavButtonState.Visible);
            _nextButton.ControllerInputEnabled = true;
        }

        private IEnumerator coroutine_Show()
        {
            yield return Easing.TweenValue(
                0f,
                1f,
                1f,
                Easing.Type.Linear,
                SetLabelAlpha
            );

            // The clock container starts 64 units below its authored position and slides back up
            // over one second, with SetClockAlpha also passed to the tween.
            yield return Easing.TweenLocalPosition(
                _clockContainer.transform,
                _clockContainer.transform.localPosition + Vector3.down * 64f,
                _clockContainer.transform.localPosition,
                1f,
                Easing.Type.Linear,
                SetClockAlpha
            );

            // Update does nothing until both tweens finish, and only then is controller input on
            // the clock enabled.
            _isShowing = true;
            _clock.ControllerInputEnabled = true;
        }

        #endregion
    }
}
