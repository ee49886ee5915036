/*
 * Runs the dial puzzle. Each frame it reads the row values from DialPuzzleInput and has the
 * renderer draw them into a render texture shown in a RawImage, until the input reports solved.
 * Awake builds and wires the texture, caches the container's authored x and parks the container at
 * x 0. The start event slides the picture out to the cached x after a delay, and the show event
 * moves it there at once. Completion flashes the fader, slides the picture back to centre, plays a
 * sound and disables this component. Input setup waits for Start, after Awake has wired the
 * renderer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

namespace Puzzles.Dial
{
	public class DialPuzzle : AbstractPuzzle
	{
		#region Controller

		private const float IMAGE_HIDE_DISTANCE = 1024f;
		private const float IMAGE_SHOW_TIME = 1.0f;
		private const float IMAGE_SHOW_DELAY = 1.3f;

		[SerializeField] private AbstractDialPuzzleRenderer _dialPuzzleRenderer;
		[SerializeField] private CanvasGroup _imageContainer;
		[SerializeField] private RawImage _image;
		[SerializeField] private Image _fader;
		[SerializeField] private DialPuzzleInput _dialPuzzleInput;
		[SerializeField] private bool _doNotHideImageOnStart;
		[SerializeField] RenderTexture _renderTexture;
		[SerializeField] FMODUnity.StudioEventEmitter _sfxComplete;

		/// <summary>
		/// Stays null until the first frame that is not solved.
		/// </summary>
		public float[] DialValues => _dialValues; private float[] _dialValues;
		public int DialCount => _dialPuzzleInput.Count;
		/// <summary>
		/// The container's authored local x; Awake moves it to 0, and the show and move tweens run
		/// between 0 and this value.
		/// </summary>
		private float _cachedRendererPosition;
		private bool _ownsRenderTexture;

		protected override void Awake() {
			base.Awake();
			CreateRenderTexture();
			SetImageTexture();
			if (!_doNotHideImageOnStart) { DisableImage(); }

			OnPuzzleStartEvent += this.OnPuzzleStart;
			OnPuzzleCompleteEvent += this.OnPuzzleComplete;
			OnPuzzleShowEvent += MoveImageToLeft;

			Vector3 pos = _imageContainer.transform.localPosition;
			_cachedRendererPosition = pos.x;
			_imageContainer.transform.localPosition = new Vector3(0, pos.y);
		}

		protected override void Start()
		{
			base.Start();
			_dialPuzzleInput.Setup(this);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (_ownsRenderTexture && _renderTexture != null) { Destroy(_renderTexture); }
		}

		protected override void Update() {
			base.Update();
			if(!_isSolved) {
				if(_dialPuzzleInput.IsSolved) {
					_isSolved = true;
					// An all-zero array is the solved picture: PingPong(0) is 0, so the renderer
					// sees no distance from the solution. Because _isSolved is set, this draw
					// happens only once.
					_dialPuzzleRenderer.UpdateRenderTexture(new float[4], _renderTexture);
				}
				else {
					_dialValues = _dialPuzzleInput.Values;
					_dialPuzzleRenderer.UpdateRenderTexture(_dialValues, _renderTexture);
				}
			}
		}

		private void OnPuzzleStart(AbstractPuzzle puzzle)
		{
			ShowImage();
			ContentNode.StartNode();
		}

		private void OnPuzzleComplete(AbstractPuzzle puzzle)
		{
			StartCoroutine(coroutine_FlashPuzzle());
			MoveImageToCenter();
			if (_sfxComplete != null) { _sfxComplete.Play();  }
			// Disabling stops Update, so the texture is no longer redrawn; coroutines already
			// started on this component keep running while it is only disabled.
			enabled = false;
		}

		//Renderer
		private void CreateRenderTexture()
		{
			if(_dialPuzzleRenderer != null) {
				// A 1024×1024 texture with a 24-bit depth buffer is created only when none was
				// assigned in the Inspector.
				if (_renderTexture == null) { _renderTexture = new RenderTexture(1024, 1024, 24); _ownsRenderTexture = true; }
				_dialPuzzleRenderer.Setup(this, _renderTexture);
			}
		}

		private void SetImageTexture()
		{
			_image.texture = _renderTexture;
		}

		//Show & Hide
		private void DisableImage()
		{
			_imageContainer.gameObject.SetActive(false);
		}

		private void ShowImage()
		{
			// A picture that was never hidden gets no delayed slide-in.
			if (_doNotHideImageOnStart) { return; }
			StartCoroutine(coroutine_ShowImage());
		}

		private void MoveImageToLeft(AbstractPuzzle puzzle) {
			StartCoroutine(coroutine_MoveImage(0, _cachedRendererPosition, 0));
		}


		private void MoveImageToCenter() {
			// Waits 1.5 s (IMAGE_SHOW_TIME + 0.5) after the flash starts, then tweens back toward
			// 0 over another 1.5 s.
			StartCoroutine(coroutine_MoveImage(_cachedRendererPosition, 0, IMAGE_SHOW_TIME + .5f));
		}

		private void SetFaderAlpha(float alpha) {
			_fader.color = new Color(_fader.color.r, _fader.color.g, _fader.color.b, alpha);
		}

		IEnumerator coroutine_ShowImage() {
			yield return new WaitForSeconds(IMAGE_SHOW_DELAY);
			_imageContainer.gameObject.SetActive(true);
			// After a 1.3 s delay the container is reactivated and tweened from 0 toward the
			// cached x over 1 s with quad-out easing.
			yield return Easing.TweenLocalPosition(_imageContainer.transform, new Nullable3(0), new Nullable3(_cachedRendererPosition), IMAGE_SHOW_TIME, Easing.Type.QuadOut);
		}

		IEnumerator coroutine_MoveImage(float startX, float endX, float delay) {
			if (delay > 0) { yield return new WaitForSeconds(delay); }
			yield return Easing.TweenLocalPosition(_imageContainer.transform, new Nullable3(startX), new Nullable3(endX), IMAGE_SHOW_TIME + .5f, Easing.Type.QuadOut);
		}

		IEnumerator coroutine_FlashPuzzle()
		{
			_fader.enabled = true;
			// A zero-length tween snaps the alpha to 1, then the second tween fades it back to 0
			// over 0.6 s.
			yield return Easing.TweenValue(0f, 1f, 0f, Easing.Type.Linear, SetFaderAlpha);
			yield return Easing.TweenValue(1f, 0f, 0.6f, Easing.Type.Linear, SetFaderAlpha);
			_fader.enabled = false;
		}
		#endregion
	}
}
