/*
 * Bathroom panel built around the toothbrush minigame. Starting the panel enables brush input and
 * shows a progress bar one frame later. Every direction change reported by the game counts as a
 * brush. Until the node completes, each frame scrubs the character animation to the touch position
 * and eases the bar toward brushes divided by required brushes. Reaching the required count starts
 * one completion, which hides the bar, disables input and completes the node after 0.5 s.
 */
using Levels.Minigames;
using Levels.Minigames.Toothbrush;
using System.Collections;
using UnityEngine;

namespace Levels.Adulthood3
{
    [RequireComponent(typeof(ContentNode))]
    public class Adulthood3LevelPanelBathroom : AbstractAdulthood3LevelInteractivePanel
    {
        [Tooltip("The amount of direction-changes the player must commit in order to complete this panel")]
        [SerializeField] private int _requiredBrushes = 30;

        [Header("Visuals")]
        [SerializeField] private Animator _florenceAnimator;

        [Header("Game")]
        [SerializeField] private MinigameProgressBar _bar;
        [SerializeField] private ToothbrushMinigame _game;

        private int _totalBrushes;
        private float _currentX;
        private bool _isCompleting;

        protected float _animationTime;


        protected override void Awake()
        {
            base.Awake();

            _game.OnDirectionChange += OnToothbrushInteraction;
        }

        protected override void OnPanelStart()
        {
            base.OnPanelStart();

            // Enable input on the brush.
            _game.ControllerInputEnabled = true;
            // SHow the progress bar.
            StartCoroutine(coroutine_Start());
        }

        protected override void OnNodeComplete()
        {
            base.OnNodeComplete();

            // Disable the input on the brush.
            _game.ControllerInputEnabled = false;
        }

        protected override void Update()
        {
            base.Update();

            if (ContentNodeState == ContentNode.State.Complete)
            {
                return;
            }
            // The animator is paused and scrubbed. Touch x, eased at Time.deltaTime * 20, becomes
            // the clip's normalised time.
            _animationTime = Mathf.Lerp(_animationTime, _game.TouchPosition.x, Time.deltaTime * 20f);
            _florenceAnimator.Play("anim", 0, _animationTime);
            _florenceAnimator.speed = 0f;

            // Update the progress bar.
            float value = (float)_totalBrushes / _requiredBrushes;
            // Example: 12 brushes out of the default 30 gives a target of 0.4.
            if (value != _bar.Value)
            {
                _bar.Value = Mathf.Lerp(_bar.Value, value, LocalDeltaTime * 20f);
            }

            // Assume the user completes the game when they have pressed the minimum required brush count.
            if (_totalBrushes >= _requiredBrushes && !_isCompleting)
            {
                // Update keeps running until the node reports Complete, so this flag makes sure
                // the completion coroutine starts only once.
                _isCompleting = true;
                StartCoroutine(coroutine_Complete());
            }
        }

        private void OnToothbrushInteraction()
        {
            _totalBrushes++;
        }

        private IEnumerator coroutine_Start()
        {
            yield return null;

            _bar.Show();
        }

        private IEnumerator coroutine_Complete()
        {
            _bar.Hide();

            _game.DisableInput();

            yield return WaitForSeconds(0.5f);

            CompleteContentNode();
        }
    }
}
