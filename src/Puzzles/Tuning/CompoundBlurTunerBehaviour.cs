/*
 * Instead of blurring directly, forwards the clamped, ping-ponged tuner value to a scene-wide
 * TuningBlurBehaviourHandler, identifying itself as the source. The handler is looked up in
 * OnPuzzleStart, so OnUpdate depends on that call having run first. The blur settings are copied
 * to the handler only at puzzle start, after the first SetValue.
 */
using Colorful;
using UnityEngine;

namespace Puzzles.Tuning
{
	public class CompoundBlurTunerBehaviour : AbstractTunerBehaviour
	{
        [RangeAttribute( 1, 16 )]	public float    blurDownscalingMin = 1f;
        [RangeAttribute( 1, 16 )]	public float    blurDownscalingMax = 16f;
        [RangeAttribute( 0, 10 )]	public int      blurPasses         = 5;
        public float                radius = 32;
		public float		        fadeThreshold      = 0.1f;
        private TuningBlurBehaviourHandler _handler;

		public override void OnPuzzleStart(float initialValue)
		{
			base.OnPuzzleStart( initialValue );

			_handler = FindObjectOfType<TuningBlurBehaviourHandler>();

			_handler.SetValue( LinearPingPong( ClampValue( initialValue ) ), this );
			_handler.blurDownscalingMax = blurDownscalingMax;
			_handler.blurDownscalingMin = blurDownscalingMin;
			_handler.blurPasses = blurPasses;
			_handler.fadeThreshold = fadeThreshold;
			_handler.radius = radius;
		}

		public override void OnUpdate(float value)
		{
			base.OnUpdate( value );

			_handler.SetValue( LinearPingPong( ClampValue( value ) ), this );
		}
	}
}
