/*
 * Bathroom panel for the second moving-in level. It completes only when the cup shelf holds at
 * least one item, both tray and storage are empty, and every child item is shelved and idle.
 */
namespace Levels.Moving.In {
    using Levels.Minigames.Shelf;
    using UnityEngine;

    /// <summary>
    /// This is the bathroom panel logic for MovingIn2
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingIn2LevelPanelBathroom : AbstractMovingLevelItemPanel {

        [Header("Bathroom")]
        [SerializeField]
        private ShelfMinigame _cup;

        /// <summary> <see cref="AbstractMovingLevelItemPanel"/> </summary>
        protected override void CheckComplete() {
            base.CheckComplete();

            // Any failing condition returns early, and the whole check repeats on the next frame.
            if (this._cup.ItemCount < 1) {
                return;
            }

            if (this._tray.TrayedItemCount > 0) {
                return;
            }

            if (this._tray.StorageItemCount > 0) {
                return;
            }

            if (!this.AllItemsAreShelved) {
                return;
            }

            this.CompletePanel();
        }
    }
}
