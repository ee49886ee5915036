/*
 * Runs the camera whose output DreamPuzzle samples. Setup points the camera at the render texture,
 * subscribes to the puzzle's start and completion, and unless _keepEnabledOnStart is set, shuts
 * the camera off until the puzzle starts. On completion every MonoBehaviour on the camera's object
 * is disabled, while the Camera itself, not being a MonoBehaviour, keeps rendering until
 * DisableCamera is called.
 */
using UnityEngine;

namespace Puzzles.Dream
{
    public class DreamPuzzleRenderer : AbstractMonoBehaviour
    {
        private const bool DISABLE_CAMERA = false;

        [SerializeField] protected Camera _camera;

        [SerializeField] private bool _keepEnabledOnStart;

        internal void Setup(DreamPuzzle puzzle, RenderTexture renderTexture)
        {
            puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
            puzzle.OnPuzzleStartEvent += OnPuzzleStart;

            this._camera.targetTexture = renderTexture;

            if(!this._keepEnabledOnStart)
            {
                this._camera.enabled = false;
                this._camera.gameObject.SetActive(false);
            }
        }

        private void EnableRender()
        {
            // The object is activated first, since a camera on an inactive object does not render
            // even when enabled.
            this._camera.gameObject.SetActive(true);
            this._camera.enabled = true;
        }

        protected virtual void OnPuzzleStart(AbstractPuzzle puzzle)
        {
            this.EnableRender();
        }

        protected virtual void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            foreach(MonoBehaviour messageable in this._camera.GetComponents<MonoBehaviour>())
            {
                messageable.enabled = false;
            }
        }

        internal void DisableCamera()
        {
            this._camera.enabled = false;
        }
    }
}
