/*
 * Social panel that counts minigame interactions, eases a bar toward count /
 * _requiredInteractions, and finishes the game once the count reaches the requirement. Completion
 * hides the bar after 0.5 s and completes the node 0.5 s later.
 */
using System.Collections;
using Levels.Minigames;
using Levels.Minigames.Social;
using UnityEngine;

namespace Levels.Faded
{
    public class FadedLevelPanelTrainNight : AbstractFadedLevelInteractivePanel
    {
        private const float BAR_LERP_SPEED = 10f;

        [Header("Minigame")]
        [SerializeField]
        private int _requiredInteractions = 6;

        [SerializeField]
        private MinigameProgressBar _bar;

        [SerializeField]
        private SocialMinigame _game;

        private int _interactionCount;

        protected override void Awake()
        {
            base.Awake();

            _game.OnInteractionEvent += OnInteraction;
        }

        protected override void Update()
        {
            base.Update();

            // With 6 required interactions and 2 done, the bar eases toward about 0.33 at a rate
            // of LocalDeltaTime * 10.
            _bar.Value =
                Mathf.Lerp(_bar.Value, (float) _interactionCount / _requiredInteractions, LocalDeltaTime * BAR_LERP_SPEED);
        }

        protected override void OnPanelStart()
        {
            base.OnPanelStart();

            StartCoroutine(coroutine_Start());
        }

        #region Events

        private void OnInteraction()
        {
            _interactionCount++;

            _bar.Pump();

            // Then check for complete condition
            if (_interactionCount >= _requiredInteractions)
            {
                // The check is >=, so any interaction after the requirement is met starts
                // completion again.
                StartCoroutine(coroutine_Complete());
            }
        }

        #endregion

        #region Coroutines

        private IEnumerator coroutine_Start()
        {
            // The bar and game start one frame after the panel starts.
            yield return null;

            _bar.Show();
            _game.StartGame();
        }

        private IEnumerator coroutine_Complete()
        {
            _game.CompleteGame();
            yield return WaitForSeconds(0.5f);
            _bar.Hide();
            yield return WaitForSeconds(0.5f);

            // Then complete
            CompleteContentNode();
        }

        #endregion
    }
}
