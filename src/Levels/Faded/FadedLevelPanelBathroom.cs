/*
 * Toothbrush panel in which horizontal brushing fills a progress bar. Each interaction adds the
 * size of its normalized horizontal delta to a running total. Update eases the bar toward total /
 * _requiredDeltas. It also scrubs the character animation toward the touch x position. When the
 * total reaches the requirement, one completion coroutine hides the bar, disables the game and
 * completes the node half a second later.
 */
using Levels.Minigames;
using System.Collections;
using Levels.Minigames.Toothbrush;
using UnityEngine;

namespace Levels.Faded
{
    [RequireComponent(typeof(ContentNode))]
    public class FadedLevelPanelBathroom : AbstractFadedLevelInteractivePanel
    {
        [Header("Visuals")]
        [SerializeField]
        private Animator _florenceAnimator;
        
        [Header("Game")]
        [SerializeField]
        [Tooltip("The amount of seconds the player must interact with the toothbrush in order to complete the panel")]
        private float _requiredDeltas = 20f;

        [SerializeField]
        private MinigameProgressBar _bar;

        [SerializeField]
        private ToothbrushMinigame _game;

        public override bool ControllerInputEnabled
        {
            // Controller input is toggled on the panel and the toothbrush game together.
            set => base.ControllerInputEnabled = _game.ControllerInputEnabled = value;
        }

        private float _totalDelta;

        private bool _isCompleting;

        private float _currentX;

        protected float _animationTime;

        protected override void Awake()
        {
            base.Awake();

            // Register callback
            _game.OnInteractionEvent += OnToothbrushInteraction;
        }

        protected override void OnPanelStart()
        {
            base.OnPanelStart();

            // Start coroutines
            StartCoroutine(coroutine_Start());
        }

        protected override void Update()
        {
            base.Update();

            // Lazy return
            if (ContentNodeState == ContentNode.State.Complete)
            {
                return;
            }

            if (_florenceAnimator.isActiveAndEnabled)
            {
                // _animationTime is smoothed toward the touch x position. Playing "anim" at that
                // normalized time with speed 0 holds the pose there instead of letting it play.
                _animationTime = Mathf.Lerp(_animationTime, _game.TouchPosition.x, Time.deltaTime * 20f);

                _florenceAnimator.Play("anim", 0, _animationTime);
                _florenceAnimator.speed = 0f;
            }

            // Update bar
            float t = _totalDelta / _requiredDeltas;
            // The bar eases toward t each frame; at 10 of 20 brushing units it heads toward 0.5.
            if (t != _bar.Value)
            {
                _bar.Value = Mathf.Lerp(_bar.Value, t, LocalDeltaTime * 20f);
            }

            // Check for complete condition
            if (_totalDelta >= _requiredDeltas && !_isCompleting)
            {
                // _isCompleting makes sure the completion coroutine starts only once, even though
                // the total keeps being checked every frame.
                _isCompleting = true;
                StartCoroutine(coroutine_Complete());
            }
        }

        #region Events

        private void OnToothbrushInteraction(Vector2 normalizedDelta)
        {
            // Only horizontal movement counts, in either direction; strokes of +0.3 and -0.3 add
            // 0.6.
            _totalDelta += Mathf.Abs(normalizedDelta.x);
        }

        #endregion

        #region Coroutines

        private IEnumerator coroutine_Start()
        {
            // The bar is shown one frame after the panel starts.
            yield return null;

            _bar.Show();
        }

        private IEnumerator coroutine_Complete()
        {
            // Disable game
            _bar.Hide();
            _game.DisableInput();

            yield return WaitForSeconds(0.5f);

            // Then complete
            CompleteContentNode();
        }

        #endregion
    }
}
