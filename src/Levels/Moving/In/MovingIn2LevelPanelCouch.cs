/*
 * Couch panel with no sorting task. Its nav button is hidden at Start and set visible one second
 * after the panel starts. Its click handler is subscribed only then, so a click before that point
 * does not complete the node.
 */
namespace Levels.Moving.In {
    using UnityEngine;
    using UnityEngine.Events;
    using System.Collections;

    [RequireComponent(typeof(ContentNode))]
    public class MovingIn2LevelPanelCouch : AbstractMovingLevelPanel {
        [SerializeField]
        private NavButton _navButton;

        protected override void Start() {
            base.Start();
            this._navButton.SetStateImmediate(NavButtonState.Hidden);
        }

        protected override void OnPanelStart() {
            base.OnPanelStart();
            this.StartCoroutine(this.coroutine_FadeIn());
        }

        private void OnNavButtonClicked() {
            this._contentNode.CompleteNode();
        }

        /// <summary>
        /// Yields for one second through the base class's wait helper, then shows the button and
        /// attaches the click handler.
        /// </summary>
        private IEnumerator coroutine_FadeIn() {
            yield return this.WaitForSeconds(1f);
            this._navButton.SetState(NavButtonState.Visible);
            this._navButton.OnClickEvent += this.OnNavButtonClicked;
        }
    }
}
