/*
 * Writes the clamped, optionally ping-ponged tuner value into a float shader property on the
 * render content's main renderer and, if present, its second renderer, and sets it back to 0 at
 * puzzle end. The renderers are fetched in OnPuzzleStart, so OnUpdate and OnPuzzleEnd need that
 * call first. Reading Renderer.material works on a per-renderer material instance rather than the
 * shared asset.
 */
using UnityEngine;

namespace Puzzles.Tuning
{
	public class DistortTunerBehaviour : AbstractTunerBehaviour
	{
		public  string propertyName = "_Distortion";
		public  bool   pingPong     = true;
		private Renderer       _renderer;
		private Renderer       _secondRenderer;

		/// <summary>
		/// When pingPong is off, the clamped value is used as is.
		/// </summary>
		protected float PingPong(float value)
		{
			if ( pingPong )
			{
				return LinearPingPong( value );
			}

			return value;
		}

		public override void OnPuzzleStart(float initialValue)
		{
			base.OnPuzzleStart( initialValue );

			_secondRenderer = _tuningRenderContent.secondRenderer;
			_renderer       = _tuningRenderContent.Renderer;
            
			_renderer.material.SetFloat( propertyName, PingPong( ClampValue(initialValue)) );
            
			if (_secondRenderer != null)
			{
				_secondRenderer.material.SetFloat( propertyName, PingPong( ClampValue( initialValue ) ) );
			}
		}

		public override void OnPuzzleEnd()
		{
			base.OnPuzzleEnd();

			_renderer.material.SetFloat( propertyName, 0 );

			if (_secondRenderer != null)
			{
				_secondRenderer.material.SetFloat( propertyName, 0 );
			}
		}

		public override void OnUpdate(float value)
		{
			base.OnUpdate( value );

			_renderer.material.SetFloat( propertyName, PingPong( ClampValue( value ) ) );

			if (_secondRenderer != null)
			{
				_secondRenderer.material.SetFloat( propertyName, PingPong( ClampValue( value ) ) );
			}
		}
	}
}
