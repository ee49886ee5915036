/*
 * Registers two custom transitions on a serialized content sequence at start. The first is a
 * coroutine keyed "custom_test_CRASH" that shakes the camera with random offsets that fade out.
 * The second is a CustomPanTransition object keyed "custom_test_GROUND" that eases the camera from
 * one region to the other over two seconds. Both report progress from 0 to 1, then snap the camera
 * to the target region and report 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Renmelor.CSM;

namespace Levels.CSMTest
{
  public class CSMTestLevel : AbstractLevel
  {
    [SerializeField]
    ContentSequence _contentSequence;
    public ContentSequence ContentSequence { get { return _contentSequence; } }

    protected override void Start()
    {
      base.Start();

      CustomPanTransition testOverrideReference = new CustomPanTransition(2);
      ContentSequence.SetCustomOverride("custom_test_CRASH", coroutine_CustomCoroutine);
      ContentSequence.SetCustomOverride("custom_test_GROUND", testOverrideReference);
    }

    IEnumerator coroutine_CustomCoroutine(ContentNode from, ContentNode to, System.Action<float> updateCallback)
    {
      float t = 0;
      float time = 1;

      while(t < time)
      {
        float value = t / time;
        LevelCamera.Instance.Set(to.CameraRegion);
        // Offsets scale with 1 - value, so at value 0.5 they span -5 to 5, and they fade to
        // nothing as the shake nears its end.
        LevelCamera.Instance.transform.AddPosition(Random.Range(-10f, 10f) * (1 - value), Random.Range(-10f, 10f) * (1 - value));
        updateCallback?.Invoke(value);
        
        // Advances by LocalDeltaTime, so the one-second shake follows the level's local clock.
        t += LocalDeltaTime;
        yield return null;
      }

      // The loop exits before value reaches 1, so the final snap and the explicit 1 make sure the
      // transition ends exactly on the target.
      LevelCamera.Instance.Set(to.CameraRegion);
      updateCallback?.Invoke(1);

      yield return null;
    }

    [System.Serializable]
    public class CustomPanTransition : AbstractTransition
    {
      public float duration;
      public float valueTwo;
      public bool valueThree;

      public override string Label { get { return "Custom: Example Test"; } }

      public CustomPanTransition(float duration)
      {
        this.duration = duration;
      }

      protected override IEnumerator coroutine_Transition()
      {
        Debug.Log("[CustomTransition] Using custom object override: ExampleTestTransition");
        LevelCamera.Instance.Set(_from.CameraRegion);

        float t = 0;
        float time = duration;

        while(t < time)
        {
          float percentage = t / time;
          Update(percentage);
          Debug.Log("[ExampleTestTransition] Custom Test Transition: " + percentage);
          // Progress is eased with CubicOut before the lerp, so the camera covers most of the
          // distance early. Start passes a duration of 2, so the pan lasts two seconds.
          LevelCamera.Instance.Lerp(_from.CameraRegion, _to.CameraRegion, Easing.Ease(Easing.Type.CubicOut, 0, 1, percentage));
          // Uses Time.deltaTime, unlike the shake coroutine above, which uses LocalDeltaTime.
          t += Time.deltaTime;
          yield return null;
        }
        
        LevelCamera.Instance.Set(_to.CameraRegion);
        Update(1);

        yield return null;
      }
    }
  }
}
