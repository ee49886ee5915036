/*
 * Runs a move-on level. At start it subscribes to the transition events of every node in the
 * content sequence, so each transition's destination panel hears when the transition starts and
 * when it passes halfway. When the window panel reports completion, the loader fade-out is set to
 * 3 seconds and the level completes.
 */
namespace Levels.MoveOn {
    using Renmelor.CSM;
    using UnityEngine;

    public class MoveOnLevel : AbstractLevel {

        [SerializeField]
        private ContentSequence _contentSequence;
        [SerializeField]
        private MoveOnLevelPanelWindow _windowPanel;

        protected override void Start() {
            base.Start();
            this._windowPanel.OnPanelCompleteEvent += this.OnLevelComplete;

            foreach (var nodeProperties in this._contentSequence.Nodes) {
                nodeProperties.ToNext.OnUpdateEvent.AddListener(this.OnNodeTransitionUpdate);
                nodeProperties.ToNext.OnStartEvent.AddListener(this.OnNodeTransitionStart);
            }
        }

        private void OnLevelComplete() {
            RenmelorLoadingScreen.OverrideLoaderFadeOutTime = true;
            RenmelorLoadingScreen.LoaderFadeOutTime = 3.0f;
            this.CompleteLevel();
        }

        private void OnNodeTransitionStart(TransitionEventInfo transitionInfo) {
            transitionInfo.to.GetComponent<AbstractMoveOnLevelPanel>().OnTransitionStart();
        }

        private void OnNodeTransitionUpdate(TransitionEventInfo transitionInfo) {
            // This test runs on every update event, so each update at or past 0.5 calls
            // OnTransitionMidpoint again, not just the first one.
            if (transitionInfo.t >= 0.5f) {
                transitionInfo.to.GetComponent<AbstractMoveOnLevelPanel>().OnTransitionMidpoint();
            }
        }
    }
}
