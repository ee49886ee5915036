/*
 * Builds the years timeline. One progress value is driven by the slider as a velocity, by clock
 * rotation deltas and by direct scroll positions. It is clamped to the total range and mapped onto
 * a sequence of panels that slide across in overlapping windows. When progress reaches the end,
 * the clock fades out and the next-level button appears; pressing it completes the level.
 */
using System.Collections;
using UnityEngine;

using Levels.Minigames;
using UnityEngine.Rendering;
using Levels.Minigames.AnalogClock;
using System.Linq;


namespace Levels.Years
{
	public class YearsLevel : AbstractLevel
    {
        public delegate void TimelineAction(float value);
        public TimelineAction OnTimelineChanged;

		[Header("Properties")]
		[SerializeField] private float _maxRotationsPerSecond       = 1f;

		[SerializeField] private CameraRegionComponent _startRegion = null;
        [SerializeField] private AnalogClockMinigame _clockMinigame = null;
        [SerializeField] private ContentScroller _scroller          = null;
        [SerializeField] private SliderMinigame _slider             = null;
        [SerializeField] private float _maxSpeed                    = 0f;
        [SerializeField] private NavButton _nextLevelButton         = null;
        [SerializeField] private CanvasGroup _clockCanvasGroup      = null;

        [SerializeField] private AbstractYearsLevelFadeBehaviour[] _panels = default;


        private float _progress                                     = 0f;
        private float _range                                        = 0f;
		private float[] _lengths					                = null;
		private float[] _curveLengths			                    = null;

        private float _currentVelocity;
        private bool _complete;


		protected override void Start()
        {
            base.Start();

            LevelCamera.Instance.Set(_startRegion.region);

            _clockMinigame.OnChangedEvent += OnClockChanged;
            _slider.OnChangedEvent += OnSliderChanged;

			// Each panel's window is its travel length scaled by its Duration.
			_lengths = _panels.Select(p => p.Length * p.Duration).ToArray();
			// A trailing zero lets the last panel read the curve length at i + 1 without going out
			// of range.
			_curveLengths = _panels.Select(p => p.CurveLength * p.Duration).Concat(new float[] { 0 }).ToArray();

			_range = 0f;
            for (int i = 0; i < _panels.Length; i++)
            {
                // Later panels get lower sorting orders, so earlier panels draw in front.
                _panels[i].gameObject.AddComponent<SortingGroup>().sortingOrder = -i;
                _range += _panels[i].Length * _panels[i].Duration;
                // Neighbouring windows overlap by the smaller of their curve lengths. Example:
                // three panels of length 10 and curve 2.5 give 30 - 2.5 - 2.5 - 0 = 25.
                _range -= Mathf.Min(_curveLengths[i + 1], _curveLengths[i]);
            }


            _nextLevelButton.SetStateImmediate(NavButtonState.Hidden);
            _nextLevelButton.OnClickEvent += OnNextLevelButtonPressed;

            _scroller.OnScrolled += OnScrollInput;
        }

        protected override void Update()
        {
            base.Update();

            if (_complete) { return; }
            // The slider value acts as a signed speed, scaled by _maxSpeed.
            _progress += _currentVelocity * _maxSpeed * Time.deltaTime;
            _progress = Mathf.Clamp(_progress, 0f, _range);

            if (OnTimelineChanged != null) { OnTimelineChanged.Invoke(_progress); }

            if (_progress >= _range)
            {
                // From the next frame on, Update does no further work, so the panels stay in their
                // final state.
                _complete = true;

                StartCoroutine(coroutine_HideClock());
            }

			float t = 0f;
            for (int i = 0; i < _panels.Length; i++)
            {
                AbstractYearsLevelFadeBehaviour panel = _panels[i];

				float start = t;
				float end = t + _lengths[i];
				// Panels outside their window are passed 1 instead of a curve position.
				if (_progress >= start && _progress <= end)
				{
					float width = panel.Length;
					float fromX = -panel.Length;

					float value = Mathf.InverseLerp(start, end, _progress);
                    panel.Set(value);

					// The first panel moves from 0 to -Length, the last from Length to 0, and
					// middle panels from Length to -Length.
					if (i == 0)
					{
						panel.transform.SetPosition(Mathf.Lerp(0f, fromX, panel.GetEasedValueForFirstPanel(value)));
					}
					else if (i == _panels.Length - 1)
					{
						panel.transform.SetPosition(Mathf.Lerp(width, 0f, panel.GetEasedValueForLastPanel(value)));
					}
					else
					{
						panel.transform.SetPosition(Mathf.Lerp(width, fromX, panel.GetEasedValue(value)));
					}
				}
				else
				{
					panel.transform.SetPosition(1);
				}

				// The next window starts before this one ends, by the same overlap used to compute
				// _range in Start, so the total matches.
				t = end - Mathf.Min(_curveLengths[i + 1], _curveLengths[i]); 
			}
        }


        private void OnClockChanged(float delta)
        {
            // Each clock step is capped at _maxRotationsPerSecond * deltaTime; at 1 per second and
            // 60 fps that is about 0.0167.
            float total = _maxRotationsPerSecond * Time.deltaTime;
            _progress += Mathf.Clamp(delta, -total, total);
            _progress = Mathf.Clamp(_progress, 0f, _range);
        }

        private void OnScrollInput(float position)
        {
            // Scrolling sets progress outright instead of adding to it.
            _progress = Mathf.Clamp(position, 0f, _range);
        }

        private void OnSliderChanged(float value)
        {
            _currentVelocity = value;
        }

        private void OnNextLevelButtonPressed()
        {
            CompleteLevel();
        }

        private IEnumerator coroutine_HideClock()
        {
            // The clock is disabled first, so it takes no input while fading.
            _clockMinigame.SetInteractable(false);

            yield return Easing.TweenValue(1f, 0f, 1f, Easing.Type.Linear, t =>
            {
                _clockCanvasGroup.alpha = t;
            });


            _clockCanvasGroup.gameObject.SetActive(false);
            _nextLevelButton.SetState(NavButtonState.Visible);
		}
    }
}
