/*
 * Base for renderers that draw the dial puzzle's picture into a render texture through their own
 * camera. Setup subscribes to the puzzle's start and complete events, points the camera at the
 * texture and keeps it off until the start event turns it on. Subclasses implement
 * UpdateRenderTexture, which the puzzle calls each frame with the dial values. They can use
 * PingPong and GetPingPongedSolutionInfluence to turn wrapped dial values into a distance from the
 * solution.
 */
using UnityEngine;

namespace Puzzles.Dial {
	public abstract class AbstractDialPuzzleRenderer : AbstractMonoBehaviour {
		private const bool DISABLE_CAMERA = false;

		[SerializeField] protected Camera _camera;

		internal abstract void UpdateRenderTexture(float[] values, RenderTexture renderTexture);

		internal void Setup(DialPuzzle puzzle, RenderTexture renderTexture) {
			puzzle.OnPuzzleCompleteEvent += this.OnPuzzleComplete;
			puzzle.OnPuzzleStartEvent += this.OnPuzzleStart;

			this._camera.targetTexture = renderTexture;
			this._camera.enabled = false;
			this._camera.gameObject.SetActive(false);
		}

		private void EnableRender() {
			this._camera.gameObject.SetActive(true);
			this._camera.enabled = true;
		}

		private void DisableRender() {
			this._camera.enabled = false;
			this._camera.gameObject.SetActive(false);
		}

		protected virtual void OnPuzzleStart(AbstractPuzzle puzzle) {
			this.EnableRender();
		}
		protected virtual void OnPuzzleComplete(AbstractPuzzle puzzle) {
			// Turns off every script on the camera, such as image effects, while the camera itself
			// keeps rendering.
			foreach (MonoBehaviour component in this._camera.GetComponents<MonoBehaviour>())
				component.enabled = false;
		}

		/// <summary>
		/// Maps 0..1 onto a tent that is 0 at both ends and 1 at 0.5; for example, 0.25 and 0.75
		/// both give 0.5, so the result measures how far a wrapped value is from the nearest solved
		/// end.
		/// </summary>
		public static float PingPong(float value)
		{
			if (value > .5f) { return Mathf.InverseLerp(1f, .5f, value); }
			else { return Mathf.InverseLerp(0f, .5f, value); }
		}

		/// <summary>
		/// Returns 1 as soon as any dial's distance exceeds the threshold; otherwise the largest
		/// distance divided by the threshold, so threshold 0.4 with a largest distance of 0.2 gives
		/// 0.5.
		/// </summary>
		protected float GetPingPongedSolutionInfluence(float[] values, float thresshold)
		{
			float maxDistanceToSolution = 0;
			foreach (float value in values)
			{
				float normalisedValue = PingPong(value);
				if (normalisedValue > thresshold) { return 1f; }
				if (normalisedValue > maxDistanceToSolution) { maxDistanceToSolution = normalisedValue; }
			}
			return Mathf.Lerp(0f, 1f, maxDistanceToSolution / thresshold);
		}

		protected float ApplyCurve(float value)
		{
			return Easing.EaseOutQuad(0f, 1f, value);
		}
	}
}
