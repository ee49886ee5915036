/*
 * Dial-puzzle renderer that adds a material-driven camera effect and a six-pass Gaussian blur to
 * the inherited camera. It maps the dial values to blur strength, a scale on _scaleTransform and
 * the shader's brightness. Each UpdateRenderTexture call eases every positive value, sums them and
 * divides by the full array length.
 */
using UnityEngine;

namespace Puzzles.Dial
{
    public class Frame2DialRenderer : AbstractDialPuzzleRenderer
    {
        [SerializeField] private Material _material;

        [SerializeField] private Transform _scaleTransform;

        private const float SPIN_SPEED = 0.005f;
        private const string BRIGHTNESS_PROPERTY = "_Brightness";

        private DialPuzzleCameraEffect _effect;
        private Colorful.GaussianBlur _blur;

        protected override void Start()
        {
            base.Start();
            _effect = _camera.gameObject.AddComponent<DialPuzzleCameraEffect>();
            _effect.Setup(_material);

            _blur = _camera.gameObject.AddComponent<Colorful.GaussianBlur>();
            _blur.Passes = 6;
            // Starts at full blur weight until the first update supplies real values.
            SetBlurValues(1);
        }

        internal override void UpdateRenderTexture(float[] values, RenderTexture renderTexture)
        {
            float totalWeight = 0;

            foreach(var v in values) {
                if(v > 0) {
                    totalWeight += ApplySoftCurve(PingPong(v));
                }
            }

            // Non-positive entries add nothing but still count in the divisor. With two values and
            // one inactive, the weight is half that single entry's eased contribution.
            totalWeight /= values.Length;

            SetBlurValues(totalWeight);
            SetScaleValues(totalWeight);

            _effect.SetValue(BRIGHTNESS_PROPERTY, Mathf.Clamp01(totalWeight));
        }

        private void SetScaleValues(float amount)
        {
            // Both axes use the same weight clamped to 0 to 1, with a SineIn curve for x and
            // SineOut for y.
            float x = Easing.Ease(Easing.Type.SineIn, 1, 1f, Mathf.Clamp01(amount));
            float y = Easing.Ease(Easing.Type.SineOut, 1, 2f, Mathf.Clamp01(amount));

            _scaleTransform.SetScale(x, y, 1);
        }

        private void SetBlurValues(float amount)
        {
            // The cubic-in curve keeps the blur light until the weight nears 1.
            _blur.Amount = Easing.Ease(Easing.Type.CubicIn, 0, 1, Mathf.Clamp01(amount));
            _blur.Downscaling = Easing.Ease(Easing.Type.Linear, 1, 3, Mathf.Clamp01(amount));
        }

        private float EaseInOut(float value)
        {
            return Easing.Ease(Easing.Type.SineInOut, 0, 1, value);
        }

        protected float ApplySoftCurve(float value)
        {
            return Easing.EaseOutSine(0, 1, value);
        }
    }
}
