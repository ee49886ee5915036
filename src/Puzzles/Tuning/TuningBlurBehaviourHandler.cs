/*
 * Blends blur requests from several CompoundBlurTunerBehaviour sources into one effect per frame.
 * SetValue stores each source's latest value keyed by that source. LateUpdate averages the values
 * stored that frame, applies the result to the GaussianBlur and GrainyBlur on this object when
 * present, then clears the table. A frame with no SetValue calls leaves both effects unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

using Colorful;

namespace Puzzles.Tuning
{
    public class TuningBlurBehaviourHandler : AbstractMonoBehaviour
    {
        [Range(1, 16f)]
        public float blurDownscalingMin = 1;
        [Range(1, 16f)]
        public float blurDownscalingMax = 16;
        [Range(0, 10)]
        public int blurPasses = 5;
        public float radius = 32;
        public float fadeThreshold = 0.1f;

        private bool _hasRun;

        private GaussianBlur _blur;
        private GrainyBlur _grainy;
        private Dictionary<CompoundBlurTunerBehaviour, float> _behaviours;

        protected override void Awake()
        {
            base.Awake();

            _blur = GetComponent<GaussianBlur>();
            _grainy = GetComponent<GrainyBlur>();

            _behaviours = new Dictionary<CompoundBlurTunerBehaviour, float>();
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (_behaviours.Count < 1) return;

            float value = 0;

            foreach (var pair in _behaviours)
            {
                value += pair.Value;
            }
            // Each source counts equally: values 0.2 and 0.6 average to 0.4.
            value /= _behaviours.Count;

            SetBlur(value);

            // Clearing makes every frame start empty, so a source that stops calling SetValue
            // drops out of the average.
            _behaviours.Clear();
        }

        public void SetValue(float value, CompoundBlurTunerBehaviour behaviour)
        {
            // Repeated calls from one source in a frame overwrite each other, so that source still
            // counts once.
            _behaviours[behaviour] = value;
        }

        private void SetBlur(float value)
        {
            if (_blur != null)
            {
                float fAmount = 1;
                float fDownscaling = blurDownscalingMin;
                // Below fadeThreshold the blur fades in at minimum downscaling; above it the
                // amount is full and downscaling ramps. With threshold 0.1, a value of 0.05 gives
                // amount 0.5. A value of 0.55 gives InverseLerp = 0.5 and downscaling 1 + 0.5 * 15
                // = 8.5.
                if (value < fadeThreshold)
                {
                    fAmount = Mathf.Lerp(0, 1, value / fadeThreshold);
                }
                else
                {
                    fDownscaling = Mathf.Lerp(blurDownscalingMin, blurDownscalingMax, Mathf.InverseLerp(fadeThreshold, 1, value));
                }

                _blur.Amount = fAmount;
                _blur.Downscaling = fDownscaling;
                _blur.Passes = blurPasses;
            }

            if (_grainy != null)
            {
                // Grain radius scales linearly: 0.5 with radius 32 gives 16.
                _grainy.Radius = value * radius;
            }

        }

    }
}
