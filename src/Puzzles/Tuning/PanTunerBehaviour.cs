/*
 * Pans the render content in one of two ways. Manual writes the fractional part of the raw value
 * as the offset. Speed sets a signed pan speed from a sine of the value.
 */
using UnityEngine;

namespace Puzzles.Tuning
{
    public class PanTunerBehaviour : AbstractTunerBehaviour
    {
        public PanStyle panStyle;
        public float    maxSpeed = 0.5f;

        public enum PanStyle
        {
            Speed, Manual
        }

        public override void OnUpdate(float value)
        {
            base.OnUpdate(value);

            if (panStyle == PanStyle.Manual)
            {
                // C#'s % keeps the sign, so a value of -0.25 gives an offset of -0.25, not 0.75.
                _tuningRenderContent.PanOffset = value % 1;
            }
            else
            {
                // One full sine cycle per unit of value. For example, 0.25 gives a speed of
                // maxSpeed, 0.75 gives -maxSpeed, and 0 or 0.5 give a speed of zero.
                float noiseValue = Mathf.Sin( value * Mathf.PI * 2 );

                _tuningRenderContent.panSpeed  = Mathf.Lerp( 0, maxSpeed, Mathf.Abs( noiseValue ) ) * (noiseValue > 0 ? 1 : -1);
            }
        }

		public override void OnPuzzleStart(float initialValue)
		{
			base.OnPuzzleStart( initialValue );
            
			_tuningRenderContent.pan = true;

			if (panStyle == PanStyle.Manual)
			{
				// At start, the initial value is written unchanged, without the modulo or sine
				// applied in OnUpdate.
				_tuningRenderContent.PanOffset = initialValue;
			}
			else
			{
				_tuningRenderContent.panSpeed = initialValue;
			}
		}

        public override void OnPuzzleEnd()
        {
            base.OnPuzzleEnd();

            _tuningRenderContent.pan = false;
        }
    }
}
