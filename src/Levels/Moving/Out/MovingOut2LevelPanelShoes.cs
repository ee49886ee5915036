/*
 * Shoe panel for the second moving-out level. On start it switches the level camera to
 * orthographic. It completes once every item in _hisItems is on the STORAGE or TRAY shelf and none
 * of them is being touched.
 */
namespace Levels.Moving.Out {
    using Levels.Minigames.Shelf;
    using UnityEngine;

    /// <summary>
    /// This is the shoe panel logic for MovingOut2
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingOut2LevelPanelShoes : AbstractMovingLevelItemPanel {

        [Space(10.0f)]
        [SerializeField]
        private ShelfMinigameItem[] _hisItems;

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

            var allDone = true;

            foreach (var item in this._hisItems) {
                if (item.IsBeingTouched) {
                    allDone = false;
                }

                // An item counts as done only with ShelfID STORAGE or TRAY. With an empty
                // _hisItems array, the panel completes at the first check.
                if (item.ShelfID != "STORAGE" && item.ShelfID != "TRAY") {
                    allDone = false;
                }
            }

            if (allDone)
                this.CompletePanel();
        }
    }
}
