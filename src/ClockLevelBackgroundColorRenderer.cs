/*
 * Tints every child renderer with the background colour of the ClockLevelCamera camera. Renderers
 * are collected once in OnEnable. Update pushes the colour only on frames where it differs from
 * the colour seen last frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ClockLevelBackgroundColorRenderer : AbstractMonoBehaviour
{
    private class RendererProperties
    {
        private enum Type
        {
            Mesh,
            Sprite
        }

        private Renderer _renderer;
        private SpriteRenderer _spriteRenderer;

        public Color Color
        {
            set
            {
                if (_renderer != null)
                {
                    // Renderer.material gives this renderer its own material instance, so tinting
                    // does not touch other objects that share the asset.
                    _renderer.material.color = value;
                }

                if (_spriteRenderer != null)
                {
                    _spriteRenderer.color = value;
                }
            }
        }

        public RendererProperties(Renderer renderer)
        {
            // Sprites are tinted through SpriteRenderer.color instead of a material.
            if (renderer is SpriteRenderer)
            {
                _spriteRenderer = renderer as SpriteRenderer;
            }
            else
            {
                _renderer = renderer;
            }
        }
    }

    private RendererProperties[] _renderers;
    private Color _color;
    private Color _lastColor;

    protected override void OnEnable()
    {
        base.OnEnable();

        // Children added after enabling are not tinted until the component is enabled again.
        Renderer[] rs = GetComponentsInChildren<Renderer>();
        _renderers = new RendererProperties[rs.Length];
        for (int i = 0; i < rs.Length; i++)
        {
            _renderers[i] = new RendererProperties(rs[i]);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (ClockLevelCamera.Instance == null)
        {
            return;
        }

        _color = ClockLevelCamera.Instance.Camera.backgroundColor;

        // _lastColor starts as clear black, so the first Update applies the colour unless the
        // background is exactly (0,0,0,0).
        if (_color != _lastColor)
        {
            UpdateColor();
        }

        _lastColor = _color;
    }

    private void UpdateColor()
    {
        for (int i = 0; i < _renderers.Length; i++)
        {
            _renderers[i].Color = _color;
        }
    }
}
