/*
 * Kitchen panel for the second moving-in level. It completes once the tray holds no items and
 * every child item is shelved and idle.
 */
namespace Levels.Moving.In {
    using Levels.Minigames.Shelf;
    using UnityEngine;

    /// <summary>
    /// This is the kitchen panel logic for MovingIn2
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingIn2LevelPanelKitchen : AbstractMovingLevelItemPanel {

        [Header("Kitchen")]
        [SerializeField]
        private ShelfMinigame[] _kitchenShelves;

        /// <summary> <see cref="AbstractMovingLevelItemPanel"/> </summary>
        protected override void CheckComplete() {
            base.CheckComplete();

            // A non-empty tray returns early, so the item scan runs only after the tray is
            // cleared.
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
