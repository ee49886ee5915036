namespace Levels.MovingIn3 {
    using PunkAchievements;
    using UnityEngine;
    using UnityEngine.Events;

    /// <summary>
    /// This is the kitchen panel logic for MovingIn3
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingIn3LevelPanelKitchen : AbstractMovingIn3LevelItemsPanel {

        /// <summary> Complete puzzle </summary>
        protected override void OnNodeComplete() {
            if (this._tray.KeptAllVegemiteJars) {
                AchievementManager.Instance.SetAchievement(Achievement.ID.Necessities);
            }
            base.OnNodeComplete();
        }
    }
}
