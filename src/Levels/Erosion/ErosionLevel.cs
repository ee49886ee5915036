using Levels.Minigames;

namespace Levels.Erosion
{
    using UnityEngine;
    
    /// <summary>
    /// For now there is nothing special about the level. Potentially we might consider adding some last frame
    /// special end condition, etc.
    /// </summary>
    public class ErosionLevel : AbstractLevel
    {
        [SerializeField]
        private NavButton _endLevelButton;
        
        protected override void Start()
        {
            base.Start();

            // Listen to when the end button is clicked
            _endLevelButton.OnClickEvent += OnEndLevelButtonPressed;
        }
        
        #region Events

        private void OnEndLevelButtonPressed()
        {
            CompleteLevel();
        }
        
        #endregion
    }
}
