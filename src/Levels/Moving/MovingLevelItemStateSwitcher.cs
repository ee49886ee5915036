namespace Levels.Moving {
    using Levels.Minigames.Grid;
    using UnityEngine;

    /// <summary>
    /// This is just a componenet used to swap states in the move out 2 level
    /// </summary>
    [RequireComponent(typeof(GridMinigameItem))]
    public class MovingLevelItemStateSwitcher : AbstractMonoBehaviour {

        [SerializeField]
        private GameObject _placed;

        [SerializeField]
        private GameObject _other;

        private bool _isPlaced;

        //Components
        private GridMinigameItem _item;

        /// <summary>
        /// <see cref="MonoBehaviour"/>
        /// </summary>
        protected override void Awake() {
            base.Awake();
            this._item = this.GetComponent<GridMinigameItem>();
            this.UpdateState();
        }

        /// <summary>
        /// <see cref="MonoBehaviour"/>
        /// </summary>
        protected override void Update() {
            base.Update();
            var previous = this._isPlaced;
            this._isPlaced = false;

            if (this._item.IsPlaced && !this._item.IsStorred && !this._item.IsTrayed && !this._item.IsBeingTouched) {
                this._isPlaced = true;
            }

            if (previous != this._isPlaced) {
                this.UpdateState();
            }
        }

        /// <summary>
        /// Change the state of the item
        /// </summary>
        private void UpdateState() {
            this._other.SetActive(!this._isPlaced);
            this._placed.SetActive(this._isPlaced);
        }
    }
}
