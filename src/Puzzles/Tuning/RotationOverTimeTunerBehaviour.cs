/*
 * Ignores the tuner value and sets a rotation shader property from elapsed time ×
 * rotationsPerSecond on both renderers. For example, at 20 s the default rate gives 1. The
 * renderers are fetched in Start, before any update.
 */
using UnityEngine;

namespace Puzzles.Tuning
{
	public class RotationOverTimeTunerBehaviour : AbstractTunerBehaviour
	{
		public  string   propertyName      = "_Rotation";
		public  float    rotationsPerSecond = 0.05f;
		private Renderer _renderer;
		private Renderer _secondRenderer;

		protected override void Start()
		{
			base.Start();

			_secondRenderer = _tuningRenderContent.secondRenderer;
			_renderer       = _tuningRenderContent.Renderer;
		}

		public override void OnUpdate(float value)
		{
			base.OnUpdate( value );

			float v = Time.time * rotationsPerSecond;

			_renderer.material.SetFloat( propertyName, v );

			if (_secondRenderer != null)
			{
				_secondRenderer.material.SetFloat( propertyName, v );
			}
		}
	}
}
