/*
 * Phone panel that starts the answering minigame when the node starts. Answering the call waits
 * 1.5 s, completes the node and tweens the phone container 2500 units down. It then switches off
 * the GraphicRaycaster above the content container so the panel takes no more pointer input.
 */
using System.Collections;
using Levels.Minigames.PhoneAnswering;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Faded
{
    [RequireComponent(typeof(ContentNode))]
    public class FadedLevelPanelPhone : AbstractFadedLevelInteractivePanel
    {
        [SerializeField]
        private PhoneAnsweringMinigame _phoneGame;

        [SerializeField]
        private Transform _phoneContainer;

        protected override void Awake()
        {
            base.Awake();
            
            // Answering the call is the only path to completing this panel.
            _phoneGame.OnCallAnsweredEvent += OnPhoneAnswered;
        }

        protected override void OnNodeStart()
        {
            base.OnNodeStart();

            // Start the minigame
            _phoneGame.StartPhone();
        }

        #region Events

        private void OnPhoneAnswered()
        {
            StartCoroutine(coroutine_Complete());
        }

        #endregion

        #region Coroutines

        /// <summary>
        /// The node is completed before the slide-out tween starts, so the next node can begin
        /// while the phone moves away.
        /// </summary>
        private IEnumerator coroutine_Complete()
        {
            yield return WaitForSeconds(1.5f);
            
            // Complete content node
            CompleteContentNode();
            
            // Off-screen hide the container
            Vector3 startPosition = _phoneContainer.localPosition;
            // An offset of 2500 units down moves the container off screen.
            Vector3 endPosition = startPosition + new Vector3(0, -2500f, 0);
            StartCoroutine(Easing.tweenPosition_cr(_phoneContainer, true, startPosition, endPosition, 1));
            
            // Disable input
            _contentContainer.GetComponentInParent<GraphicRaycaster>().enabled = false;
        }
        
        #endregion
    }
}
