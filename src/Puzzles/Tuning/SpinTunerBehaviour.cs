/*
 * Spins the render content in one of two ways. Manual writes the raw value modulo 360 as
 * SpinValue. Speed sets the spin speed from the clamped value through the periodic curve scaled by
 * maxSpeed. Puzzle start resets the content and enables spin, and writes the initial value
 * directly to whichever field the style uses. Puzzle end disables spin.
 */
using UnityEngine;

namespace Puzzles.Tuning
{
    public class SpinTunerBehaviour : AbstractTunerBehaviour
    {
        public float     maxSpeed = 0.5f;
        public SpinStyle spinStyle;

        public enum SpinStyle
        {
            Speed, Manual
        }

        public override void OnUpdate(float value)
        {
            base.OnUpdate( value );

            if (spinStyle == SpinStyle.Manual)
            {
                _tuningRenderContent.SpinValue = value % 360f;
            }
            else
            {
                _tuningRenderContent.spinSpeed = GetPeriodicCurvedValue( ClampValue( value ), maxSpeed );
            }
        }

		public override void OnPuzzleStart(float initialValue)
		{
			base.OnPuzzleStart( initialValue );

			_tuningRenderContent.ResetContent();
			_tuningRenderContent.spin = true;

			if (spinStyle == SpinStyle.Manual)
			{
				_tuningRenderContent.SpinValue = initialValue;
			}
			else
			{
				_tuningRenderContent.spinSpeed = initialValue;
			}
		}

        public override void OnPuzzleEnd()
        {
			base.OnPuzzleEnd();

			_tuningRenderContent.spin = false;
        }
    }
}
