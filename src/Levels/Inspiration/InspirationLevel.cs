/*
 * Completes the level when the serialized drawing panel raises its completion event.
 */
using UnityEngine;

namespace Levels.Inspiration 
{
    public class InspirationLevel : AbstractLevel
    {
        [SerializeField]
        private InspirationLevelDrawingPanel _endPanel;

        protected override void Awake()
        {
            base.Awake();

            // Hooked in Awake so the handler is attached before the panel can finish.
            _endPanel.OnCompleteEvent += OnLastPanelComplete;
        }
        

        private void OnLastPanelComplete()
        {
            CompleteLevel();
        }
    }   
}
