/*
 * Maps the scroll value to an integer between _minValue and _maxValue, snapped to _granularity
 * steps and optionally never falling. A coroutine that runs while the object is enabled writes
 * that value into the text every _frameTime seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.End {
    public class EndLevelNumberScroller : AbstractEndLevelScrollBehaviour {
        [SerializeField]
        private Text _text;
        [SerializeField]
        private int _minValue;
        [SerializeField]
        private int _maxValue;
        [SerializeField]
        private bool _disallowDecrease;
        [SerializeField]
        private ContentScroller _contentScroller;
        [SerializeField]
        private float _frameTime = 0.1f;
        [SerializeField]
        private float _granularity = 25.0f;

        private int _currentValue;

        protected override void OnEnable() {
            base.OnEnable();

            StartCoroutine(coroutine_UpdateText());
        }

        protected override void OnDisable() {
            base.OnDisable();
            StopAllCoroutines();
        }

        protected override void OnScroll(float t) {
            base.OnScroll(t);

            // Stops updating once the content scroller has passed its end.
            if (_contentScroller.ScrollValue > 1.0f) {
                return;
            }

            // Quantises t. With granularity 25, t 0.43 becomes 10.75, rounds to 11 and gives 0.44;
            // with min 0 and max 1000, the target is 440.
            t *= _granularity;
            t = Mathf.RoundToInt(t);
            t /= _granularity;
            float target = Mathf.Lerp(_minValue, _maxValue, t);
            // A lerp weight of 1 yields the target itself, so this rounds the target to an int.
            int newValue = Mathf.RoundToInt(Mathf.Lerp(_currentValue, target, 1.0f));

            if (_disallowDecrease) {
                newValue = Mathf.Max(newValue, _currentValue);
            }

            _currentValue = newValue;
        }

        /// <summary>
        /// Refreshes at its own interval regardless of scroll events. Format N0 adds group
        /// separators and drops decimals.
        /// </summary>
        private IEnumerator coroutine_UpdateText() {
            while (true) {
                _text.text = _currentValue.ToString("N0");
                yield return new WaitForSeconds(_frameTime);
            }
        }
    }
}
