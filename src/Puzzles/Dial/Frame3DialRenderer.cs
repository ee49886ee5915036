/*
 * Renderer that orbits two layers in opposite directions behind a light two-pass blur, driven by
 * the first two dial values. UpdateRenderTexture builds two weights from the same eased values
 * with swapped factors. One, with 1.2 on value 0, sets the orbit radius and blur; the other, with
 * 1.2 on value 1, sets the angular speed. On completion the layers are recentred and the blur is
 * switched off before the base completion runs.
 */
using UnityEngine;

namespace Puzzles.Dial
{
    public class Frame3DialRenderer : AbstractDialPuzzleRenderer
    {
        [SerializeField] private Transform _front;
        [SerializeField] private Transform _back;

        private float _rotation;

        private Colorful.GaussianBlur _blur;

        protected override void Start()
        {
            base.Start();

            _blur = _camera.gameObject.AddComponent<Colorful.GaussianBlur>();

            _blur.Passes = 2;
            _blur.Downscaling = 3;
        }

        protected override void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            _front.localPosition = Vector3.zero;
            _back.localPosition = Vector3.zero;
            _blur.enabled = false;

            base.OnPuzzleComplete(puzzle);
        }

        internal override void UpdateRenderTexture(float[] values, RenderTexture renderTexture)
        {
            float totalWeight = 0;

            // Indices 0 and 1 are read directly, so values needs at least two entries. Dividing by
            // Length means any extra entries only shrink the weight.
            if(values[0] > 0) {
                totalWeight +=  ApplySoftCurve(PingPong(values[0])) * 1.2f;    
            }

            if(values[1] > 0) {
                totalWeight +=  ApplySoftCurve(PingPong(values[1])) * 0.8f;    
            }

            totalWeight /= values.Length;

            float speedWeigth = 0;

            if(values[0] > 0) {
                speedWeigth +=  ApplySoftCurve(PingPong(values[0])) * 0.8f;    
            }

            if(values[1] > 0) {
                speedWeigth +=  ApplySoftCurve(PingPong(values[1])) * 1.2f;    
            }

            speedWeigth /= values.Length;

            // The orbit radius grows from 0 to 0.075 local units as the weight goes to 1.
            float distance = Mathf.Lerp(0, 0.075f, totalWeight);

            // _rotation is in half-turns, since it is multiplied by PI. It advances 0.001 to 0.003
            // per call, so even at weight 0 the layers keep turning, and at 0.003 a full turn
            // (2.0) takes about 667 calls.
            _rotation += Mathf.Lerp(0.001f, 0.003f, speedWeigth);
            _front.SetLocalPosition(x: Mathf.Cos(_rotation * Mathf.PI) * distance, y: Mathf.Sin(_rotation * Mathf.PI) * distance);
            // The back layer uses the negated offset, which keeps it diametrically opposite the
            // front.
            _back.SetLocalPosition(x: -Mathf.Cos(_rotation * Mathf.PI) * distance, y: -Mathf.Sin(_rotation * Mathf.PI) * distance );

            float blurWeight = Easing.Ease(Easing.Type.SineOut, 0f, 1f, totalWeight);
            _blur.Amount = blurWeight;
        }

        protected float ApplySoftCurve(float value)
        {
            return Easing.EaseOutSine(0, 1, value);
        }
    }
}
