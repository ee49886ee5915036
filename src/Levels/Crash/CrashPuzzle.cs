/*
 * A tuning puzzle whose picture is the live output of a shared CrashRenderTexture camera, drawn on
 * a child quad. Awake finds the quad and gives every tuner the render content. Starting the puzzle
 * enables the tuners and points the quad at the live texture. Showing it slides the quad in from a
 * distance. Completing it freezes the tuners and requests a frame capture. When the capture
 * arrives, the quad switches to a replacement material showing a private copy of that frame, and
 * OnRenderTextureSavedEvent is raised.
 */
using Puzzles.Tuning;
using UnityEngine;

namespace Levels.Crash
{
	public class CrashPuzzle : AbstractTuningPuzzle
	{
		public delegate void RenderTextureEvent(Texture texture);

		private const string ALPHA_PROPERTY_NAME = "_Alpha";

		[SerializeField] private Material _replacementMaterial = null;
		/// <summary>
		/// Awake overwrites this with the renderer on the child named "Quad".
		/// </summary>
		[SerializeField] private Renderer _renderer = null;
		[SerializeField] private TuningRenderContent _renderContent = null;
		/// <summary>
		/// The distance along local forward from which Show slides the quad back into place.
		/// </summary>
		[SerializeField] private float _zoom = 20f;

		private CrashRenderTexture _crashRenderTexture = null;
		private Vector3 _rendererInitialPosition;
		/// <summary>
		/// A per-puzzle copy, because the shared savedFrame is overwritten by the next capture.
		/// </summary>
		private RenderTexture _solvedTexture = null;

		public bool IsCurrentPuzzle { get; private set; }
		public RenderTextureEvent OnRenderTextureSavedEvent = null;

		protected override void Awake()
		{
			base.Awake();

			_renderer = transform.Find("Quad").GetComponent<Renderer>();
			// Recorded as the resting local position that Show eases back to.
			_rendererInitialPosition = _renderer.transform.localPosition;

			foreach(AbstractTunerBehaviour tuner in GetComponentsInChildren<AbstractTunerBehaviour>())
			{
				tuner.Setup(_renderContent);
			}
		}

		/// <summary>
		/// Must run before the puzzle starts, because SetRenderTexture reads _crashRenderTexture.
		/// CrashLevel calls it in Start before starting the first puzzle.
		/// </summary>
		internal void Setup(CrashRenderTexture renderTexture)
		{
			_crashRenderTexture = renderTexture;
		}

		protected override void OnPuzzleStart()
		{
			base.OnPuzzleStart();

			Debug.Log("Puzzle started " + name);
			IsCurrentPuzzle = true;

			EnableTuners();
			SetRenderTexture();

			_renderContent.SetCamera();
		}

		protected override void OnPuzzleShow()
		{
			base.OnPuzzleShow();

			Show();
		}

		protected override void OnPuzzleComplete()
		{
			base.OnPuzzleComplete();

			IsCurrentPuzzle = false;
			FreezeTuners();

			// The capture event is cleared after it fires, so the handler is subscribed anew on
			// each completion.
			_crashRenderTexture.OnFrameCapturedEvent += SwapOutMaterial;
			_crashRenderTexture.SaveCurrentFrame();
		}

		private void SetRenderTexture()
		{
			_renderer.material.mainTexture = _crashRenderTexture.renderTexture;
		}

		private void SwapOutMaterial(RenderTexture savedFrame)
		{
			_renderer.material = _replacementMaterial;

			// Blitting into a new texture keeps this puzzle's image fixed when later puzzles reuse
			// savedFrame.
			_solvedTexture = new RenderTexture(savedFrame.width, savedFrame.height, savedFrame.depth);
			Graphics.Blit(savedFrame, _solvedTexture);

			_renderer.material.mainTexture = _solvedTexture;

			if(OnRenderTextureSavedEvent != null) OnRenderTextureSavedEvent(_solvedTexture);
		}

		private void FreezeTuners()
		{
			// Each tuner must be a VisualTuner, because the as-cast yields null for any other
			// type.
			foreach(AbstractTuner tuner in tuners)
			{
				(tuner as VisualTuner).active = false;
			}
		}

		private void EnableTuners()
		{
			foreach(AbstractTuner tuner in tuners)
			{
				(tuner as VisualTuner).active = true;
			}
		}

		private void Show()
		{
			// Starts _zoom units forward (20 by default) and eases back to the resting position
			// over 1 s.
			_renderer.transform.TweenLocalPosition(_rendererInitialPosition + Vector3.forward * _zoom, _rendererInitialPosition, 1f, Easing.Type.QuadOut);
		}

		private void HideImmediately()
		{
			_renderer.material.SetFloat(ALPHA_PROPERTY_NAME, 0f);
			_renderer.transform.position = _rendererInitialPosition;
		}

		private void SetColor(float t)
		{
			_renderer.material.SetFloat(ALPHA_PROPERTY_NAME, t);
		}
	}
}
