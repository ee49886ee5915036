/*
 * Each frame that the camera moves vertically, maps this object's y onto 0..1 across the camera
 * region's visible height and passes that value to OnScroll.
 */
using UnityEngine;
using System;

namespace Levels.WakeUp
{
  public abstract class AbstractWakeUpLevelPanelStripScrollBehaviour : AbstractMonoBehaviour
  {
    private const float EPSILON = 0.00001f;
    
    [SerializeField, Range(0f, 1f)]
    private float _domainBoundTop = 1f;
    [SerializeField, Range(0f, 1f)]
    private float _domainBoundBottom = 1f;

    private float _previousY;

    protected virtual void OnScroll(float t)
    {
      // Empty
    }

    protected override void Update()
    {
      base.Update();
      float cameraPositionY = LevelCamera.Instance.transform.position.y;
      if (Math.Abs(_previousY - cameraPositionY) > EPSILON)
      {
        float halfBoundsHeight = LevelCamera.Instance.CurrentRegion.Bounds.extents.y;
        // The two bound fields scale the lower and upper ends; at 1 each, a half height of 5,
        // camera y 0 and object y 2.5 give InverseLerp(-5, 5, 2.5) = 0.75.
        float t = Mathf.InverseLerp(cameraPositionY - (halfBoundsHeight * _domainBoundTop), cameraPositionY + (halfBoundsHeight * _domainBoundBottom), transform.position.y);
        OnScroll(t);
        _previousY = cameraPositionY;
      }
    }
  }
}
