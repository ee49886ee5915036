namespace Levels.Moving.In {
    using Levels.Minigames.Shelf;
    using UnityEngine;

    /// <summary>
    /// This is the living panel logic for MovingIn2
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingIn2LevelPanelLivingRoom : AbstractMovingLevelItemPanel {

        /// <summary> <see cref="MonoBehaviour"/> </summary>
        protected override void Awake() {
            base.Awake();
        }

        /// <summary> <see cref="AbstractMovingLevelItemPanel"/> </summary>
        protected override void CheckComplete() {
            base.CheckComplete();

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
