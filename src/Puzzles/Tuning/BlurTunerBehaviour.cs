/*
 * Drives the first GaussianBlur found in the scene from the tuner value, optionally ping-ponged
 * around the midpoint. SetBlur maps the value through the periodic curve; below fadeThreshold it
 * fades the blur amount in at minimum downscaling, and above it it raises downscaling toward the
 * maximum.
 */
using Colorful;
using UnityEngine;

namespace Puzzles.Tuning
{
	public class BlurTunerBehaviour : AbstractTunerBehaviour
	{
		[RangeAttribute( 1, 16 )]	public float    blurDownscalingMin = 1f;
		[RangeAttribute( 1, 16 )]	public float    blurDownscalingMax = 16f;
		[RangeAttribute( 0, 10 )]	public int      blurPasses         = 5;
		public bool			    midpointSolution;
		public float		    fadeThreshold      = 0.1f;
		private GaussianBlur _blur;

		protected override void Awake()
		{
			base.Awake();

			_blur = FindObjectOfType<GaussianBlur>();
		}

		public override void OnPuzzleStart(float initialValue)
		{
			base.OnPuzzleStart( initialValue );

			SetBlur( ClampValue(initialValue) );
		}

		public override void OnPuzzleEnd()
		{
			base.OnPuzzleEnd();

			SetBlur( 0 );
		}

		public override void OnUpdate(float value)
		{
			base.OnUpdate( value );

			SetBlur( ClampValue( value ) );
		}
        
		void SetBlur(float value)
		{
			if (midpointSolution)
			{
				value = LinearPingPong( value );
			}

			float noiseValue = GetPeriodicCurvedValue( value );
			float alpha      = 1;
			float downscale  = blurDownscalingMin;

			// With fadeThreshold 0.1, a curved value of 0.05 gives alpha 0.5 at minimum
			// downscaling. A value of 0.55 gives InverseLerp 0.5, so with the defaults downscaling
			// is 8.5 at full alpha.
			if (noiseValue < fadeThreshold)
			{
				alpha = Mathf.Lerp( 0, 1, noiseValue / fadeThreshold );
			}
			else
			{
				downscale = Mathf.Lerp( blurDownscalingMin, blurDownscalingMax, Mathf.InverseLerp( fadeThreshold, 1, noiseValue ) );
			}

			_blur.Amount     = alpha;
			_blur.Downscaling = downscale;
			_blur.Passes      = blurPasses;
		}
	}
}
