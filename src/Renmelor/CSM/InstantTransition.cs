/*
 * Switches the camera to the target region in one step, reporting progress 0.5 first so listeners
 * see the midpoint, then waits one frame.
 */
using System.Collections;
using UnityEngine;

namespace Renmelor.CSM
{
    [System.Serializable]
    public class InstantTransition : AbstractTransition
    {
        public override string Label
        {
            get{ return "Instant"; }
        }

        protected override IEnumerator coroutine_Transition()
        {
            Update( 0.5f );
            LevelCamera.Instance.Set(_to.CameraRegion);
            yield return null;
        }
    }
}
