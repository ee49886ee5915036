/*
 * Renders the dial puzzle as a two-layer focus effect. The main camera draws the foreground and a
 * secondary camera draws the background into 1024×1024 render textures, each blurred by an added
 * GaussianBlur. UpdateRenderTexture averages the dial values into one focus value. That value
 * moves blur between the layers, shifts both along z and sets the composite blend. It then blits
 * the background through the material, which samples the foreground texture. The secondary camera
 * stays off until the puzzle starts, and both textures are released and destroyed in OnDestroy.
 */
using System;


using UnityEngine;

using Puzzles.Dial;
using Colorful;

namespace Levels.WakeUp
{
  public class WakeUpLevelPanelWindowDialRenderer : AbstractDialPuzzleRenderer
  {
    #region SERIALIZABLE PROPERTIES

    [Header("Object references")]
    [SerializeField]
    private Camera _secondaryRenderCamera;

    [Header("Blur properties")]
    [SerializeField]
    [Range(1, 10)]
    private int _passes = 8;
    
    [SerializeField]
    [Range(1, 16)]
    private float _downscaling = 16f;

    [Header("Composite material")]
    [SerializeField]
    private Material _material;

    [Header("Zoom distance")]
    [SerializeField]
    private SpriteRenderer _foreground;

    [SerializeField]
    private RangedFloat _foregroundZPosition;

    [SerializeField]
    private RangedFloat _foregroundAlpha;

    [SerializeField]
    private Transform _background;

    [SerializeField]
    private RangedFloat _backgroundZPosition;
    
    #endregion

    #region PRIVATE PROPERTIES

    private GaussianBlur _blurBackground;
    private GaussianBlur _blurForeground;

    private RenderTexture _renderTextureBackground;
    private RenderTexture _renderTextureForeground;

    #endregion

    #region OVERRIDE METHODS
    
    protected override void Start()
    {
      base.Start();

      _renderTextureBackground = new RenderTexture(1024, 1024, 24);
      _renderTextureForeground = new RenderTexture(1024, 1024, 24);

      _camera.targetTexture = _renderTextureForeground;
      _secondaryRenderCamera.targetTexture = _renderTextureBackground;
      // The background camera renders nothing until OnPuzzleStart enables it.
      _secondaryRenderCamera.enabled = false;

      _blurBackground = _secondaryRenderCamera.gameObject.AddComponent<GaussianBlur>();
      _blurBackground.Passes = _passes;
      _blurBackground.Downscaling = _downscaling;

      _blurForeground = _camera.gameObject.AddComponent<GaussianBlur>();
      _blurForeground.Passes = _passes;
      _blurForeground.Downscaling = _downscaling;

      _material.SetTexture("_Foreground", _renderTextureForeground);
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();

      _renderTextureBackground.Release();
      _renderTextureForeground.Release();
      Destroy(_renderTextureBackground);
      Destroy(_renderTextureForeground);
    }

    protected override void OnPuzzleStart(AbstractPuzzle puzzle)
    {
      base.OnPuzzleStart(puzzle);

      _secondaryRenderCamera.enabled = true;
    }

    internal override void UpdateRenderTexture(float[] values, RenderTexture renderTexture)
    {
      var value = 0f;

      foreach (var v in values)
      {
        // Non-positive entries add nothing but still count in the divisor, so with two dials and
        // one at 0, the other contributes only half its shaped value.
        if (v > 0f)
        {
          value += ApplySoftCurve(PingPong(v));
        }
      }

      value /= values.Length;
      
      _blurForeground.Amount = Mathf.Lerp(0f, 1f, value);
      // At value 0 the foreground is unblurred at full resolution and the background is fully
      // blurred at _downscaling; at 1 the roles swap.
      _blurForeground.Downscaling = Mathf.Lerp( 1f, _downscaling, Mathf.Clamp01(value));

      _blurBackground.Amount = Mathf.Lerp(1f, 0f, value);
      _blurBackground.Downscaling = Mathf.Lerp(_downscaling, 1f, Mathf.Clamp01(value));
      
      _foreground.transform.SetLocalPosition(z: _foregroundZPosition.Evaluate(value));
      _background.SetLocalPosition(z: _backgroundZPosition.Evaluate(value));

      // The composite blend runs from 0.8 at value 0 to 0.2 at value 1, e.g. 0.5 at value 0.5.
      _material.SetFloat("_Lerp", Mathf.Lerp(0.8f, 0.2f, value));
      Graphics.Blit(_renderTextureBackground, renderTexture, _material);
    }

    protected float ApplySoftCurve(float value)
    {
      return Easing.EaseOutSine(0f, 1f, value);
    }

    #endregion
  }
}
