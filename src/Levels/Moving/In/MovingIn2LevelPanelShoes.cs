/*
 * Shoe panel for the second moving-in level. On start it switches the level camera to
 * orthographic. It completes when every row shelf holds at least three items, the tray is empty,
 * and all child items are shelved and idle.
 */
namespace Levels.Moving.In {
    using Levels.Minigames.Shelf;
    using UnityEngine;

    /// <summary>
    /// This is the shoe panel logic for MovingIn2
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingIn2LevelPanelShoes : AbstractMovingLevelItemPanel {
        [Header("Shoes")]
        [SerializeField]
        private ShelfMinigame[] _rows;

        /// <summary>
        /// <see cref="MonoBehaviour"/>
        /// </summary>
        protected override void OnPanelStart() {
            base.OnPanelStart();
            LevelCamera.Instance.Camera.orthographic = true;
        }

        /// <summary> <see cref="AbstractMovingLevelItemPanel"/> </summary>
        protected override void CheckComplete() {
            base.CheckComplete();

            // Every row under three items, or any tray item, clears this flag. For example, rows
            // holding 3, 3 and 2 items leave it false. An empty _rows array leaves the row test
            // passed.
            var complete = true;

            foreach (var shelf in this._rows) {
                if (shelf.ItemCount < 3) {
                    complete = false;
                }
            }

            if (this._tray.TrayedItemCount > 0) {
                complete = false;
            }

            // Unshelved items end the check before the flag is consulted.
            if (!this.AllItemsAreShelved) {
                return;
            }

            if (complete) {
                this.CompletePanel();
            }
        }
    }
}
