/*
 * Turns on double-pan mode on the shared render content. The tuner value passes through the
 * periodic curve scaled by offsetMax into DoublePanValue. At start, the content is reset, the
 * second renderer is activated with the given material and alpha, and the UV flag is set. At the
 * end, double-pan is switched off and the second renderer is hidden.
 */
using UnityEngine;

namespace Puzzles.Tuning
{
	public class DoublePanTunerBehaviour : AbstractTunerBehaviour
	{
		public  string           alphaProperty = "_Alpha";
		public  float            alphaValue    = 0.5f;
		public  Material         material;
		public  bool             useUVs;
		[Range(0,1f)] public float offsetMax = 0.5f;

		public override void OnUpdate(float value)
		{
			base.OnUpdate( value );

			_tuningRenderContent.DoublePanValue = GetPeriodicCurvedValue( ClampValue(value), offsetMax );
		}

		public override void OnPuzzleStart(float initialValue)
		{
			base.OnPuzzleStart( initialValue );

			_tuningRenderContent.ResetContent();
			_tuningRenderContent.doublePan = true;
			_tuningRenderContent.DoublePanValue = GetPeriodicCurvedValue( ClampValue( initialValue ), offsetMax );

			_tuningRenderContent.secondRenderer.gameObject.SetActive( true );
			_tuningRenderContent.secondRenderer.material = material;
			// The alpha is set after the material assignment, so it lands on the material now on
			// the second renderer.
			_tuningRenderContent.secondRenderer.material.SetFloat( alphaProperty, alphaValue );

			_tuningRenderContent.doublePanUV = useUVs;
		}

		public override void OnPuzzleEnd()
		{
			base.OnPuzzleEnd();

			_tuningRenderContent.doublePan = false;
			_tuningRenderContent.secondRenderer.gameObject.SetActive( false );
		}
	}
}
