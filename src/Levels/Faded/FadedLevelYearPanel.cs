/*
 * Panel that completes its node on the first touch end, or on a controller interact release, while
 * the node is in the Started state.
 */
using Levels.Minigames;
using Levels.Minigames.Toothbrush;
using UnityEngine;

namespace Levels.Faded
{
    public class FadedLevelYearPanel : AbstractFadedLevelPanel
    {
        protected override void Start()
        {
            base.Start();
            
            // The touch manager is shared, so the handler is removed in OnDestroy.
            TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // The manager may already be destroyed during teardown, hence the null check.
            if (TouchInputManager.Instance != null)
            {
                TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // Controller input simulation
            if (ControllerInputEnabled && ControllerUtils.InteractUp)
            {
                // A controller release goes through the same handler as a touch end, passing null
                // for the touch.
                OnTouchEnd(null);
            }
        }

        #region Events

        private void OnTouchEnd(TouchInfo touch)
        {
            // Only the Started state completes the node, so touches before the node starts, or
            // after it completes, do nothing.
            if (ContentNodeState == ContentNode.State.Started)
            {
                CompleteContentNode();
            }
        }

        #endregion
    }
}
