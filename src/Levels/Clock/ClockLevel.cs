/*
 * Runs a clock-dial level. StartPuzzle binds the scene animation to the timeline puzzle and points
 * the dial controller at it, after which Update copies the animation's music progress into the
 * background music's "Dial" parameter. Puzzle completion shows the end button and completes the
 * level. After a wait, a hint appears if the dial hasn't built up one full turn of progress, and
 * it hides once it has.
 */
using FMODUnity;
using Puzzles.Timeline;
using System.Collections;
using UnityEngine;

namespace Levels.Clock
{
    public class ClockLevel : AbstractLevel
    {
        /// <summary>
        /// The number of full 360-degree dial turns that carry the puzzle from start to end; passed
        /// to the dial in StartPuzzle.
        /// </summary>
        [SerializeField] private float _sceneRotations = 120f;

        private const string EVENT_PROPERTY_NAME = "Dial";

        #region Inspector

        [Header("UI")]
        [SerializeField] private ClockLevelTimelineController _clock = default;
        [SerializeField] private NavButton _endButton = default;

        [Header("Timeline Puzzle")]
        [SerializeField] private TimelinePuzzle _scenePuzzle = default;

        [Header("Audio")]
        [SerializeField] private StudioEventEmitter _backgroundMusic = default;

        #endregion

        #region Member variables

        private LevelUITip _hint = default;

        private ClockLevelSceneAnimation _sceneAnimation = default;

        #endregion

        #region Implemented methods

        protected override void Awake()
        {
            base.Awake();
            StartCoroutine(loadTimelineScene_cr());
            StartCoroutine(hint_cr());
        }

        protected override void Start()
        {
            base.Start();

            _endButton.SetStateImmediate(NavButtonState.Hidden);
            _endButton.OnClickEvent += OnEndButtonPressed;
        }

        private void OnEndButtonPressed()
        {
        }

        protected override void Update()
        {
            base.Update();

            // No music parameter is written until StartPuzzle has found the scene animation.
            if (_sceneAnimation == null)
                return;

            _backgroundMusic.SetParameter(EVENT_PROPERTY_NAME, _sceneAnimation.MusicProgress);
        }

        /// <summary>
        /// Initialises the animation and resets the dial's target before subscribing to completion.
        /// </summary>
        private void StartPuzzle()
        {
            _sceneAnimation = FindObjectOfType<ClockLevelSceneAnimation>();
            _sceneAnimation.Init(_scenePuzzle);

            _clock.SetPuzzleTarget(_scenePuzzle, _sceneRotations);

            _scenePuzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
        }
        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            _endButton.SetState(NavButtonState.Visible);

            CompleteLevel();
        }
        #endregion

        #region Coroutines

        IEnumerator loadTimelineScene_cr()
        {
            yield return null;
        }

        IEnumerator hint_cr()
        {
            yield return WaitForSeconds(10);

            // 360 is one full turn of the dial's clamped progress, in degrees.
            if (_clock.TotalProgress < 360)
                _hint = LevelUI.Instance.TipManager.CreateTip("Turn Clock", TextAnchor.LowerCenter);

            while (_clock.TotalProgress < 360)
            {
                yield return null;
            }

            
            // Hide is called only if a tip was created.
            if (_hint != null)
                _hint.Hide();
        }

        #endregion
    }
}
