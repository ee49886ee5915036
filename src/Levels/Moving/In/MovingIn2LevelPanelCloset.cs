/*
 * Closet panel for the second moving-in level. It completes once the tray holds no items and every
 * child item is shelved and idle; storage contents are not part of the test.
 */
namespace Levels.Moving.In {
    using Levels.Minigames.Shelf;
    using PunkAchievements;
    using UnityEngine;

    /// <summary>
    /// This is the closet panel logic for MovingIn2
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingIn2LevelPanelCloset : AbstractMovingLevelItemPanel {

        [Header("Closet")]
        [SerializeField]
        private ShelfMinigame _pole;

        /// <summary> <see cref="AbstractMovingLevelItemPanel"/> </summary>
        protected override void CheckComplete() {
            base.CheckComplete();

            // Items left in the tray block completion before the per-item scan runs.
            if (this._tray.TrayedItemCount > 0) {
                return;
            }

            if (!this.AllItemsAreShelved) {
                return;
            }
            this.CompletePanel();
        }
    }
}
