/*
 * Pans the level camera from its current region to the target over duration. The camera motion is
 * shaped by the chosen ease, while Update receives linear progress.
 */
using System.Collections;
using UnityEngine;

namespace Renmelor.CSM
{
    [System.Serializable]
    public class PanTransition : AbstractTransition
    {
        #region Inspector properties
        public Easing.Type ease = Easing.Type.SineOut;

        public float duration = 0.4f;
        #endregion

        public override string Label
        {
            get{ return "Pan (" + ease.ToString() + ")"; }
        }

        protected override IEnumerator coroutine_Transition()
        {
            // Captured once, so every lerp step starts from the same fixed region.
            CameraRegion startRegion = LevelCamera.Instance.CurrentRegion;
            
            float t = 0;
            float time = duration;

            while( t < time )
            {
                var f = t / time;
                Update( f );
                LevelCamera.Instance.Lerp( startRegion, _to.CameraRegion, Easing.Ease( ease, 0, 1, f ) );
                t += Time.deltaTime;
                yield return null;
            }
            // Forces the exact target, because the loop ends before f reaches 1.
            LevelCamera.Instance.Set(_to.CameraRegion);
            yield return null;
        }
    }
}
