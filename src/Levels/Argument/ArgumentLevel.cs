/*
 * Drives the argument level's sequence. The intro scroller reveals phase one, and when phase one
 * completes the camera background fades and phase two starts. Phase two's winner then decides how
 * the tram scene's flip puzzle begins. Start wires up completion events from the panels, puzzles
 * and scrollers, and each handler starts the next step, so the order follows the order in which
 * those events fire. _krishWon and _flipPuzzleInteracted carry results between steps, and the FMOD
 * emitters are faded through parameters as gameplay music gives way to the end music and a closing
 * sting.
 */
using UnityEngine;
using PunkAchievements;
using Puzzles.Flip;

namespace Levels.Argument
{
    public class ArgumentLevel : AbstractLevel
    {
        [SerializeField] private ArgumentLevelPanelPhaseOne _phaseOne = null;
        [SerializeField] private ArgumentLevelPanelPhaseTwo _phaseTwo = null;
        [SerializeField] private CameraRegionComponent _tram = null;
        [SerializeField] private FlipPuzzle _flipPuzzle = null;
        [SerializeField] private ArgumentLevelFlipPuzzle _argumentFlipPuzzle = null;
        [SerializeField] private ContentNode _outro = null;
        [SerializeField] private NavButton _endLevelButton = null;

        [SerializeField] private CameraRegionComponent _introCameraRegion = null;
        [SerializeField] private ContentScroller _introScroller = null;
        [SerializeField] private ContentScroller _tramScroller = null;
        [SerializeField] private TouchHint _hintFlip = null;

        [Header("Audio")]
        [SerializeField] private FMODUnity.StudioEventEmitter _bgmGameplay = null;
        [SerializeField] private FMODUnity.StudioEventEmitter _bgmEnd = null;
        [SerializeField] private FMODUnity.StudioEventEmitter _stingEnd = null;

        /// <summary>
        /// Used as the fade-out time, in seconds, for the end music when the flip puzzle fades to
        /// the hug.
        /// </summary>
        private const float SCROLL_THRESHOLD = .2f;

        /// <summary>
        /// Background colour captured in Start; when phase one completes, the camera fades back to
        /// it.
        /// </summary>
        private Color _initialCameraColor;
        private Color _endCameraColor;

        private bool _flipPuzzleScrolled;
        private bool _flipPuzzleInteracted;
        /// <summary>
        /// Set when Krish wins phase two; it decides the flip puzzle's starting side and the hint
        /// delay.
        /// </summary>
        private bool _krishWon;

        protected override void Start()
        {
            base.Start();

            // Sequence.
            _phaseOne.OnPanelCompleteEvent += OnPhase1Complete;
            _phaseTwo.OnPanelCompleteEvent += OnPhase2Complete;

            _argumentFlipPuzzle.OnFadeToHugEvent += OnFlipFadeToHug;
            _argumentFlipPuzzle.OnPuzzleCompleteEvent += OnFlipPuzzleComplete;
            _flipPuzzle.OnPuzzleCompleteEvent += OnFlorenceFlipPuzzleComplete;

            // Content scrolling.
            _introScroller.OnScrolledToEnd += OnPhase1Scrolled;
            _tramScroller.OnScrolledToEnd += OnFlipPuzzleScrolled;

            _introScroller.OnRestedOnEnd += _introScroller.StopImmediate;
            _tramScroller.OnRestedOnEnd += _tramScroller.StopImmediate;

            // Button.
            _endLevelButton.OnClickEvent += OnEndLevelButtonPressed;

            // Initial state
            _initialCameraColor = LevelCamera.Instance.Camera.backgroundColor;
            LevelCamera.Instance.SetDelayed(_introCameraRegion.region);

            // Phase two stays hidden until OnPhase1Complete reactivates it; this deactivation runs
            // one frame after Start rather than at once.
            FrameDelayedCallback(() => _phaseTwo.gameObject.SetActive(false));
        }

        void OnPhase1Scrolled()
        {
            _phaseOne.StartActivity();
            // Intro scrolling is turned off so the camera stays on phase one while that activity
            // runs.
            _introScroller.SetInput(false);
        }

        void OnPhase1Complete()
        {
            StartCoroutine(coroutine_FadeCamera());

            // One second after the camera fade starts, the gameplay music's progress parameter
            // ramps from 0 to 1 over 2 seconds, and phase two is shown and started.
            TimeDelayedCallback(1f, () => {
                TweenValue(0f, 1f, 2f, Easing.Type.Linear, SetGameplayBgmProgress);
                _phaseTwo.gameObject.SetActive(true);
                _phaseTwo.StartActivity();
            });
        }

        void OnPhase2Complete(ArgumentLevelPanelPhaseTwo.Player winner)
        {
            StartCoroutine(coroutine_FadeToTram());

            // Gameplay music volume falls from 1 to 0 over 2 seconds; only when that tween ends is
            // the gameplay music stopped and the end music started.
            TweenValue(1f, 0f, 2f, Easing.Type.Linear, SetGameplayBgmVolume, StartEndBGM);

            if(winner == ArgumentLevelPanelPhaseTwo.Player.Krish)
            {
                _krishWon = true;
                AchievementManager.Instance.SetAchievement(Achievement.ID.Overruled);
            }
        }

        void SetGameplayBgmVolume(float value)
        {
            _bgmGameplay.SetParameter("volume", value);
        }

        void StartEndBGM()
        {
            _bgmGameplay.Stop();
            _bgmEnd.Play();
        }

        void SetGameplayBgmProgress(float value)
        {
            _bgmGameplay.SetParameter("progress", value);
        }

        void OnFlipPuzzleScrolled()
        {
            _tramScroller.SetInput(false);

            // The flip puzzle should remain unchanged if the player already interacted with it.
            if(_flipPuzzleInteracted)
                return;

            // The puzzle opens on Krish's side if Krish won phase two, and on Florence's side
            // otherwise.
            _flipPuzzle.StartPuzzle(_krishWon ? FlipPuzzle.Side.Krish : FlipPuzzle.Side.Florence);

            // Show the flip hint after a certain period of time.
            float fyscTime = (_krishWon) ? 10f : (6f);

            TimeDelayedCallback(fyscTime, () => {
                if(!_flipPuzzle.IsSolved && !_argumentFlipPuzzle.FlorenceFlipped)
                    _hintFlip.Play();
            });
        }

        void OnFlorenceFlipPuzzleComplete(AbstractPuzzle puzzle)
        {
            _hintFlip.Stop();
            // Marking the puzzle as interacted means scrolling back to it later neither restarts
            // it nor schedules another hint.
            _flipPuzzleInteracted = true;
        }

        void OnFlipFadeToHug()
        {
            // The end music fades out over SCROLL_THRESHOLD (0.2 s) and is then stopped, while the
            // end sting starts at once.
            TweenValue(1f, 0f, SCROLL_THRESHOLD, Easing.Type.Linear, SetEndBgmVolume, _bgmEnd.Stop);
            _stingEnd.Play();
        }

        void SetEndBgmVolume(float value)
        {
            _bgmEnd.SetParameter("volume", value);
        }

        void OnFlipPuzzleComplete()
        {
            _outro.StartNode();
            _tramScroller.SetInput(true);
            // Moving the tram scroller's end region to the outro's camera region lets the
            // re-enabled scroll reach the outro.
            _tramScroller.EndRegion = _outro.CameraRegion;
        }

        void OnEndLevelButtonPressed()
        {
            CompleteLevel();
        }

        System.Collections.IEnumerator coroutine_FadeCamera()
        {
            Color fromColor = LevelCamera.Instance.Camera.backgroundColor;

            // The background colour eases from its current value back to the initial colour over
            // one second.
            yield return Easing.TweenValue(0f, 1f, 1f, Easing.Type.ExpoOut, t => {
                LevelCamera.Instance.Camera.backgroundColor = Color.LerpUnclamped(fromColor, _initialCameraColor, t);
            });
        }

        System.Collections.IEnumerator coroutine_FadeToTram()
        {
            // Fade out.
            yield return Easing.TweenValue(0f, 1f, 1f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);

            // Show the tram.
            LevelCamera.Instance.Set(_tram.region);
            // Scrolling and the flip puzzle's content node start while the screen is fully faded
            // out, before it fades back in.
            _tramScroller.SetInput(true);
            _flipPuzzle.ContentNode.StartNode();

            // Fade in.
            yield return Easing.TweenValue(1f, 0f, 1f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
        }
    }
}
