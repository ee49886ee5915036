/*
 * Drives the second moving-in level through events wired in Start. When the final panel's node
 * completes, the tray is reset to show storage only. When the outro node starts, strip scrolling
 * is enabled and the tray object is deactivated. Pressing the nav button completes the level.
 */
namespace Levels.Moving.In {
    using Levels.Minigames.Shelf;
    using Unity.Collections.LowLevel.Unsafe;
    using UnityEngine;
using UnityEngine.Audio;

    /// <summary>
    /// This is the logic for the moving in second level
    /// </summary>
    public class MovingIn2Level : AbstractLevel {

        [Header("Panels")]
        [SerializeField]
        private ContentNode _finalPanel;

        [Header("Tray")]
        [SerializeField]
        private ShelfMinigameTray _tray;

        [Header("Outro")]
        [SerializeField]
        private ContentNode _outro;

        [SerializeField]
        private StripScroller _stripScroller;

        [SerializeField]
        private NavButton _navButton;

        protected override void Start() {
            base.Start();
            this._navButton.OnClickEvent += this.OnEndButtonPressed;
            this._outro.OnStartEvent += this.OnOutroStart;
            this._finalPanel.OnCompleteEvent += this.OnFinalPanelComplete;
        }

        private void OnFinalPanelComplete() {
            // Arguments follow the Setup order the item panels use: tray hidden, storage shown,
            // zero tray slots, with no trayed items passed.
            this._tray.Setup(false, true, 0);
        }

        /// <summary>
        /// Called when move3 outro begins
        /// </summary>
        private void OnOutroStart() {
            this._stripScroller.EnableScrolling();
            // The whole tray object is deactivated here, not just reconfigured, so it stays hidden
            // through the outro.
            this._tray.gameObject.SetActive(false);
        }

        private void OnEndButtonPressed() {
            this.CompleteLevel();
        }
    }
}
