/*
 * Runs the mom panel's talking minigame. It counts interactions until _requiredInteractions is
 * reached, then completes the game, hides the bar and completes the content node. Each interaction
 * pumps the bar and shows _florenceMouth for 0.4 seconds. Awake makes the fader opaque and Start
 * sets the ambience volume to zero; the transition registered under "phone" on the level's content
 * sequence reverses both over one second. Update eases the bar toward interactions divided by the
 * required count.
 */
using System;
using System.Collections;
using Levels.Minigames;
using Levels.Minigames.MomTalking;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.Adulthood3 {
    public class Adulthood3LevelPanelMom : AbstractAdulthood3LevelInteractivePanel {
        public const string KEY_FORMAT = "minigame/mom/first/";

        private const float BAR_LERP_SPEED = 10f;

        [Header("Game")]
        [SerializeField] private MinigameProgressBar _bar;
        [SerializeField] private MomTalkingMinigame _game;
        [Comment("Loc key: minigame/mom/first/{?}")]
        [SerializeField] private KeyOverride[] _momOptionOverrides;
        /// <summary>
        /// Default 4, so each interaction adds 0.25 to the bar's target.
        /// </summary>
        [SerializeField] private int _requiredInteractions = 4;
        [Header("Visual Components")]
        [SerializeField] private CanvasGroup _florenceMouth;
        [SerializeField] private Image _fader;

        private int _interactions;

        [Serializable] public class KeyOverride {
            public string firstOption;
            public string secondOption;
        }

        protected override void Awake() {
            base.Awake();

            _game.OnInteractionEvent += OnInteraction;

            // The mouth stays hidden until an interaction flashes it.
            _florenceMouth.alpha = 0;

            Level.ContentSequence.SetCustomOverride("phone", HandleTransitionHandler);

            _fader.color = _fader.color.ToOpaque();
        }

        protected override void Start() {
            base.Start();

            _ambience.SetParameter(VOLUME_PROPERTY, 0f);
        }

        protected override void Update() {
            base.Update();

            _bar.Value = Mathf.Lerp(_bar.Value, (float) _interactions / _requiredInteractions, LocalDeltaTime * BAR_LERP_SPEED);
        }

        protected override void OnPanelStart() {
            base.OnPanelStart();

            StartCoroutine(coroutine_Start());
        }

        private void OnInteraction() {
            _interactions++;
            _bar.Pump();

            _florenceMouth.alpha = 1;
            TimeDelayedCallback(0.4f, () => _florenceMouth.alpha = 0);

            if (_interactions >= _requiredInteractions) {
                StartCoroutine(coroutine_Complete());
            }
        }

        private IEnumerator coroutine_Start() {
            // Half-second delay after the panel starts before the bar appears and the game begins.
            yield return WaitForSeconds(0.5f);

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
        /// Drives the "phone" transition on Time.time for one second. It reports progress from 0 to
        /// 1 to updateCallback while fading the fader out and raising the ambience volume. At 0.25
        /// s the progress is 0.25, the fader alpha 0.75 and the volume 0.25.
        /// </summary>
        private IEnumerator HandleTransitionHandler(ContentNode from, ContentNode to, Action<float> updateCallback) {
            var startTime = Time.time;
            var endTime = startTime + 1f;

	        while (Time.time < endTime) {
	            var percentage = Mathf.InverseLerp(startTime, endTime, Time.time);
	            updateCallback.Invoke(percentage);

	            _fader.color = _fader.color.ToAlpha(1 - percentage);
	            _ambience.SetParameter(VOLUME_PROPERTY, percentage);
	            yield return null;
	        }

	        // The loop's last frame can end with progress below 1, so the transparent fader and
	        // full volume are set explicitly.
	        _fader.color = _fader.color.ToTransparent();
	        _ambience.SetParameter(VOLUME_PROPERTY, 1f);
	    }
	}
}
