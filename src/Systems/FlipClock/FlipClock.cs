/*
 * Shows a time of day on two text meshes, taken from a running count of minutes that may go past
 * one day or below zero. It can also tween from the current count to a target after a delay.
 * Starting a new animation stops the one already running.
 */
using System.Collections;
using UnityEngine;

namespace Systems.FlipClock
{
    public class FlipClock : AbstractMonoBehaviour
    {
        private const int MINUTES_PER_DAY = 24 * 60;

        [SerializeField] private TextMesh _hourText;
        [SerializeField] private TextMesh _minuteText;

        private int _totalMinutes;
        private Coroutine _animation;

        public int TotalMinutes
        {
            get { return _totalMinutes; }
            set
            {
                _totalMinutes = value;
                // Wraps the count into the range 0 to 1439, negatives included. For example, -30
                // gives (-30 + 1440) % 1440 = 1410, which shows as 23 and 30.
                int minutes = (value % MINUTES_PER_DAY + MINUTES_PER_DAY) % MINUTES_PER_DAY;
                _hourText.text = (minutes / 60).ToString();
                _minuteText.text = (minutes % 60).ToString("00");
            }
        }

        public static int HourAndMinuteToTotalMinutes(int hour, int minute)
        {
            return hour * 60 + minute;
        }

        public void SetTime(int hour, int minute)
        {
            TotalMinutes = HourAndMinuteToTotalMinutes(hour, minute);
        }

        public void AnimateTo(int totalMinutes, float duration, float delay, Easing.Type ease)
        {
            if (_animation != null)
                StopCoroutine(_animation);
            _animation = StartCoroutine(coroutine_AnimateTo(totalMinutes, duration, delay, ease));
        }

        private IEnumerator coroutine_AnimateTo(int totalMinutes, float duration, float delay, Easing.Type ease)
        {
            yield return WaitForSeconds(delay);

            int start = _totalMinutes;
            // The tween runs on the unwrapped count. Going from 1430 to 70 therefore runs
            // backwards through the day, while going to 1510 passes midnight forwards. Each step
            // is rounded to whole minutes.
            yield return TweenValue(start, totalMinutes, duration, ease, t => TotalMinutes = Mathf.RoundToInt(t));
            _animation = null;
        }
    }
}
