/*
 * Enables radial motion on the render content. Each update, sin(clamped value × π) sets the speed
 * between minSpeed and maxSpeed and the radius between 0 and maxRadius. For example, a clamped
 * value of 0.5 gives maxSpeed and maxRadius, while 0 or 1 give minSpeed and a radius of 0.
 */
using UnityEngine;

namespace Puzzles.Tuning
{
	public class RadialMoveTunerBehaviour : AbstractTunerBehaviour
	{
        public float minSpeed = 0.5f;
		public float maxSpeed = 1f;
        public float maxRadius = 0.1f;

		public override void OnUpdate(float value)
		{
			base.OnUpdate( value );

			float noiseValue = Mathf.Sin( ClampValue( value ) * Mathf.PI );

			_tuningRenderContent.radialSpeed  = Mathf.Lerp( minSpeed, maxSpeed, noiseValue );
			_tuningRenderContent.radius       = Mathf.Lerp( 0, maxRadius, Mathf.Abs( noiseValue ) );
		}

		public override void OnPuzzleStart(float initialValue)
		{
			base.OnPuzzleStart( initialValue );

			_tuningRenderContent.radial = true;
		}

		public override void OnPuzzleEnd()
		{
			base.OnPuzzleEnd();

			_tuningRenderContent.radial = false;
		}
	}
}
