/*
 * Applies one alpha to every child renderer and keeps each renderer's original RGB. Other code
 * sets Alpha, as ClockLevelFadeSequence does each frame. Update passes the value on to the
 * renderers only when it differs from the previous frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ClockLevelFadeGroup : AbstractMonoBehaviour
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
        private Color _initialColor;

        public float Alpha
        {
            set
            {
                // Only the alpha of the captured colour is overwritten, so repeated sets never
                // compound or drift the RGB.
                _initialColor.a = value;

                if (_renderer != null)
                {
                    _renderer.material.color = _initialColor;
                }

                if (_spriteRenderer != null)
                {
                    _spriteRenderer.color = _initialColor;
                }
            }
        }

        public RendererProperties(Renderer renderer)
        {
            if (renderer is SpriteRenderer)
            {
                _spriteRenderer = renderer as SpriteRenderer;
                _initialColor = _spriteRenderer.color;
                // Alpha is forced to 1 at capture, so a renderer's authored transparency is
                // replaced by the group alpha.
                _initialColor.a = 1;
            }
            else
            {
                _renderer = renderer;
                _initialColor = renderer.material.color;
                _initialColor.a = 1;
            }
        }
    }

    private RendererProperties[] _renderers;
    private float _lastAlpha = 1;

    public float Alpha { get; set; }

    protected override void OnEnable()
    {
        base.OnEnable();

        // _lastAlpha starts at 1 on a new component, so unless other code changes Alpha first, the
        // first Update after enabling pushes this 0.5.
        Alpha = 0.5f;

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

        // The exact float compare makes frames where Alpha is unchanged skip all material writes.
        if (Alpha != _lastAlpha)
        {
            UpdateAlpha();
        }

        _lastAlpha = Alpha;
    }

    private void UpdateAlpha()
    {
        for (int i = 0; i < _renderers.Length; i++)
        {
            _renderers[i].Alpha = Alpha;
        }
    }
}
