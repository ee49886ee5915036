/*
 * Renders its camera into a 512 by 512 render texture. After the art puzzle completes or
 * CaptureFrame is called, it copies the next rendered frame into a readable Texture2D, exposed as
 * ButterflyTexture. The request only sets a flag; the copy happens in OnPostRender, after the
 * camera has drawn into its target.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Puzzles.Art;

namespace Levels.Memories
{
    public class MemoriesLevelRenderCamera : AbstractMonoBehaviour
    {
        public Texture2D ButterflyTexture => _butterflyTexture;

        public RenderTexture RenderTexture => _renderedFrame;

        private const int HEIGHT = 512;
        private const int WIDTH = 512;

        [SerializeField] private ArtPuzzle _puzzle;

        private RenderTexture _renderedFrame;
        private Camera _camera;

        private bool _renderThisFrame;
        private Texture2D _butterflyTexture;

        protected override void Awake()
        {
            base.Awake();

            _renderedFrame = new RenderTexture(WIDTH, HEIGHT, 24);

            _camera = GetComponent<Camera>();
            _camera.targetTexture = _renderedFrame;

            _puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            CaptureFrame();
        }

        public void CaptureFrame()
        {
            _renderThisFrame = true;
        }

        private void HandleCaptureFrame()
        {
            // ReadPixels reads from the active render texture, so the frame is made active for the
            // copy and the previous one is restored afterwards.
            RenderTexture previous = RenderTexture.active;
            RenderTexture.active = _renderedFrame;

            // Each capture replaces the texture and destroys the earlier one, so repeated captures
            // don't pile up textures.
            if (_butterflyTexture != null)
            {
                Destroy(_butterflyTexture);
            }

            _butterflyTexture = new Texture2D(WIDTH, HEIGHT);
            _butterflyTexture.ReadPixels(new Rect(0, 0, WIDTH, HEIGHT), 0, 0);

            RenderTexture.active = previous;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_renderedFrame != null)
            {
                // Release frees the render texture's GPU memory before the object itself is
                // destroyed.
                _renderedFrame.Release();
                Destroy(_renderedFrame);
            }
        }

        virtual protected void OnPostRender()
        {
            if (_renderThisFrame)
            {
                HandleCaptureFrame();
                _renderThisFrame = false;
            }
        }
    }
}
