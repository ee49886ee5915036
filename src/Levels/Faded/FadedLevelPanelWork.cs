/*
 * Work panel in which each solved selection counts as a match and fills the bar. Every interaction
 * switches the typing effect on for 0.3 s. Reaching _requiredMatches finishes the game, hides the
 * bar after 0.5 s and completes the node 0.5 s later.
 */
using System.Collections;
using Levels.Minigames;
using Levels.Minigames.Work;
using UnityEngine;

namespace Levels.Faded
{
    public class FadedLevelPanelWork : AbstractFadedLevelInteractivePanel
    {
        private const float BAR_LERP_SPEED = 10f;

        [Header("Visual Components")]
        [SerializeField]
        private Boiler _typingBoiler;

        [Header("Game")]
        [SerializeField]
        private MinigameProgressBar _bar;

        /// <summary>
        /// Matches needed to finish; the bar target is _matches / _requiredMatches.
        /// </summary>
        [SerializeField]
        private int _requiredMatches = 4;

        [SerializeField]
        private WorkMinigame _workGame;

        private int _matches;

        public override bool ControllerInputEnabled
        {
            // Controller input is toggled on the panel and the work game together.
            set => base.ControllerInputEnabled = _workGame.ControllerInputEnabled = value;
        }

        protected override void Awake()
        {
            base.Awake();

            _workGame.OnSelectionSolved += OnSelectionSolved;
            _workGame.OnInteractionEvent += OnInteraction;

            // The typing effect is off until the first interaction.
            _typingBoiler.enabled = false;
        }

        private void OnInteraction()
        {
            _typingBoiler.enabled = true;
            // Each interaction schedules its own switch-off 0.3 s later.
            TimeDelayedCallback(0.3f, () => { _typingBoiler.enabled = false; });
        }

        protected override void Update()
        {
            base.Update();

            // Update bar
            _bar.Value = Mathf.Lerp(_bar.Value, (float) _matches / _requiredMatches, LocalDeltaTime * BAR_LERP_SPEED);
        }

        protected override void OnPanelStart()
        {
            base.OnPanelStart();

            StartCoroutine(coroutine_Start());
        }

        #region Events

        private void OnSelectionSolved()
        {
            _matches++;
            _bar.Pump();

            // Check for complete condition
            if (_matches >= _requiredMatches)
            {
                // The check is >=, so each solve at or past the requirement starts the completion
                // coroutine.
                StartCoroutine(coroutine_Complete());
            }
        }

        #endregion

        #region Coroutines

        private IEnumerator coroutine_Start()
        {
            yield return null;

            // Start minigame
            _bar.Show();
            _workGame.StartGame();
        }

        private IEnumerator coroutine_Complete()
        {
            // Complete minigame
            _workGame.CompleteGame();

            yield return WaitForSeconds(0.5f);
            _bar.Hide();
            yield return WaitForSeconds(0.5f);

            // Then complete
            CompleteContentNode();
        }

        #endregion
    }
}
