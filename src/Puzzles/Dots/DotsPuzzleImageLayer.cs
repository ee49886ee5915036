/*
 * Image layer of a dots puzzle, drawn by a SpriteRenderer whose material exposes colour, dots and
 * numbers opacity. On completion it fades the numbers from 1 to 0 over one second, then the colour
 * from 0 to 1 over another second; each tween is yielded, so they run one after the other. In the
 * editor, OnValidate pushes the dots sprite's texture into the shared material.
 */
using UnityEngine;

namespace Puzzles.Dots
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class DotsPuzzleImageLayer : AbstractDotsPuzzleLayer
    {
        private const string COLOR_OPACITY_PROPERTY_NAME = "_ColorOpacity";
        private const string DOTS_OPACITY_PROPERTY_NAME = "_DotsOpacity";
        private const string NUMBERS_OPACITY_PROPERTY_NAME = "_NumbersOpacity";

        private const string DOTS_TEXTURE_PROPERTY_NAME = "_Dots";

        public Sprite dotsSprite;

        private SpriteRenderer _renderer;

        protected override void Awake()
        {
            base.Awake();
            this._renderer = GetComponent<SpriteRenderer>();
        }

        protected override void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            base.OnPuzzleComplete(puzzle);
            StartCoroutine(Coroutine_Transition());
        }

        private System.Collections.IEnumerator Coroutine_Transition()
        {
            yield return Easing.tweenValue_cr(1, 0, 1, Easing.Type.Linear, this.SetNumbersOpacity);
            yield return Easing.tweenValue_cr(0, 1, 1, Easing.Type.Linear, this.SetColorOpacity);
        }

        private void SetColorOpacity(float t)
        {
            // Using material gives this renderer its own instance, so the fade does not touch the
            // shared asset.
            this._renderer.material.SetFloat(COLOR_OPACITY_PROPERTY_NAME, t);
        }

        private void SetDotsOpacity(float t)
        {
            this._renderer.material.SetFloat(DOTS_OPACITY_PROPERTY_NAME, t);
        }

        private void SetNumbersOpacity(float t)
        {
            this._renderer.material.SetFloat(NUMBERS_OPACITY_PROPERTY_NAME, t);
        }

        protected virtual void OnValidate()
        {
            this._renderer = GetComponent<SpriteRenderer>();

            if (this.dotsSprite != null)
            {
                // sharedMaterial edits the asset itself, so every renderer using that material
                // gets this dots texture.
                this._renderer.sharedMaterial.SetTexture(DOTS_TEXTURE_PROPERTY_NAME, this.dotsSprite.texture);
            }
        }
    }
}
