/*
 * Crossfades groups of sprites as a timeline value moves. Each group owns an equal slot of a
 * start-to-end window, fades in around its slot start and out around its slot end, so neighbours
 * overlap. Set makes every group transparent, then evaluates only the current group and its two
 * neighbours with sine easing. _crossfadeRange narrows the window toward 0.5, and fitting between
 * curves insets it by half the inherited curve length.
 */
using System;
using System.Linq;
using UnityEngine;
using Levels.WakeUp;

namespace Levels.Years
{
  public class YearsLevelFadeSequence : AbstractYearsLevelFadeBehaviour
  {
    [Header("Groups")]
    [SerializeField]
    private YearsLevelFadeGroup[] _sprites;

    [Space(5f)]
    [SerializeField, Tooltip("If false, first group will enter the frame fully visible")]
    private bool _fadeInFirst;
    [SerializeField, Tooltip("If false, last group will leave the frame fully visible")]
    private bool _fadeOutLast;

    [Header("Fading")]
    [SerializeField, Range(0f, 0.5f), Tooltip("The distance two groups will fade into each other from, measured as a percentage of the length of one sequence")]
    private float _crossfadeDistance = 0.25f;
    [SerializeField, Tooltip("If true, start the sequence after the in curve and end before the out curve")]
    private bool _fitBetweenCurves = true;

    [SerializeField, Range(0f, 1f)]
    private float _crossfadeRange = 1f;
    
    public override void Set(float value)
    {
      float start = _fitBetweenCurves ? Mathf.Lerp(0.5f, _curveLength * 0.5f, _crossfadeRange) : Mathf.Lerp(0.5f, 0f, _crossfadeRange);
      float end = _fitBetweenCurves ? Mathf.Lerp(0.5f, 1f - (_curveLength * 0.5f), _crossfadeRange) : Mathf.Lerp(0.5f, 1f, _crossfadeRange);

      float sequenceWidth = 1f / _sprites.Length;
      float midpointOffset = sequenceWidth * _crossfadeDistance * _crossfadeRange * 0.5f;

      // Find current sprite index
      int index = (int)Mathf.Lerp(0, _sprites.Length - 1, Mathf.InverseLerp(start, end, value));

      // Reset all opacities
      for (int i = 0; i < _sprites.Length; ++i)
      {
        if (_sprites[i] != null)
          _sprites[i].Alpha = 0f;
      }

      for (int i = 0; i < _sprites.Length; ++i)
      {
        // Groups more than one away from the current index keep the zero alpha just set.
        if (i < index - 1 || i > index + 1)
        {
          continue;
        }

        YearsLevelFadeGroup sprite = _sprites[i];
        if (sprite == null)
        {
          Debug.LogError($"[ClockLevelFadeSequence] ClockLevelFadeGroup[{i}] is null, skipping", gameObject);
          continue;
        }
        
        // Calculate bounds
        float min = Mathf.Lerp(start, end, sequenceWidth * i);
        float max = Mathf.Lerp(start, end, sequenceWidth * (i + 1));
        
        MinMax seq = new MinMax(min, max);
        MinMax seqFadeIn = new MinMax(seq.min - midpointOffset, seq.min + midpointOffset);
        // With 4 groups over 0.1..0.9, a distance of 0.25 and range 1, group 1 spans 0.3..0.5,
        // fading in over about 0.269..0.331 and out over about 0.469..0.531.
        MinMax seqFadeOut = new MinMax(seq.max - midpointOffset, seq.max + midpointOffset);

        float fadeInOpacity = 0f;
        float fadeOutOpacity = 0f;

        // Unless the flags are set, the first group is fully visible before its slot and the last
        // stays fully visible after its slot.
        if (i == 0 && !_fadeInFirst)
          fadeInOpacity = 1f;

        if (i == _sprites.Length - 1 && !_fadeOutLast)
          fadeOutOpacity = 1f;

        if (value < seqFadeIn.min)
        {
          // The value is outside of the target range
          sprite.Alpha = fadeInOpacity;
        }
        else if (value > seqFadeOut.max)
        {
          // Reset the opacity to 0
          sprite.Alpha = fadeOutOpacity;
        }
        else if (seqFadeIn.Contains(value))
        {
          // Interpolate between 0% -> 100% opacity
          sprite.Alpha = Easing.Ease(Easing.Type.SineOut, fadeInOpacity, 1f, seqFadeIn.GetPercentage(value));
        }
        else if (seqFadeOut.Contains(value))
        {
          // Interpolate between 100% -> 0% opacity, when out of range
          sprite.Alpha = Easing.Ease(Easing.Type.SineIn, 1f, fadeOutOpacity, seqFadeOut.GetPercentage(value));
        }
        else
        {
          // Set opacity to 100%
          sprite.Alpha = 1f;
        }
      }
    }
  }
}
