/*
 * Food panel whose bar shows the share of food interactions done. It reads the game's total
 * interaction count in Start. It counts interactions as they arrive and eases the bar toward count
 * / total each frame. Completion comes from the game's own OnCompleteEvent rather than from the
 * count. The game then finishes, the bar hides after 0.5 s, and the node completes 0.5 s later.
 */
using System.Collections;
using Levels.Minigames;
using Levels.Minigames.Food;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Faded
{
    public class FadedLevelPanelDinner : AbstractFadedLevelInteractivePanel
    {
        private const float BAR_LERP_SPEED = 10f;

        [Header("Visual Elements")]
        [SerializeField]
        private MinigameProgressBar _bar;

        [SerializeField]
        private FoodMinigame _game;

        private int _totalInteractionCount;

        private int _interactionCount;

        protected override void Awake()
        {
            base.Awake();

            // Cache references
            _game.OnCompleteEvent += OnComplete;
            _game.OnFoodInteractionEvent += OnFoodInteraction;
        }

        protected override void Start()
        {
            base.Start();

            // The total is read from the game in Start, after Awake has subscribed to its events.
            _totalInteractionCount = _game.TotalInteractionCount;
        }

        protected override void Update()
        {
            base.Update();

            // Update bar
            _bar.Value =
                Mathf.Lerp(_bar.Value, (float) _interactionCount / _totalInteractionCount, LocalDeltaTime * BAR_LERP_SPEED);
        }

        protected override void OnPanelStart()
        {
            base.OnPanelStart();

            // Start coroutine
            StartCoroutine(coroutine_Start());
        }

        #region Events

        private void OnComplete()
        {
            // Completion follows the game's signal; the interaction count only drives the bar.
            StartCoroutine(coroutine_Complete());
        }

        private void OnFoodInteraction(FoodMinigameItem item)
        {
            _bar.Pump();
            _interactionCount++;
        }

        #endregion

        #region Coroutines

        private IEnumerator coroutine_Start()
        {
            yield return null;

            _bar.Show();
            _game.StartGame();
        }

        /// <summary>
        /// Finishes the game, hides the bar and completes the node, with a 0.5 s wait before each
        /// of the last two steps.
        /// </summary>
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
