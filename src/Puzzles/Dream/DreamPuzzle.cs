/*
 * Builds a paintable quad whose material blends a before and an after texture through a mask drawn
 * by a PaintingMinigame, and marks the puzzle solved once enough has been painted. Awake creates,
 * in this order, the minigame child, an optional brush, an optional render texture for the
 * DreamPuzzleRenderer camera, the quad with its material and input bridge, and a CPU texture for
 * readback; each step uses objects made by the one before. Each frame it feeds the minigame's
 * sound values to FMOD and, when a stroke ends, reads the mask back and averages its red channel.
 * The collider and controller input stay off until the puzzle starts.
 */
using System;
using UnityEngine;

using Levels.Minigames.Painting;

namespace Puzzles.Dream
{
    public class DreamPuzzle : AbstractPuzzle
    {
        public enum RendererTarget
        {
            None,
            Before,
            After
        }

        private const string VOLUME_PROPERTY = "volume";
        private const string PITCH_PROPERTY = "pitch";
        /// <summary>
        /// Dividing _dimensions by this gives the quad's local scale, so the default 1024 x 1024
        /// gives a scale of 0.5 x 0.5.
        /// </summary>
        private const float SIZE_AT_1 = 2048;

        /// <summary>
        /// The puzzle is solved when the mask's mean red, from 0 to 1, drops to this value or
        /// lower.
        /// </summary>
        [SerializeField, Range(0, 1)] private float _thresshold = .55f;
        
        [SerializeField] private Texture _beforeTexture;
        [SerializeField] private Texture _afterTexture;

        [Header("Renderer")]
        [SerializeField] private RendererTarget _rendererTarget;
        [SerializeField] private DreamPuzzleRenderer _renderer;


        [Header("Painting")]
        [SerializeField] private Int2 _dimensions = new Int2(1024, 1024);
        [SerializeField] private Texture _brushTexture;
        [SerializeField] private float _brushScale = 1f;

        [Header("Audio")]
        [SerializeField] private FMODUnity.StudioEventEmitter _brushSfx;

        private PaintingMinigame.Brush _brush;

        private PaintingMinigame _minigame;
        private PaintingMinigameInputBridge _inputBridge;

        private MeshRenderer _beforeRenderer;
        private Material _beforeMaterial;
        private Texture2D _render;
        private bool _painting;
        private RenderTexture _renderTexture;

        /// <summary>
        /// Last measured mean red; it starts at 1 so nothing counts as painted before the first
        /// measurement.
        /// </summary>
        private float _average = 1f;
        
        private Collider _collider;

        protected override void Awake()
        {
            base.Awake();

            this._minigame = new GameObject("[PaintingMinigame]").AddComponent<PaintingMinigame>();
            this._minigame.transform.SetParent(this.transform);
            this._minigame.transform.ResetLocalTransforms();
            // _beforeTexture must be assigned, because its size sets the mask resolution and also
            // the render texture size.
            this._minigame.Dimensions = new Int2(this._beforeTexture.width, this._beforeTexture.height);

            if (this._brushTexture != null)
            {
                this._brush = new PaintingMinigame.Brush(this._brushTexture);
                this._brush.Scale = this._brushScale;
                this._minigame.CurrentBrush = this._brush;
            }
            else
            {
                // CurrentBrush is left as the minigame set it, and the rotation jitter in Update
                // is skipped.
                Debug.Log("[DreamPuzzle] No Brush texture was found. Using default");
            }

            // The render texture must exist before SetupRenderers can bind it into the material.
            this.CreateRenderTexture();
            this.SetupRenderers();
            // The readback texture matches the mask's size, so ReadPixels fills it exactly.
            this._render = new Texture2D(this._minigame.Render.width, this._minigame.Render.height, TextureFormat.ARGB32, false, true);
        }

        protected override void Update()
        {
            base.Update();
            if (this._brushSfx != null)
            {
                // These run before the solved check, so the brush sound keeps tracking the
                // minigame after solving.
                this._brushSfx.SetParameter(VOLUME_PROPERTY, this._minigame.SfxVolume);
                this._brushSfx.SetParameter(PITCH_PROPERTY, this._minigame.SfxPitch);
            }

            if (this.IsSolved)
                return;

            if (this._brush != null)
                this._brush.rotation = UnityEngine.Random.Range(0f, .2f);

            // Calculate completion if player stops painting
            if (this._painting && !this._minigame.Painting)
            {
                this._average = this.GetAverageColor();

                if (this._average <= this._thresshold)
                    this._isSolved = true;
            }

            this._painting = this._minigame.Painting;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Frees the render texture's GPU memory, which the object's own destruction does not
            // handle.
            this.ReleaseRenderTexture();
            if (this._renderTexture != null)
                Destroy(this._renderTexture);
            if (this._render != null)
                Destroy(this._render);
            if (this._beforeMaterial != null)
                Destroy(this._beforeMaterial);
        }

        protected override void OnPuzzleStart()
        {
            base.OnPuzzleStart();
            
            // The quad's collider is what receives the player's pointer, so painting is possible
            // only from here on.
            this._collider.enabled = true;

            this._inputBridge.ShowCursor();
            this._inputBridge.ControllerInputEnabled = true;
        }

        public void DisableInput()
        {
            // Input is turned off here, but the collider stays on until DisableCollider is called.
            CursorManager.Instance.DisableControllerCursor();
            CursorManager.Instance.ClearCursorAreaBoundsOverride();
            this._inputBridge.ControllerInputEnabled = false;
        }

        public void DisableCollider()
        {
            this._collider.enabled = false;
        }

        public void DisableRenderCamera()
        {
            if (this._renderer != null)
                this._renderer.DisableCamera();
        }

        private void CreateRenderTexture()
        {
            if (this._renderer != null)
            {
                // At 75% of the before texture with no depth buffer, a 2048 wide texture gives a
                // 1536 wide render.
                this._renderTexture = new RenderTexture(Mathf.RoundToInt(this._beforeTexture.width * .75f), Mathf.RoundToInt(this._beforeTexture.height * .75f), 0);
                this._renderer.Setup(this, this._renderTexture);
            }
        }

        private void ReleaseRenderTexture()
        {
            if (this._renderTexture != null)
                this._renderTexture.Release();
        }

        private void SetupRenderers()
        {
            Vector3 scale = new Vector3(this._dimensions.x / SIZE_AT_1, this._dimensions.y / SIZE_AT_1, 1);

            // A copy of the loaded material, so the textures set below do not change the shared
            // asset.
            this._beforeMaterial = new Material(Resources.Load<Material>("mat_puzzle_dream"));
            this._beforeMaterial.SetTexture("_Before", this._beforeTexture);
            this._beforeMaterial.SetTexture("_After", this._afterTexture);
            
            if (this._renderer != null)
            {
                // Swap before with render
                if (_rendererTarget == RendererTarget.Before)
                    this._beforeMaterial.SetTexture("_Before", this._renderTexture);
                else if (_rendererTarget == RendererTarget.After)
                    this._beforeMaterial.SetTexture("_After", this._renderTexture);
            }

            // The minigame's render is the mask that blends before into after.
            this._beforeMaterial.SetTexture("_Mask", this._minigame.Render);

            this._beforeRenderer = GameObject.CreatePrimitive(PrimitiveType.Quad).GetComponent<MeshRenderer>();
            this._beforeRenderer.transform.SetParent(this.transform);
            this._beforeRenderer.transform.ResetLocalTransforms();
            this._beforeRenderer.transform.localScale = scale;
            this._beforeRenderer.sharedMaterial = this._beforeMaterial;

            // A primitive quad comes with its own collider; it stays off until OnPuzzleStart.
            this._collider = this._beforeRenderer.GetComponent<Collider>();
            this._collider.enabled = false;

            // The bridge sits on the quad so pointer input on it reaches the minigame.
            this._inputBridge = this._beforeRenderer.gameObject.AddComponent<PaintingMinigameInputBridge>();
            this._inputBridge.paintingMinigame = _minigame;
        }

        private float GetAverageColor()
        {
            // ReadPixels copies from the active render texture, so the mask is made active first.
            RenderTexture.active = _minigame.Render;
            this._render.ReadPixels(new Rect(0, 0, this._render.width, this._render.height), 0, 0);
            this._render.Apply();

            Color32[] colors = this._render.GetPixels32();
            int colorCount = colors.Length;
            float avg = 0;

            // Only red is summed; if half the pixels have red 255 and half 0, the mean is 127.5,
            // returned as 0.5, which is under the default 0.55.
            for (int i = 0; i < colorCount; i++)
            {
                avg += colors[i].r;
            }

            avg /= colorCount;

            return avg / 255f;
        }
    }
}
