namespace Levels.Moving {
    using Levels.Minigames.Shelf;
    using UnityEngine;

    /// <summary>
    /// This is a standard parent class for individual shelf items needed for the shelf
    /// </summary>
    [RequireComponent(typeof(ShelfMinigameItem))]
    public class MovingLevelItemToothbrush : AbstractMonoBehaviour {

        [SerializeField]
        private GameObject _unshelved;

        [SerializeField]
        private GameObject _shelved;

        private bool _placed;

        //Components
        private ShelfMinigameItem _item;
        private SpriteRenderer[] _renderers;

        /// <summary>
        /// <see cref="MonoBehaviour"/>
        /// </summary>
        protected override void Awake() {
            base.Awake();
            this._item = this.GetComponent<ShelfMinigameItem>();
            this._item.OnSortingOrderChangeEvent += this.OnSortingOrderChanged;
            this._renderers = base.gameObject.GetComponentsInChildren<SpriteRenderer>();
            this.UpdateShelved();
        }

        /// <summary>
        /// Called when sprite sorting order changes
        /// </summary>
        /// <param name="sortingOrder">Sorting order</param>
        private void OnSortingOrderChanged(int sortingOrder) {
            foreach (var renderer in this._renderers) {
                renderer.sortingOrder = sortingOrder;
            }
        }

        /// <summary>
        /// <see cref="MonoBehaviour"/>
        /// </summary>
        protected override void Update() {
            base.Update();

            var last = this._placed;
            this._placed = this._item.ShelfOrPreviewID == "bathroom";

            if (last != this._placed) {
                this.UpdateShelved();
            }
        }

        /// <summary>
        /// Update the state of the item
        /// </summary>
        private void UpdateShelved() {
            this._shelved.SetActive(this._placed);
            this._unshelved.SetActive(!this._placed);
        }
    }
}
