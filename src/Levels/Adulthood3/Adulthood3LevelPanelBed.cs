/*
 * Runs the bed panel's food minigame. Each food interaction pumps the progress bar, fires the eat
 * trigger on _florenceAnimator, shrinks the tapped item and adds to a count that Update eases the
 * bar toward. A shadow coroutine started in Start cycles the shadow images for as long as the
 * panel runs. When the game raises its completion event, the game is completed, the bar hidden and
 * the content node completed, with half-second pauses between these steps.
 */
using System.Collections;
using Levels.Minigames;
using Levels.Minigames.Food;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Adulthood3 {
    public class Adulthood3LevelPanelBed : AbstractAdulthood3LevelInteractivePanel {
        private const float BAR_LERP_SPEED = 10f;

        [Header("Game")]
        [SerializeField] private MinigameProgressBar _bar;
        [SerializeField] private FoodMinigame _game;
        [Header("Visuals")]
        [SerializeField] private Animator _florenceAnimator;
        [SerializeField] private Image[] _shadows;

        private int _totalInteractionCount;
        private int _interactionCount;

        protected override void Awake() {
            base.Awake();

            _game.OnCompleteEvent += OnComplete;
            _game.OnFoodInteractionEvent += OnFoodInteraction;
        }

        protected override void Start() {
            base.Start();

            // The bar's denominator: Update divides the interaction count by it, so the bar's
            // target reaches 1 when the count equals this total.
            _totalInteractionCount = _game.TotalInteractionCount;
            StartCoroutine(coroutine_Shadows());
        }

        protected override void Update() {
            base.Update();

            // Each frame the bar covers part of the remaining gap. With 2 of 4 interactions the
            // target is 0.5, and at a LocalDeltaTime of 0.016 the bar closes 16% of the gap per
            // frame.
            _bar.Value = Mathf.Lerp(_bar.Value, (float) _interactionCount / _totalInteractionCount, LocalDeltaTime * BAR_LERP_SPEED);
        }

        protected override void OnPanelStart() {
            base.OnPanelStart();

            StartCoroutine(coroutine_Start());
        }

        private void OnComplete() {
            StartCoroutine(coroutine_Complete());
        }

        private void OnFoodInteraction(FoodMinigameItem item) {
            _bar.Pump();
            _florenceAnimator.SetTrigger("OnEat");
            _interactionCount++;

            // The item shrinks from full size to zero over 0.35 seconds with a BackIn ease.
            Easing.TweenScale(item.transform, Vector3.one, Vector3.zero, 0.35f, Easing.Type.BackIn);
        }

        private IEnumerator coroutine_Shadows() {
            int currentShadow = 0;
            
            while (true) {
                // Random pause of 0.2 to 4 seconds between switches.
                yield return WaitForSeconds(Random.Range(0.2f, 4f));

                foreach (Image c in _shadows) {
                    c.gameObject.SetActive(false);
                }

                // Mathf.Repeat wraps the growing counter. With three shadows, counts 0, 1, 2 and 3
                // pick images 0, 1, 2 and 0, and only the picked image is left active.
                _shadows[(int)Mathf.Repeat(currentShadow, _shadows.Length)].gameObject.SetActive(true);
                currentShadow++;
            }
        }

        private IEnumerator coroutine_Start() {
            // Waits one frame before showing the bar and starting the game.
            yield return null;

            _bar.Show();
            _game.StartGame();
        }

        private IEnumerator coroutine_Complete() {
            _game.CompleteGame();

            yield return WaitForSeconds(0.5f);

            _bar.Hide();

            yield return WaitForSeconds(0.5f);

            CompleteContentNode();
        }
    }
}
