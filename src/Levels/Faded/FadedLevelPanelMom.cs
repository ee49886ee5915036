/*
 * Conversation panel in which each interaction with the talking minigame fills a bar and flashes
 * the character's mouth. Reaching _requiredInteractions finishes the game and completes the node.
 * One step before the end, a chosen dialogue key is forced if it has not yet been shown. The panel
 * replaces the "phone" transition with a one-second coroutine. It fades out the panel's fader and
 * raises the ambience volume from the muted level set in Start.
 */
using System.Collections;
using Levels.Minigames;
using Levels.Minigames.MomTalking;
using UnityEngine;

namespace Levels.Faded
{
    public class FadedLevelPanelMom : AbstractFadedLevelInteractivePanel
    {
        protected const string VOLUME_PROPERTY = "volume";

        /// <summary>
        /// Prefix joined to _importantKey to form the full key the minigame counts and forces.
        /// </summary>
        public const string KEY_FORMAT = "minigame/mom/second/";

        private const float BAR_LERP_SPEED = 10f;

        [Header("Visual Components")]
        [SerializeField]
        private MinigameProgressBar _bar;

        [SerializeField]
        private MomTalkingMinigame _game;

        [SerializeField]
        private CanvasGroup _fader;

        [SerializeField]
        private CanvasGroup _florenceMouth;
        
        [Comment("Loc key: minigame/mom/second/{?}")]
        [SerializeField]
        [Tooltip("Ensure this choice is displayed at least once in the minigame")]
        private string _importantKey;

        [Header("Audio")]
        [SerializeField]
        private FMODUnity.StudioEventEmitter _sfxAmbience;
        
        [Header("Puzzle")]
        [SerializeField]
        private int _requiredInteractions = 4;

        /// <summary>
        /// Interaction count, compared with _requiredInteractions for both the bar and completion.
        /// </summary>
        private int _interactions;

        protected override void Awake()
        {
            base.Awake();

            _game.OnInteractionEvent += OnInteraction;

            // The mouth starts hidden and the fader starts opaque; the phone transition is what
            // clears the fader.
            _florenceMouth.alpha = 0f;

            // Override next node
            Level.ContentSequence.SetCustomOverride("phone", HandleTransitionHandler);
            _fader.alpha = 1f;
        }

        protected override void Start()
        {
            base.Start();

            // Ambience is muted at first and only raised while the "phone" transition runs.
            _sfxAmbience.SetParameter(VOLUME_PROPERTY, 0f);
        }

        protected override void Update()
        {
            base.Update();

            _bar.Value =
                Mathf.Lerp(_bar.Value, (float) _interactions / _requiredInteractions, LocalDeltaTime * BAR_LERP_SPEED);
        }

        protected override void OnPanelStart()
        {
            base.OnPanelStart();

            StartCoroutine(coroutine_Start());
        }

        #region Events

        private void OnInteraction()
        {
            _interactions++;

            _bar.Pump();

            // Then check for complete condition
            if (_interactions >= _requiredInteractions)
            {
                StartCoroutine(coroutine_Complete());
            }

            // Check for important key
            if (_interactions == _requiredInteractions - 1 && _game.GetKeyDisplayCount(KEY_FORMAT + _importantKey) == 0)
            {
                // On the second-to-last interaction (3 of 4 by default) the important key is
                // forced if it has not yet been displayed, so it appears before the last
                // interaction completes the game.
                _game.ForceKey(KEY_FORMAT + _importantKey);
            }

            // Show florence's mouth
            _florenceMouth.alpha = 1f;
            // The mouth shows for 0.4 s per interaction.
            TimeDelayedCallback(0.4f, () => { _florenceMouth.alpha = 0f; });
        }

        #endregion

        #region Coroutines

        private IEnumerator coroutine_Start()
        {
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

        /// <summary>
        /// Over one second, t goes from 0 to 1 and is passed on. The fader alpha is 1 - t and the
        /// ambience volume is t; at 0.25 s the fader is 0.75 and the volume 0.25. Final values are
        /// set after the loop, because the last frame ends with t below 1.
        /// </summary>
        private IEnumerator HandleTransitionHandler(ContentNode from, ContentNode to, System.Action<float> updateCallback)
        {
            float startTime = Time.time;
            float endTime = startTime + 1f;

            while (Time.time < endTime)
            {
                // Get our normalized t
                float t = Mathf.InverseLerp(startTime, endTime, Time.time);

                // Then update
                updateCallback.Invoke(t);

                // Update effects
                _fader.alpha = 1f - t;
                _sfxAmbience.SetParameter(VOLUME_PROPERTY, t);
                
                yield return null;
            }

            _fader.alpha = 0f;
            _sfxAmbience.SetParameter(VOLUME_PROPERTY, 1f);
        }
        #endregion
    }
}
