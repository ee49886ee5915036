/*
 * Map panel for the second moving-in level. It completes once the bottom shelf holds at least one
 * item and every child item is shelved and idle. On completion it hides the map and both shelves,
 * swaps the empty bin object for the full one, and shows the nav button one second later; Start
 * hides that button.
 */
namespace Levels.Moving.In {
    using Levels.Minigames.Shelf;
    using System.Collections;
    using UnityEngine;

    /// <summary>
    /// This is the map panel logic for MovingIn2
    /// </summary>
    [RequireComponent(typeof(ContentNode))]
    public class MovingIn2LevelPanelMap : AbstractMovingLevelItemPanel {

        [Header("Bin")]
        [SerializeField]
        private ShelfMinigame _shelfTop;

        [SerializeField]
        private ShelfMinigame _shelfBottom;

        [Space(5.0f)]
        [SerializeField]
        private ShelfMinigameItem _map;

        [Space(5.0f)]
        [SerializeField]
        private GameObject _binEmpty;

        [SerializeField]
        private GameObject _binFull;

        [Header("Navigation")]
        [SerializeField]
        private NavButton _navButton;

        protected override void Start() {
            base.Start();
            this._navButton.SetStateImmediate(NavButtonState.Hidden);
        }

        /// <summary> <see cref="AbstractMovingLevelItemPanel"/> </summary>
        protected override void CheckComplete() {
            base.CheckComplete();

            // Unlike the other item panels, neither tray nor storage is checked here; only the
            // bottom shelf's count and the shelved state of all child items decide.
            if (this._shelfBottom.ItemCount > 0 && this.AllItemsAreShelved) {
                this.CompletePanel();
            }
        }

        /// <summary> <see cref="AbstractMovingLevelItemPanel"/> </summary>
        protected override void OnPanelComplete() {
            base.OnPanelComplete();
            // This runs inside CompletePanel before the content node is completed, so the map, the
            // shelves and the bin swap are already updated when the node completes.
            this._map.gameObject.SetActive(false);
            this._shelfTop.gameObject.SetActive(false);
            this._shelfBottom.gameObject.SetActive(false);

            this._binEmpty.SetActive(false);
            this._binFull.SetActive(true);
            this.StartCoroutine(this.coroutine_FadeIn());
        }

        /// <summary>
        /// Shows the button only one second after the bin swap; nothing here subscribes to its
        /// click.
        /// </summary>
        private IEnumerator coroutine_FadeIn() {
            yield return this.WaitForSeconds(1f);
            this._navButton.SetState(NavButtonState.Visible);
        }
    }
}
