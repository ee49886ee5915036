/*
 * Holds sprite renderers whose alpha is set together while each keeps its own RGB; the write-only
 * Alpha property forwards to SetAlpha.
 */
using System;
using UnityEngine;

namespace Levels.Years
{
  [Serializable()]
  public class YearsLevelFadeGroup : AbstractMonoBehaviour
  {
    [SerializeField]
    private SpriteRenderer[] _spriteRenderers;

    public float Alpha 
    { 
      set 
      { 
        SetAlpha(value); 
      } 
    }

    public void SetAlpha(float alpha)
    {
      foreach (SpriteRenderer spriteRenderer in _spriteRenderers)
      {
        spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, alpha);
      }
    }
  }
}
