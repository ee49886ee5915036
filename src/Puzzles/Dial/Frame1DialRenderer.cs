/*
 * Dial renderer that blurs and zooms a secondary camera's picture according to how far the dials
 * are from solved. Start gives that camera its own 1024 texture and a Colorful Gaussian blur, and
 * shows the texture in a RawImage. The camera is switched on when the puzzle starts. Each update
 * averages the dials' PingPong distances through two curves. One drives the blur strength and
 * downscaling, the other the z positions of _krish and _background. The solved frame passes zeros,
 * which give zero influence.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Puzzles.Dial {
	public class Frame1DialRenderer : AbstractDialPuzzleRenderer {
		#region Components

		[Header("Blur properties"), SerializeField, Range(1, 10)] private int _passes = 8;
		[SerializeField, Range(1, 16)] private float _downscaling = 16;

		[Header("Object references"), SerializeField] private Camera _secondaryRenderCamera;
		[SerializeField] private RawImage _secondaryRenderTarget;
		[SerializeField] private RangedFloat _blurCurve;

		[Header("Zoom distance"), SerializeField] private Transform _krish;
		[SerializeField] private RangedFloat _krishZPosition;
		[SerializeField] private Transform _background;
		[SerializeField] private RangedFloat _backgroundZPosition;

		//Blur
		private Colorful.GaussianBlur _blur;

		//RenderTexture
		private RenderTexture _renderTexture;

		#endregion

		#region Lifecycle

		protected override void Start()
		{
			base.Start();
			_renderTexture = new RenderTexture(1024, 1024, 24);

			_secondaryRenderCamera.targetTexture = _renderTexture;
			_secondaryRenderCamera.enabled = false;
			_blur = _secondaryRenderCamera.gameObject.AddComponent<Colorful.GaussianBlur>();
			_blur.Passes = _passes;
			_blur.Downscaling = _downscaling;

			_secondaryRenderTarget.texture = _renderTexture;
		}

		protected override void OnPuzzleStart(AbstractPuzzle puzzle)
		{
			base.OnPuzzleStart(puzzle);
			_secondaryRenderCamera.enabled = true;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (_renderTexture == null) { return; }
			if (_secondaryRenderCamera != null) { _secondaryRenderCamera.targetTexture = null; }
			_renderTexture.Release();
			Destroy(_renderTexture);
			_renderTexture = null;
		}
		#endregion

		#region Functions
		internal override void UpdateRenderTexture(float[] values, RenderTexture renderTexture)
		{
			//Blur
			float influence = 0f;
			// Zero values add nothing but still count in the length; with curve results 0.2, 0.4,
			// 0 and 0 the average is 0.15. That gives a blur amount of 0.15 / 0.3 = 0.5 and, with
			// _downscaling 16, a downscaling of 1 + 15·0.15 = 3.25.
			foreach (float value in values) { if (value > 0) { influence += _blurCurve.Evaluate(PingPong(value)); } }
			influence /= values.Length;
			_blur.Amount = Mathf.Lerp(0, 1, Mathf.InverseLerp(0f, 0.3f, influence));
			_blur.Downscaling = Mathf.Lerp(1, _downscaling, Mathf.Clamp01(influence));


			//Zoom
			influence = 0f;
			// The zoom averages the same distances through the softer EaseOutSine curve, and the
			// result picks each z from its configured range.
			foreach (float value in values) { if (value > 0) { influence += ApplySoftCurve(PingPong(value)); } }
			influence /= values.Length;
			_krish.SetLocalPosition(null, null, _krishZPosition.Evaluate(influence));
			_background.SetLocalPosition(null, null, _backgroundZPosition.Evaluate(influence));
		}

		protected float ApplySoftCurve(float value)
		{
			return Easing.EaseOutSine(0f, 1f, value);
		}
		#endregion
	}
}
