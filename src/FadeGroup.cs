/*
 * Fades every renderer under this object. Setting alpha scales the alpha of each renderer's colour
 * as captured at Start, and Update reapplies it only on frames where alpha changed.
 */
using System;
using UnityEngine;

public class FadeGroup : AbstractMonoBehaviour
{
    [Range(0f, 1f)]
    public float alpha = 1;

    /// <summary>
    /// Starts at 1, so an alpha of 1 at Start applies nothing and the colours stay as captured.
    /// </summary>
    private float _lastAlpha = 1f;

    private class RendererProperties
    {
        private enum Type { Mesh, Sprite }

        private Renderer _renderer;
        private SpriteRenderer _spriteRenderer;

        private Color _initialColor;

        public float Alpha
        {
            set
            {
                if (_renderer != null)
                {
                    // Only the alpha channel is scaled: an initial alpha of 0.8 with alpha 0.5
                    // gives 0.4. Reading renderer.material gives this renderer its own material
                    // instance.
                    _renderer.material.color = _initialColor * new Color(1, 1, 1, value);
                }
                if (_spriteRenderer != null)
                {
                    _spriteRenderer.color = _initialColor * new Color(1, 1, 1, value);
                }
            }
        }

        public RendererProperties(Renderer renderer)
        {
            if (renderer is SpriteRenderer)
            {
                _spriteRenderer = renderer as SpriteRenderer;
                _initialColor = _spriteRenderer.color;
            }
            else
            {
                _renderer = renderer;
                _initialColor = renderer.material.color;
            }
        }
    }

    private RendererProperties[] _renderers = null;

    protected override void Start()
    {
        base.Start();
        // Renderers added under the object after Start are not faded.
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        _renderers = new RendererProperties[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
        {
            _renderers[i] = new RendererProperties(renderers[i]);
        }
    }

    protected override void Update()
    {
        base.Update();
        if (alpha != _lastAlpha)
        {
            UpdateAlpha();
        }
        _lastAlpha = alpha;
    }

    private void UpdateAlpha()
    {
        for (int i = 0; i < _renderers.Length; i++)
        {
            _renderers[i].Alpha = alpha;
        }
    }
}
