/*
 * Renderer that combines a shader distortion on the camera with two layers orbiting in opposite
 * directions, driven by the first two dial values. The distortion comes from both values through
 * ApplyCurve. Two further weights use swapped factors: 1.4 on value 0 for the orbit radius and 1.4
 * on value 1 for the angular speed. A blinker stays hidden until the puzzle completes, then is
 * shown after the base completion handling.
 */
using UnityEngine;

namespace Puzzles.Dial
{
    public class Frame4DialRenderer : AbstractDialPuzzleRenderer
    {
        [SerializeField] private Material _material;

        [SerializeField] private Transform _front;
        [SerializeField] private Transform _back;

        [SerializeField] private Blinker _blinker;

        private const string PROPERTY = "_Distortion";
        private const string NOISE_TEXTURE_PROPERTY = "_NoiseOffset";

        private float _rotation;

        private DialPuzzleCameraEffect _effect;

        private const float MAX_OFFSET_X = 0.05f;
        private const float MAX_OFFSET_Y = 0.05f;
        private const float SPEED = 0.5f;

        protected override void Start()
        {
            base.Start();
            _effect = _camera.gameObject.AddComponent<DialPuzzleCameraEffect>();
            _effect.Setup(_material);

            // The blinker is hidden at start and shown only by OnPuzzleComplete.
            _blinker.gameObject.SetActive(false);
        }

        protected override void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            base.OnPuzzleComplete(puzzle);
            _blinker.gameObject.SetActive(true);
        }

        internal override void UpdateRenderTexture(float[] values, RenderTexture renderTexture)
        {
            // Unlike the other weights, this sum has no positive-value check and is always halved,
            // whatever the array length.
            float distortionWeight = ApplyCurve(PingPong(values[0])) + ApplyCurve(PingPong(values[1]));

            _effect.SetValue(PROPERTY, distortionWeight / 2);

            float totalWeight = 0;

            if(values[0] > 0) {
                // The 1.4 and 0.6 factors sum to 2. When both values contribute equally and there
                // are two values, the weight equals one eased value.
                totalWeight +=  ApplySoftCurve(PingPong(values[0])) * 1.4f;    
            }

            if(values[1] > 0) {
                totalWeight +=  ApplySoftCurve(PingPong(values[1])) * 0.6f;    
            }

            totalWeight /= values.Length;

            float speedWeigth = 0;

            if(values[0] > 0) {
                speedWeigth +=  ApplySoftCurve(PingPong(values[0])) * 0.6f;    
            }

            if(values[1] > 0) {
                speedWeigth +=  ApplySoftCurve(PingPong(values[1])) * 1.4f;    
            }

            speedWeigth /= values.Length;

            // The radius grows from 0 to 0.075 local units with the weight.
            float distance = Mathf.Lerp(0, 0.075f, totalWeight);

            // The step starts at 0, so the orbit stops when the speed weight is 0. _rotation
            // counts half-turns because it is multiplied by PI.
            _rotation += Mathf.Lerp(0f, 0.003f, speedWeigth);
            _front.SetLocalPosition(x: Mathf.Cos(_rotation * Mathf.PI) * distance, y: Mathf.Sin(_rotation * Mathf.PI) * distance);
            // The negated offset keeps the back layer opposite the front at the same radius.
            _back.SetLocalPosition(x: -Mathf.Cos(_rotation * Mathf.PI) * distance, y: -Mathf.Sin(_rotation * Mathf.PI) * distance );
        }

        protected float ApplySoftCurve(float value)
        {
            return Easing.EaseOutSine(0, 1, value);
        }
    }
}
