/*
 * Acts as a one-shot press button for the polaroid. The first tap plays a press-and-release
 * animation, fires OnTapped at once, and fires OnSelect after _executeDelay. Later taps are
 * ignored because _hasTouched is never reset.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Puzzles.Polaroid
{
    [RequireComponent(typeof(Touchable))]
    public class PolaroidPuzzleDot : AbstractMonoBehaviour
    {
        /// <summary>
        /// Zero offset means the press animation only squashes the scale unless an offset is set in
        /// the inspector.
        /// </summary>
        private static readonly Vector3 DEFAULT_ANIMATE_POSITION_OFFSET = new Vector3(0, 0, 0);
        /// <summary>
        /// Squashes x and z to 90% while y stays the same.
        /// </summary>
        private static readonly Vector3 DEFAULT_ANIMATE_SCALE = new Vector3(0.9f, 1f, 0.9f);

        public Action OnSelect;
        public Action OnTapped;

        [SerializeField]
        private float _depressTime = 0.2f;
        [SerializeField]
        private float _raiseTime = 0.8f;
        [SerializeField]
        private float _executeDelay = 0.5f;
        [SerializeField]
        private Vector3 _animatePositionOffset = DEFAULT_ANIMATE_POSITION_OFFSET;
        [SerializeField]
        private Vector3 _animateScale = DEFAULT_ANIMATE_SCALE;
        
        [SerializeField]
        private Easing.Type _depressEase;
        [SerializeField]
        private Easing.Type _raiseEase = Easing.Type.QuadOut;

        private Touchable _touchable;
        private bool _hasTouched;
        private Vector3 _initialScale;

        protected override void Awake()
        {
            base.Awake();

            _touchable = GetComponent<Touchable>();
            _touchable.OnTapEvent += OnTap;
            // The scale is captured once here, so the animation always returns to the scale the
            // dot had on waking.
            _initialScale = transform.localScale;
        }

        private void OnTap(TouchInfo touch)
        {
            if (!_hasTouched)
            {
                Debug.Log("Tapping polaroid!");
                Animate();

                if (OnSelect != null)
                {
                    // The delegate is passed as it stands now, so handlers added to OnSelect
                    // during the delay are not called.
                    TimeDelayedCallback(_executeDelay, OnSelect);   
                }
                if (OnTapped != null)
                {
                    OnTapped();
                }
                _hasTouched = true;
            }
        }
        
        private void Animate()
        {
            StartCoroutine(Coroutine_Animate());
        }

        private IEnumerator Coroutine_Animate()
        {
            // Scale and position tween together for _depressTime, then for _raiseTime. Only the
            // position tween is awaited, which has the same duration. For example, scale (1,1,1)
            // goes to (0.9,1,0.9) over 0.2 seconds and back over 0.8 seconds.
            transform.TweenScale(_initialScale, new Vector3(_initialScale.x * _animateScale.x, _initialScale.y * _animateScale.y, _initialScale.z * _animateScale.z), _depressTime, _depressEase);
            yield return transform.TweenLocalPosition(transform.localPosition,transform.localPosition + _animatePositionOffset, _depressTime, _depressEase);
            transform.TweenScale(new Vector3(_initialScale.x * _animateScale.x, _initialScale.y * _animateScale.y, _initialScale.z * _animateScale.z), _initialScale, _raiseTime, _raiseEase);
            // The offset is subtracted from the position reached after the press, returning the
            // dot to where it started.
            yield return transform.TweenLocalPosition(transform.localPosition, transform.localPosition - _animatePositionOffset, _raiseTime, _raiseEase);
        }

        public void DisableTouchable()
        {
            _touchable.OnTapEvent -= OnTap;
        }

        /// <summary>
        /// Each call adds one subscription, so it is meant to pair with DisableTouchable.
        /// </summary>
        public void EnableTouchable()
        {
            _touchable.OnTapEvent += OnTap;
        }
    }
}
