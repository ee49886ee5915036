/*
 * Passes each timeline value to every listed fade sequence in array order, so they play in step.
 */
using UnityEngine;

namespace Levels.Years
{
  public class YearsLevelFadeMultiSequence : AbstractYearsLevelFadeBehaviour
  {
    [Header("Groups")]
    [SerializeField]
    private YearsLevelFadeSequence[] _sequences;
    
    public override void Set(float value)
    {
      for (int i = 0; i < _sequences.Length; i++)
      {
        _sequences[i].Set(value);
      }
    }
  }
}
