/*
 * Displays a score as a bar position and animates the indicator in, out and with a scale pump.
 * Score in [-1, 1] is mapped to [0, 1], Value is eased toward it each frame, and setting Value
 * moves _innerBar across its own width. Show, Hide and Pump share one coroutine slot, and each
 * stops the running animation before starting its own.
 */
using RektTransform;
using UnityEngine;

namespace Levels.Shared.Argument {
    [RequireComponent(typeof(CanvasGroup))]
    public class ArgumentLevelScoreIndicator : AbstractMonoBehaviour {
        private const float SMOOTHING = 5f;

        [SerializeField, Range(0f, 1f)] private float _previewValue;
        [SerializeField] private RectTransform _innerBar;

        private Vector3 _startScale;
        private Vector3 _startPosition;

        private System.Collections.IEnumerator _animationCoroutine;

        private float _value;
        private CanvasGroup _canvasGroup;

        public float Value {
            get { return _value; }
            set { _value = value; UpdateInnerBar(); }
        }

        public float Score { get; set; }

        protected override void Awake() {
            base.Awake();

            _canvasGroup = GetComponent<CanvasGroup>();

            _startScale = transform.localScale;
            _startPosition = transform.localPosition;

            // Starts invisible until Show runs.
            SetAlpha(0);
        }

        protected override void Update() {
            base.Update();
            // InverseLerp maps a Score of -1, 0 and 1 to 0, 0.5 and 1, clamping beyond that range.
            // The bar then covers 5 times deltaTime of the remaining gap per frame.
            Value = Mathf.Lerp(Value, Mathf.InverseLerp(-1f, 1f, Score), Time.deltaTime * SMOOTHING);
        }

        private void UpdateInnerBar() {
            SetBarX(_value);
        }

        private void SetBarX(float value) {
            float barWidth = _innerBar.GetWidth();
            value = Mathf.Clamp01(value);
            // With a bar 200 wide, a value of 0.25 puts the inner bar at x 50; values outside [0,
            // 1] are clamped first.
            _innerBar.anchoredPosition = new Vector2(Mathf.Lerp(0, barWidth, value), 0);
        }

        private void StopAnimation() {
            if (_animationCoroutine != null) {
                StopCoroutine(_animationCoroutine);
            }
            _animationCoroutine = null;
        }

        private void SetAlpha(float alpha) {
            _canvasGroup.alpha = alpha;
        }

        private void SetInverseAlpha(float alpha) {
            _canvasGroup.alpha = 1 - alpha;
        }

        public void Show() {
            StopAnimation();
            // Rises 64 units into place over one second, with SetAlpha as the tween's callback for
            // alpha.
            _animationCoroutine = Easing.tweenPosition_cr(transform, true,
                    _startPosition + Vector3.down * 64,
                    _startPosition, 1f, Easing.Type.SineOut, SetAlpha);
            StartCoroutine(_animationCoroutine);
        }

        public void Hide() {
            StopAnimation();
            // Runs the reverse path in 0.3 seconds and passes SetInverseAlpha, which sets alpha to
            // one minus the callback value.
            _animationCoroutine = Easing.tweenPosition_cr(transform, true,
                    _startPosition,
                    _startPosition + Vector3.down * 64, 0.3f, Easing.Type.SineOut, SetInverseAlpha);
            StartCoroutine(_animationCoroutine);
        }

        public void Pump() {
            StopAnimation();
            // Scales from 85% of the size captured in Awake back to full size over 1.1 seconds; it
            // cancels any running Show or Hide.
            _animationCoroutine = Easing.tweenScale_cr(transform, _startScale * 0.85f, _startScale, 1.1f, Easing.Type.ElasticOut);
            StartCoroutine(_animationCoroutine);
        }
    }
}
