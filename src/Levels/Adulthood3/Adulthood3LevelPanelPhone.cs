/*
 * Starts the phone answering minigame when its content node starts. Once a call is answered it
 * waits 1.5 seconds and completes the node. It then slides the phone container 2500 units down
 * over one second and turns off the GraphicRaycaster above the content container, so that UI stops
 * receiving pointer raycasts.
 */
using System.Collections;
using Levels.Minigames.PhoneAnswering;
using RektTransform;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Adulthood3 {
    [RequireComponent(typeof(ContentNode))]
    public class Adulthood3LevelPanelPhone : AbstractAdulthood3LevelInteractivePanel {
        [SerializeField] private PhoneAnsweringMinigame _phoneGame;
        [SerializeField] private Transform _phoneContainer;

        protected override void Awake() {
            base.Awake();

            _phoneGame.OnCallAnsweredEvent += OnPhoneAnswered;
        }

        protected override void OnNodeStart() {
            base.OnNodeStart();
            
            _phoneGame.StartPhone();
        }

        private void OnPhoneAnswered() {
            StartCoroutine(coroutine_Complete());
        }

        private IEnumerator coroutine_Complete() {
            yield return WaitForSeconds(1.5f);

            CompleteContentNode();

            var startPosition = _phoneContainer.localPosition;
            var endPosition = startPosition + new Vector3(0, -2500, 0);
            StartCoroutine(Easing.tweenPosition_cr(_phoneContainer, true, startPosition, endPosition, 1, Easing.Type.QuadIn));

            // GetComponentInParent finds the first raycaster on the container or its ancestors,
            // and only that one is disabled.
            _contentContainer.GetComponentInParent<GraphicRaycaster>().enabled = false;
        }
    }
}
