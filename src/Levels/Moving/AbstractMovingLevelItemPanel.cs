/*
 * Base for shelf-sorting panels in the moving levels. When its content node starts, it sets up the
 * scene's tray with this panel's settings. Each frame after a one-second grace period, it asks the
 * subclass through CheckComplete whether the panel is done. Subclasses call CompletePanel, which
 * acts once: it notifies the tray and every child shelf, runs the OnPanelComplete hook, and last
 * completes the content node.
 */
namespace Levels.Moving {
    using Levels.Minigames.Shelf;
    using UnityEngine;

    /// <summary>
    /// This is the parent shelf panel for the move levels
    /// </summary>
    public abstract class AbstractMovingLevelItemPanel : AbstractMovingLevelPanel {

        /// <summary>
        /// Seconds that must pass after OnPanelStart before CheckComplete is polled; a panel
        /// started at t=10 is first checked on a frame with Time.time of 11 or more.
        /// </summary>
        private const float MIN_COMPLETE_TIME = 1.0f;

        [Header("Tray")]
        [SerializeField]
        private bool _showTray = true;

        [SerializeField]
        private int _traySlots = 2;

        [SerializeField]
        private bool _showStorage = true;

        [SerializeField]
        private ShelfMinigameItem[] _trayedItems;

        /// <summary>
        /// Found scene-wide in Awake rather than among this panel's children; each OnPanelStart
        /// reconfigures it with this panel's serialized tray settings.
        /// </summary>
        protected ShelfMinigameTray _tray;

        protected ShelfMinigame[] _childShelves;
        protected ShelfMinigameItem[] _childItems;

        protected bool _isComplete;

        private float _startTime;

        /// <summary>
        /// Check if items are all completely shelved
        /// </summary>
        public bool AllItemsAreShelved {
            get {
                // Any child item that is not both shelved and idle makes this false. A panel with
                // no child items counts as all shelved.
                foreach (var item in this._childItems) {
                    if (!item.IsShelvedAndIdle) {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// <see cref="MonoBehaviour"/>
        /// </summary>
        protected override void Awake() {
            this._tray = FindObjectOfType<ShelfMinigameTray>();
            base.Awake();
            // float.MaxValue keeps Time.time minus _startTime negative, so the grace-period test
            // holds off checks until OnPanelStart records a real time.
            this._startTime = float.MaxValue;
            // Passing true includes inactive children, so shelves and items hidden at Awake still
            // receive OnComplete and still count in AllItemsAreShelved.
            this._childShelves = this.GetComponentsInChildren<ShelfMinigame>(true);
            this._childItems = this.GetComponentsInChildren<ShelfMinigameItem>(true);
        }

        /// <summary>
        /// <see cref="MonoBehaviour"/>
        /// </summary>
        protected override void Update() {
            base.Update();

            // The guards run in order: not started, already complete, then still inside the grace
            // period. The subclass is asked only after all three pass.
            if (!this._isStarted) {
                return;
            }

            if (this._isComplete) {
                return;
            }

            if (Time.time - this._startTime < MIN_COMPLETE_TIME) {
                return;
            }

            this.CheckComplete();
        }

        /// <summary>
        /// Check if panel is finished
        /// </summary>
        protected virtual void CheckComplete() {
        }

        /// <summary>
        /// <see cref="AbstractMovingLevelPanel"/>
        /// </summary>
        protected override void OnPanelStart() {
            base.OnPanelStart();
            this._startTime = Time.time;
            this._tray.Setup(this._showTray, this._showStorage, this._traySlots, this._trayedItems);
        }

        /// <summary>
        /// Complete panel
        /// </summary>
        protected void CompletePanel() {
            // A second call does nothing, so the tray, the shelves and the content node are each
            // notified only once.
            if (this._isComplete) {
                return;
            }

            this._isComplete = true;
            this._tray.OnComplete();

            foreach (var shelf in this._childShelves) {
                shelf.OnComplete();
            }

            // The subclass hook runs before the node is completed, so its scene changes are
            // already made when the node's completion goes out.
            this.OnPanelComplete();
            this._contentNode.CompleteNode();
        }

        /// <summary>
        /// Called when panel completes
        /// </summary>
        protected virtual void OnPanelComplete() {
        }
    }
}
