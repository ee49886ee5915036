/*
 * Runs the tram panel's social minigame. It counts interactions until _requiredInteractions is
 * reached, then completes the game, hides the bar and completes the content node with half-second
 * pauses. Update eases the bar toward the count divided by the required number. From Awake onward
 * a coroutine scrolls the blurred background texture horizontally.
 */
using System.Collections;
using Levels.Minigames;
using Levels.Minigames.Social;
using RektTransform;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Adulthood3 {
    [RequireComponent(typeof(ContentNode))]
    public class Adulthood3LevelPanelTrain : AbstractAdulthood3LevelInteractivePanel {
        private const float BAR_LERP_SPEED = 10f;

        [Header("Minigame")]
        [SerializeField] private MinigameProgressBar _bar;
        /// <summary>
        /// Default 6, so each interaction adds about 0.167 to the bar's target.
        /// </summary>
        [SerializeField] private int _requiredInteractions = 6;
        [SerializeField] private SocialMinigame _game;
        [Header("Tram Visuals")]
        [SerializeField] private RawImage _backgroundBlur;

        private SwayGroup[] _swayObjects;
        private int _interactionCount;

        protected override void Awake() {
            base.Awake();

            _game.OnInteractionEvent += OnInteraction;

            StartCoroutine(coroutine_TramAnimation());
        }

        protected override void Update() {
            base.Update();

            _bar.Value = Mathf.Lerp(_bar.Value, (float) _interactionCount / _requiredInteractions, LocalDeltaTime * BAR_LERP_SPEED);
        }

        protected override void OnPanelStart() {
            base.OnPanelStart();

            StartCoroutine(coroutine_Start());
        }

        private void OnInteraction() {
            _interactionCount++;
            _bar.Pump();

            if (_interactionCount >= _requiredInteractions) {
                StartCoroutine(coroutine_Complete());
            }
        }

        private IEnumerator coroutine_Start() {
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

        /// <summary>
        /// Advances the uvRect's x by 2 per unit of LocalDeltaTime and wraps it into [0, 1), so one
        /// cycle takes half a unit. For example, x at 0.9 plus 0.2 becomes 1.1 and wraps to 0.1.
        /// The loop ends once _backgroundBlur compares equal to null, as a destroyed Unity object
        /// does.
        /// </summary>
        private IEnumerator coroutine_TramAnimation() {
            float x = 0;

            while (_backgroundBlur != null) {
                x += 2f * LocalDeltaTime;
                x = Mathf.Repeat(x, 1);

                Rect r = new Rect(x, 0, 1, 1);
                _backgroundBlur.uvRect = r;

                yield return null;
            }
        }

        private class SwayGroup {
            private RectTransform _transform;
            private Vector2 _startAnchoredPosition;

            public SwayGroup(RectTransform transform) {
                _transform = transform;
                _startAnchoredPosition = transform.anchoredPosition;
            }
        }
    }
}
