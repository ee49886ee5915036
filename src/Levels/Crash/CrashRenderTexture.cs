/*
 * Gives its camera a square render texture as large as the screen width. On request, it copies one
 * rendered frame into savedFrame and notifies the listeners once.
 */
using UnityEngine;

namespace Levels.Crash
{
	public class CrashRenderTexture : AbstractMonoBehaviour
	{
		public delegate void FrameCaptureHandler(RenderTexture texture);

		public RenderTexture renderTexture { get; private set; } = null;
		public RenderTexture savedFrame { get; private set; } = null;

		public event FrameCaptureHandler OnFrameCapturedEvent;

		private Camera _camera = null;
		private bool _saving = false;

		protected override void Awake()
		{
			base.Awake();

			// Both textures are square: a screen 1080 wide gives 1080×1080.
			int size = Screen.width;
			renderTexture = new RenderTexture(size, size, 0);
			savedFrame = new RenderTexture(size, size, 0);

			_camera = GetComponent<Camera>();
			_camera.targetTexture = renderTexture;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			renderTexture.Release();
			Destroy(renderTexture);
			savedFrame.Release();
			Destroy(savedFrame);
		}

		public void SaveCurrentFrame()
		{
			_saving = true;
		}

		protected void OnRenderImage(RenderTexture src, RenderTexture dest)
		{
			// The flag set by SaveCurrentFrame is used up on the next render. The event is then
			// cleared so its handlers run only once.
			if(_saving)
			{
				Graphics.Blit(src, savedFrame);
				_saving = false;

				if(OnFrameCapturedEvent != null) OnFrameCapturedEvent(savedFrame);
				OnFrameCapturedEvent = null;
			}

			// Every frame is passed through unchanged, whether or not it was captured.
			Graphics.Blit(src, dest);
		}
	}
}
