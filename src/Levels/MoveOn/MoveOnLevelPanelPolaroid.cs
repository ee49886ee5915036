/*
 * Completes the node on the first touch release or controller interact release after the node has
 * started. The touch handler is subscribed in OnNodeStart and removed on destroy, and both paths
 * check for the started state, so a node that is already complete is not completed again.
 */
using FMODUnity;
using UnityEngine;

namespace Levels.MoveOn
{
    public class MoveOnLevelPanelPolaroid : AbstractMoveOnLevelPanel
    {
        protected override void OnNodeStart()
        {
            base.OnNodeStart();

            TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (TouchInputManager.Instance != null)
            {
                TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (ContentNodeState != ContentNode.State.Started)
            {
                return;
            }

            if (ControllerUtils.InteractUp)
            {
                OnTouchEnd(null);
            }
        }

        private void OnTouchEnd(TouchInfo touch)
        {
            if (ContentNodeState == ContentNode.State.Started)
            {
                CompleteContentNode();
            }
        }
    }
}
