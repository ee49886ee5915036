/*
 * Chains the stages of a level through completion events. When the content scroller reaches the
 * end, phase one starts and scroll input is locked. Completing phase one activates phase two and
 * raises the gameplay music's progress parameter over 4 s. Completing phase two fades the gameplay
 * music out, switches to end music and fades to the first midtro node. That node fades to the
 * second, and the second fades to the jigsaw puzzle with an orthographic camera and a new clear
 * colour. Completing the puzzle reveals the end button one second later, and pressing it completes
 * the level.
 */
using System.Collections;
using UnityEngine;
using Puzzles.Jigsaw;

namespace Levels.Fight
{
    public class FightLevel : AbstractLevel
    {
        [SerializeField]
        private ContentScroller _scroller;
        [SerializeField]
        private FightLevelPanelPhaseOne _phaseOne;
        [SerializeField]
        private FightLevelPanelPhaseTwo _phaseTwo;
        [SerializeField]
        private ContentNode _midtroFlorence;
        [SerializeField]
        private ContentNode _midtroKrish;
        [SerializeField]
        private FightLevelCompoundPuzzle _jigsawPuzzle;
        [SerializeField]
        private NavButton _endLevelButton;
        [SerializeField]
        private CameraRegionComponent _introCameraRegion;

        [Header("Audio")]
        [SerializeField]
        private FMODUnity.StudioEventEmitter _bgmGameplay;
        [SerializeField]
        private FMODUnity.StudioEventEmitter _bgmEnd;

        protected override void Start()
        {
            base.Start();

            _scroller.OnScrolledToEnd += OnNodeScrolled;
            // Once the scroller comes to rest at the end, it is stopped immediately.
            _scroller.OnRestedOnEnd += _scroller.StopImmediate;

            _endLevelButton.OnClickEvent += OnEndLevelButtonPressed;

            _phaseOne.OnPanelCompleteEvent += OnPhaseOneComplete;
            _phaseTwo.OnPanelCompleteEvent += OnPhaseTwoComplete;
            _midtroFlorence.OnCompleteEvent += OnMidtroFlorenceComplete;
            _midtroKrish.OnCompleteEvent += OnMidtroKrishComplete;

            _jigsawPuzzle.OnPuzzleCompleteEvent += OnJigsawPuzzleComplete;

            LevelCamera.Instance.SetDelayed(_introCameraRegion.region);

            // Phase two is kept active for the first frame and deactivated one frame after Start,
            // not at once.
            FrameDelayedCallback(() => {
                _phaseTwo.gameObject.SetActive(false);
            });

            _jigsawPuzzle.DisableInput();
            _endLevelButton.SetStateImmediate(NavButtonState.Hidden);
        }

        private void OnEndLevelButtonPressed()
        {
            // Controller input is off from here on and is re-enabled only when the button is
            // revealed after the puzzle.
            _endLevelButton.ControllerInputEnabled = false;
            CompleteLevel();
        }

        private void OnNodeScrolled()
        {
            _phaseOne.StartActivity();
            // Scroll input is locked when phase one begins; nothing in this class re-enables it.
            _scroller.SetInput(false);
        }

        private void OnPhaseOneComplete()
        {
            _phaseTwo.gameObject.SetActive(true);
            _phaseTwo.StartActivity();
            TweenValue(0f, 1f, 4f, Easing.Type.Linear, SetGameplayBgmProgress);
        }

        private void OnPhaseTwoComplete(FightLevelPanelPhaseTwo.Player winner)
        {
            StartCoroutine(coroutine_FadeToNode(2f, 1f, _midtroFlorence));
            // The volume falls from 1 to 0 over 3 s. Only then is gameplay music stopped and end
            // music started, while the 2 s fade to the midtro runs alongside.
            TweenValue(1f, 0f, 3f, Easing.Type.Linear, SetGameplayBgmVolume, StartEndBGM);
        }

        private void OnMidtroFlorenceComplete()
        {
            StartCoroutine(coroutine_FadeToNode(1f, 0f, _midtroKrish));
        }
        
        private void OnMidtroKrishComplete()
        {
            StartCoroutine(coroutine_FadeToPuzzle());
        }

        private void OnJigsawPuzzleComplete(AbstractPuzzle puzzle)
        {
            TimeDelayedCallback(1f, () => {
                _endLevelButton.SetState(NavButtonState.Visible);
                _endLevelButton.ControllerInputEnabled = true;
            });
        }

        private void SetGameplayBgmVolume(float value)
        {
            _bgmGameplay.SetParameter("volume", value);
        }

        private void StartEndBGM()
        {
            _bgmGameplay.Stop();
            _bgmEnd.Play();
        }

        private void SetGameplayBgmProgress(float value)
        {
            _bgmGameplay.SetParameter("progress", value);
        }

        #region Coroutines
        /// <summary>
        /// The screen is covered for time plus wait seconds, the camera moves while it is black,
        /// and the node starts only after the fade-out. The Florence transition takes 2+1+2 = 5 s;
        /// the Krish transition takes 1+0+1 = 2 s.
        /// </summary>
        private IEnumerator coroutine_FadeToNode(float time, float wait, ContentNode node)
        {
            yield return Easing.TweenValue(0f, 1f, time, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
            yield return new WaitForSeconds(wait);
            LevelCamera.Instance.Set(node.CameraRegion);
            yield return Easing.TweenValue(1f, 0f, time, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
            node.StartNode();
        }

        /// <summary>
        /// The camera region, projection and background colour change while the screen is fully
        /// black. Input is enabled and the puzzle node starts 1 s later, before the 2 s fade-out.
        /// </summary>
        private IEnumerator coroutine_FadeToPuzzle()
        {
            yield return Easing.TweenValue(0f, 1f, 2f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
            LevelCamera.Instance.Set(_jigsawPuzzle.CameraRegion);
            LevelCamera.Instance.Camera.orthographic = true;
            LevelCamera.Instance.Camera.backgroundColor = _cameraClearColorAtEnd;
            yield return new WaitForSeconds(1f);
            _jigsawPuzzle.EnableInput();
            _jigsawPuzzle.ContentNode.StartNode();
            yield return Easing.TweenValue(1f, 0f, 2f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
        }
        #endregion

        /// <summary>
        /// Applied as the camera background only when switching to the puzzle stage; it defaults to
        /// black.
        /// </summary>
        [SerializeField]
        private Color _cameraClearColorAtEnd = Color.black;
    }
}
