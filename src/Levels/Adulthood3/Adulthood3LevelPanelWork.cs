/*
 * Runs the work panel's minigame. Each solved selection counts a match and pumps the bar, and
 * reaching _requiredMatches completes the game, hides the bar and completes the content node with
 * half-second pauses. Each raw interaction plays the typing sound and shows the typing overlay for
 * 0.3 seconds, without affecting progress. Update eases the bar toward matches divided by the
 * required count.
 */
using System.Collections;
using Levels.Minigames;
using Levels.Minigames.Work;
using UnityEngine;

namespace Levels.Adulthood3 {
    public class Adulthood3LevelPanelWork : AbstractAdulthood3LevelInteractivePanel {
        private const float BAR_LERP_SPEED = 10f;

        [Header("Game")]
        [SerializeField] private MinigameProgressBar _bar;
        /// <summary>
        /// Default 4, so each match raises the bar's target by 0.25.
        /// </summary>
        [SerializeField] private int _requiredMatches = 4;
        [SerializeField] private WorkMinigame _workGame;
        [Header("Visual Components")]
        [SerializeField] private CanvasGroup _typingCanvasGroup;
        [Header("Audio")]
        [SerializeField] private FMODUnity.StudioEventEmitter _sfxTyping;

        private int _matches;

        protected override void Awake() {
            base.Awake();

            _workGame.OnSelectionSolved += OnSelectionSolved;
            _workGame.OnInteractionEvent += OnInteraction;

            // The typing overlay stays hidden until an interaction flashes it.
            _typingCanvasGroup.alpha = 0;
        }

        private void OnInteraction() {
            _sfxTyping.Play();

            _typingCanvasGroup.alpha = 1;
            TimeDelayedCallback(0.3f, () => _typingCanvasGroup.alpha = 0);
        }

        protected override void Update() {
            base.Update();

            _bar.Value = Mathf.Lerp(_bar.Value, (float) _matches / _requiredMatches, LocalDeltaTime * BAR_LERP_SPEED);
        }

        protected override void OnPanelStart() {
            base.OnPanelStart();

            StartCoroutine(coroutine_Start());
        }

        private void OnSelectionSolved() {
            _matches++;
            _bar.Pump();
            
            if (_matches >= _requiredMatches) {
                StartCoroutine(coroutine_Complete());
            }
        }

        private IEnumerator coroutine_Start() {
            yield return null;

            _bar.Show();
            _workGame.StartGame();
        }

        private IEnumerator coroutine_Complete() {
            _workGame.CompleteGame();

            yield return WaitForSeconds(0.5f);

            _bar.Hide();

            yield return WaitForSeconds(0.5f);

            CompleteContentNode();
        }
    }
}
