/*
 * Moves this object along local z as the value goes from 0 to 1, from the z read in Start to minus
 * _targetZoom, shaped by the chosen easing.
 */
using Levels.WakeUp;
using UnityEngine;

namespace Levels.Years
{
  public class YearsLevelPanelZoom : AbstractYearsLevelFadeBehaviour
  {
    [Header("Zoom properties")]
    [SerializeField]
    private float _targetZoom = 0.1f;
    [SerializeField]
    private Easing.Type _ease = Easing.Type.QuadOut;

    private float _initialZoom;

    protected override void Start()
    {
      base.Start();
      _initialZoom = transform.localPosition.z;
    }
    
    public override void Set(float value)
    {
      transform.SetLocalPosition(z: Mathf.Lerp(_initialZoom, -_targetZoom, Easing.Ease(_ease, 0f, 1f, value)));
    }
  }
}
