/*
 * Base for components that react to an AbstractTuner on the same GameObject. The tuner calls
 * OnPuzzleStart, then OnUpdate on every LevelUpdate, then OnPuzzleEnd; all three are empty here
 * for subclasses to override. Awake finds the tuner, and Setup stores the render content to drive.
 * The protected helpers reshape a value into curves subclasses can use: a dead-zone clamp, eased
 * periodic curves, and a linear ping-pong.
 */
using UnityEngine;

namespace Puzzles.Tuning
{
    public abstract class AbstractTunerBehaviour : AbstractMonoBehaviour
    {

        /// <summary>
        /// Independent of the tuner's own threshold; only ClampValue reads it.
        /// </summary>
        public float solutionThreshold = 0.02f;

        protected AbstractTuner _tuner;
        protected TuningRenderContent _tuningRenderContent;

        public virtual void OnUpdate(float value) { }
        public virtual void OnPuzzleStart(float initialValue) { }

        public virtual void OnPuzzleEnd()
        {
        }

        protected override void Awake()
        {
            base.Awake();
            _tuner = GetComponent<AbstractTuner>();
        }

	    public void Setup(TuningRenderContent renderContent)
        {
            _tuningRenderContent = renderContent;
        }

        /// <summary>
        /// Adds a dead zone at both ends. With the default 0.02 the half-width is 0.01: 0.005 maps
        /// to 0, 0.995 maps to 1, and 0.5 maps to InverseLerp(0.01, 0.99, 0.5) = 0.5.
        /// </summary>
        protected virtual float ClampValue(float value)
        {
            var threshold = solutionThreshold / 2;
            if (value < threshold) return 0;
            if (value > 1f - threshold) return 1f;
            return Mathf.InverseLerp(threshold, 1f - threshold, value);
        }

        /// <summary>
        /// Uses the fractional part and rises from 0 at 0 to 1 at 0.5, then falls back
        /// symmetrically. For example, 1.75 gives 0.75, which becomes (1 - 0.75) * 2 = 0.5 before
        /// EaseOutQuint. C# % keeps the sign, so negative inputs give negative fractions.
        /// </summary>
        protected float GetPeriodicCurvedValue(float value, float max = 1)
        {
            var periodicValue = value % 1;
            if (periodicValue > 0.5f)
            {
                periodicValue = Easing.EaseOutQuint(0, 1, (1 - periodicValue) * 2);
            }
            else
            {
                periodicValue = Easing.EaseOutQuint(0, 1, periodicValue * 2);
            }
            return periodicValue * max;
        }

        /// <summary>
        /// Each quarter of the period eases from 0 up to 1 and drops back to 0 at the next quarter.
        /// Exact values 0.25 and 0.5 fail both strict middle tests and reach the last branch, where
        /// InverseLerp clamps them to 0.
        /// </summary>
        protected float GetPeriodicPingPongCurvedValue(float value, float max = 1)
        {
            var periodicValue = value % 1;
            if (periodicValue < 0.25f)
            {
                periodicValue = Easing.EaseOutQuint(0, 1, Mathf.InverseLerp(0f, 0.25f, periodicValue));
            }
            else if (periodicValue > 0.25f && periodicValue < 0.5f)
            {
                periodicValue = Easing.EaseOutQuint(0, 1, Mathf.InverseLerp(0.25f, 0.5f, periodicValue));
            }
            else if (periodicValue > 0.5f && periodicValue < 0.75f)
            {
                periodicValue = Easing.EaseOutQuint(0, 1, Mathf.InverseLerp(0.5f, 0.75f, periodicValue));
            }
            else
            {
                periodicValue = Easing.EaseOutQuint(0, 1, Mathf.InverseLerp(0.75f, 1f, periodicValue));
            }
            return periodicValue * max;
        }

        /// <summary>
        /// Same quarter shape as the ping-pong version, but the third and fourth quarters are
        /// negated, so two rises toward 1 are followed by two toward -1.
        /// </summary>
        protected float GetPeriodicMinusOneToOneCurvedValue(float value, float max = 1)
        {
            var periodicValue = value % 1;
            if (periodicValue < 0.25f)
            {
                periodicValue = Easing.EaseOutQuint(0, 1, Mathf.InverseLerp(0f, 0.25f, periodicValue));
            }
            else if (periodicValue > 0.25f && periodicValue < 0.5f)
            {
                periodicValue = Easing.EaseOutQuint(0, 1, Mathf.InverseLerp(0.25f, 0.5f, periodicValue));
            }
            else if (periodicValue > 0.5f && periodicValue < 0.75f)
            {
                periodicValue = -Easing.EaseOutQuint(0, 1, Mathf.InverseLerp(0.5f, 0.75f, periodicValue));
            }
            else
            {
                periodicValue = -Easing.EaseOutQuint(0, 1, Mathf.InverseLerp(0.75f, 1f, periodicValue));
            }
            return periodicValue * max;
        }

        /// <summary>
        /// Triangle from 0 to 1 and back: 0.25 gives 0.5 and 0.5 gives 1. Inputs outside 0 to 1 are
        /// not wrapped, so results can leave that range.
        /// </summary>
        protected float LinearPingPong(float value)
        {
            if (value < 0.5f)
            {
                return value * 2;
            }
            return (1 - value) * 2;
        }
    }
}
