/*
 * Living-room panel. On node completion it grants the FamilyPhoto achievement if the tray kept all
 * photos, then runs base completion and hides the tray.
 */
namespace Levels.MovingIn3 {
    using PunkAchievements;
    using UnityEngine;

    [RequireComponent(typeof(ContentNode))]
    public class MovingIn3LevelPanelLivingRoom : AbstractMovingIn3LevelItemsPanel {

        protected override void OnNodeComplete() {
            if (this._tray.KeptAllPhotos) {
                AchievementManager.Instance.SetAchievement(Achievement.ID.FamilyPhoto);
            }

            base.OnNodeComplete();
            this._tray.IsVisible = false;
        }
    }
}
