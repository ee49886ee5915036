/*
 * Runs the end level as a chain of panels: each completion or button event starts the next camera
 * move, panel and music stage. The year card leads to the title card, then polaroids, then the
 * make-art zoom, the online store scroll, the clear desk with its large polaroid, Florence and box
 * views, and finally the art show and a fade to black. Camera changes go through fade, crossfade
 * and lerp coroutines. The crossfades share _crossfadeTexture with the snapshot callback: it is
 * cleared, a capture is requested, and the coroutine waits until the callback fills it.
 */
using FMODUnity;
using Levels.Minigames.Shelf;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Levels.End {
    public class EndLevel : AbstractLevel {
        /// <summary>
        /// Distance the make-art node starts below its resting local position before it slides up
        /// into place.
        /// </summary>
        private const float SCROLL_THRESHOLD = 0.2f;

        /// <summary>
        /// FMOD parameter raised to 1, 2 and 3 as the player reaches the clear desk, the large
        /// polaroid and the art show.
        /// </summary>
        private const string BGM_PROGRESS = "progress";

        [Header("Panels")]
        [SerializeField]
        private EndLevelYearPanel _nodeYearCard;
        [SerializeField]
        private ContentNode _nodeTitleCard;
        [SerializeField]
        private ContentNode _nodeMakeArt;
        [SerializeField]
        private ContentNode _nodePolaroids;
        [SerializeField]
        private ContentNode _nodeOnlineStore;
        [SerializeField]
        private ContentNode _nodeClearDesk;
        [SerializeField]
        private ContentNode _nodeArtShow;
        [SerializeField]
        private ContentNode _nodeNewBoy;

        [Header("Scrollers")]
        [SerializeField]
        private ContentScroller _scrollerToOnlineStore;
        
        [Header("Buttons")]
        [SerializeField]
        private NavButton _buttonToPolaroids;
        [SerializeField]
        private NavButton _buttonMakeArt;
        [SerializeField]
        private NavButton _buttonOnlineStore;
        [SerializeField]
        private NavButton _buttonClearDesk;

        [Header("Camera Regions")]
        [SerializeField]
        private CameraRegionComponent _cameraRegionMakeArtZoom;
        [SerializeField]
        private CameraRegionComponent _cameraRegionOnlineStoreEnd;
        [SerializeField]
        private CameraRegionComponent _cameraRegionClearDeskPolaroid;
        [SerializeField]
        private CameraRegionComponent _cameraRegionClearDeskFlorence;
        [SerializeField]
        private CameraRegionComponent _cameraRegionClearDeskBox;

        [Header("Puzzles and Minigames")]
        [SerializeField]
        private Puzzles.Dream.DreamPuzzle _puzzleMakeArt;
        [SerializeField]
        private EndLevelPanelPolaroids _puzzlePolaroids;
        [SerializeField]
        private EndLevelPanelClearDesk _puzzleClearDesk;
        [SerializeField]
        private EndLevelPanelBox _puzzleClearDeskBox;
        [SerializeField]
        private EndLevelPanelArtShow _puzzleArtShow;
        [SerializeField]
        private EndLevelPanelNewBoy _puzzleNewBoy;
        
        [Header("Other references")]
        [SerializeField]
        private Transform _paintingsContainer;
        [SerializeField]
        private ShelfMinigameTray _tray;
        [SerializeField]
        private MoveFromTo[] _polaroidObjects;

        [Header("Music")]
        [SerializeField]
        private FMODUnity.StudioEventEmitter _bgm;

        /// <summary>
        /// Set by OnCameraFrameCaptured; null means a capture is still pending, and the crossfade
        /// coroutines poll for it.
        /// </summary>
        private RenderTexture _crossfadeTexture;
        /// <summary>
        /// Disabled in Start and enabled only once the make-art zoom-in has finished, so the puzzle
        /// cannot be touched mid-transition.
        /// </summary>
        private Collider _makeArtCollider;

        /// <summary>
        /// Wires every stage handler, then puts the camera on the year card and hides or
        /// deactivates everything that later stages reveal.
        /// </summary>
        protected override void Start() {
            base.Start();

            _buttonMakeArt.OnClickEvent += OnMakeArtButtonPressed;
            _buttonOnlineStore.OnClickEvent += OnOnlineStoreButtonPressed;
            _buttonClearDesk.OnClickEvent += OnClearDeskButtonPressed;
            _buttonToPolaroids.OnClickEvent += OnIntroButtonPressed;

            _nodeYearCard.OnCompleteEvent += OnYearCardComplete;
            _nodeMakeArt.OnCompleteEvent += OnMakeArtNodeComplete;
            _nodePolaroids.OnCompleteEvent += OnPolaroidsNodeComplete;

            _puzzleMakeArt.OnPuzzleCompleteEvent += OnMakeArtPuzzleComplete;
            _puzzlePolaroids.OnPanelComplete += OnPolaroidPuzzlesComplete;
            _puzzleClearDesk.OnPolaroidTouchedEvent += OnPolaridTouched;
            _puzzleArtShow.OnPanelComplete += OnArtShowComplete;

            LevelCamera.Instance.SetDelayed(_nodeYearCard.CameraRegion);
            _buttonMakeArt.SetStateImmediate(NavButtonState.Hidden);
            _buttonClearDesk.SetStateImmediate(NavButtonState.Hidden);
            _nodeMakeArt.gameObject.SetActive(false);
            _tray.gameObject.SetActive(false);
            _nodeOnlineStore.gameObject.SetActive(false);
            _paintingsContainer.gameObject.SetActive(false);
            _buttonToPolaroids.SetStateImmediate(NavButtonState.Hidden);

            // Takes the first collider found under the make-art puzzle; Start assumes one exists.
            _makeArtCollider = _puzzleMakeArt.GetComponentInChildren<Collider>();
            _makeArtCollider.enabled = false;
        }

        private void OnMakeArtPuzzleComplete(AbstractPuzzle completedPuzzle) {
            _nodeMakeArt.CompleteNode();
        }

        private void OnPolaroidPuzzlesComplete() {
            _nodePolaroids.CompleteNode();
        }

        /// <summary>
        /// Starts the move to the large polaroid and raises the music to its second stage.
        /// </summary>
        private void OnPolaridTouched() {
            StartCoroutine(coroutine_TransitionToLargePolaroid());
            _bgm.SetParameter(BGM_PROGRESS, 2.0f);
        }

        /// <summary>
        /// Unsubscribes first so this runs once. Listening for the next touch resumes only after 2
        /// seconds, which outlasts the 1-second crossfade tween.
        /// </summary>
        private void OnLargePolaroidTouched(TouchInfo touch) {
            TouchInputManager.Instance.OnTouchBeginEvent -= OnLargePolaroidTouched;
            StartCoroutine(coroutine_CrossfadeTransition(_cameraRegionClearDeskFlorence.region, 1.0f));
            TimeDelayedCallback(2.0f, () => {
                TouchInputManager.Instance.OnTouchBeginEvent += OnFlorencePanelTouched;
            });
        } 

        /// <summary>
        /// Also one-shot; the box panel starts at the same time as its crossfade.
        /// </summary>
        private void OnFlorencePanelTouched(TouchInfo touch) {
            TouchInputManager.Instance.OnTouchBeginEvent -= OnFlorencePanelTouched;
            StartCoroutine(coroutine_CrossfadeTransition(_cameraRegionClearDeskBox.region, 1.0f));
            _puzzleClearDeskBox.ContentNode.StartNode();
        }

        private void OnArtShowComplete() {
            StartCoroutine(coroutine_TransitionEnd());
        }

        /// <summary>
        /// The fade reaches full cover after 1 second, when the camera is moved, so the node starts
        /// as the view switches.
        /// </summary>
        private void OnIntroButtonPressed() {
            StartCoroutine(coroutine_FadeTransition(_nodePolaroids.CameraRegion, 1.0f));
            TimeDelayedCallback(1.0f, _nodePolaroids.StartNode);
        }

        private void OnMakeArtButtonPressed() {
            StartCoroutine(coroutine_TransitionToMakeArtEnd());
            _puzzleMakeArt.DisableCollider();
        }

        /// <summary>
        /// Moves to the clear desk behind a fade and stops the online store scroller.
        /// </summary>
        private void OnOnlineStoreButtonPressed() {
            StartCoroutine(coroutine_FadeTransition(_nodeClearDesk.CameraRegion, 1.0f));
            _nodeClearDesk.StartNode();
            _bgm.SetParameter(BGM_PROGRESS, 1.0f);
            _scrollerToOnlineStore.StopImmediate();
        }
        
        private void OnClearDeskButtonPressed() {
            StartCoroutine(coroutine_TransitionToArtShow());
            _bgm.SetParameter(BGM_PROGRESS, 3.0f);
        }

        /// <summary>
        /// The button to the polaroids appears 2 seconds after the fade begins, as the title card
        /// is fading back in.
        /// </summary>
        private void OnYearCardComplete() {
            StartCoroutine(coroutine_FadeTransition(_nodeTitleCard.CameraRegion, 1.0f));
            TimeDelayedCallback(2.0f, () => {
                _buttonToPolaroids.SetState(NavButtonState.Visible);
            });
        }

        /// <summary>
        /// Reveals the make-art exit button together with the paintings and the online store node
        /// that the scroller leads to.
        /// </summary>
        private void OnMakeArtNodeComplete() {
            _buttonMakeArt.SetState(NavButtonState.Visible);
            _paintingsContainer.gameObject.SetActive(true);
            _nodeOnlineStore.gameObject.SetActive(true);
        }

        /// <summary>
        /// The node starts at once while its coroutine waits 1 second before showing it.
        /// </summary>
        private void OnPolaroidsNodeComplete() {
            StartCoroutine(coroutine_TransitionToMakeArt());
            _nodeMakeArt.StartNode();
        }

        /// <summary>
        /// Unsubscribes so that only the capture this level requested is stored.
        /// </summary>
        private void OnCameraFrameCaptured(RenderTexture texture) {
            LevelCameraSnapshotRenderer.Instance.OnFrameCapturedEvent -= OnCameraFrameCaptured;
            _crossfadeTexture = texture;
        }

        private void SetBGMVolume(float volume) {
            this._bgm.SetParameter("volume", volume);
        }

        /// <summary>
        /// After a 1-second wait, the node slides up over 1 second and a 3-second vertical camera
        /// pan starts. Half a second into the pan, a 3.5-second zoom runs alongside it. The pan
        /// ends at 4 seconds and the zoom at 5, and the puzzle collider is enabled only then.
        /// </summary>
        private IEnumerator coroutine_TransitionToMakeArt() {
            const float transitionTime = 3.5f;

            yield return new WaitForSeconds(1.0f);

            _nodeMakeArt.gameObject.SetActive(true);

            Easing.TweenLocalPosition(_nodeMakeArt.transform, _nodeMakeArt.transform.localPosition + Vector3.down * SCROLL_THRESHOLD,
                     _nodeMakeArt.transform.localPosition, 1.0f, Easing.Type.QuadOut);
            
            // Captures the start region before the pan begins so every tween step interpolates
            // from the same origin.
            CameraRegion start = new CameraRegion(LevelCamera.Instance.CurrentRegion);

            Easing.TweenValue(0.0f, 1.0f, 3.0f, Easing.Type.QuadInOut, 
                              (float t) => {
                // Only the camera's local y moves here; the zoom coroutine handles z.
                LevelCamera.Instance.transform.SetLocalPosition(y: Mathf.Lerp(start.Center.y, _cameraRegionMakeArtZoom.region.Center.y, t));
                              });

            yield return new WaitForSeconds(0.5f);

            yield return StartCoroutine(coroutine_LerpCameraZoom(_nodeMakeArt.CameraRegion, _cameraRegionMakeArtZoom.region,
                transitionTime, Easing.Type.QuadInOut));
            
            _makeArtCollider.enabled = true;
        }

        /// <summary>
        /// Hides the button at once, then returns the camera from the zoomed region to the node's
        /// own region before letting the player scroll on to the online store.
        /// </summary>
        private IEnumerator coroutine_TransitionToMakeArtEnd() {

            _buttonMakeArt.SetState(NavButtonState.Hidden);

            yield return StartCoroutine(coroutine_LerpCamera(_cameraRegionMakeArtZoom.region, _nodeMakeArt.CameraRegion, 2.0f, Easing.Type.QuadOut));
            
            _scrollerToOnlineStore.SetInput(true);
        }

        /// <summary>
        /// Moves all polaroid objects at once over 2.5 seconds, then snapshots the view. The camera
        /// jumps to the large polaroid under the fully opaque snapshot, which then fades out over 3
        /// seconds. Touch listening for the next step starts only after that.
        /// </summary>
        private IEnumerator coroutine_TransitionToLargePolaroid() {
            foreach (MoveFromTo to in _polaroidObjects) {
                StartCoroutine(to.coroutine_Show(2.5f, ease: Easing.Type.SineOut));
            }
            
            yield return new WaitForSeconds(2.5f);

            _crossfadeTexture = null;

            // Subscribing before CaptureFrame and clearing the texture first ensures the loop
            // waits for this capture and not a stale one.
            LevelCameraSnapshotRenderer.Instance.OnFrameCapturedEvent += OnCameraFrameCaptured;
            LevelCameraSnapshotRenderer.Instance.CaptureFrame();
            while (_crossfadeTexture == null) {
                yield return null;
            }
            LevelUI.Instance.SetCrossfaderAlpha(1.0f);
            LevelUI.Instance.SetCrossfaderImage(_crossfadeTexture);
            _puzzleClearDesk.HideTray();
            LevelCamera.Instance.Set(_cameraRegionClearDeskPolaroid.region);
            // Waits for the whole 3-second fade before accepting touches.
            yield return Easing.TweenValue(1.0f, 0.0f, 3.0f, Easing.Type.Linear, LevelUI.Instance.SetCrossfaderAlpha);
            TouchInputManager.Instance.OnTouchBeginEvent += OnLargePolaroidTouched;
        }

        private IEnumerator coroutine_TransitionToArtShow() {
            yield return StartCoroutine(coroutine_FadeTransition(_nodeArtShow.CameraRegion, 1.0f));
            _nodeArtShow.StartNode();
        }

        /// <summary>
        /// Music volume and screen fade both run for 4 seconds, but only the fade is awaited. A
        /// further 1-second pause follows before the level completes.
        /// </summary>
        private IEnumerator coroutine_TransitionEnd() {
            LevelUI.Instance.SetFaderColor(Color.black);
            Easing.TweenValue(1.0f, 0.0f, 4.0f, Easing.Type.Linear, SetBGMVolume);
            yield return Easing.TweenValue(0.0f, 1.0f, 4.0f, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
            yield return new WaitForSeconds(1.0f);
            CompleteLevel();
        }

        /// <summary>
        /// Fades to full cover, places the camera while hidden, then fades back; the total time is
        /// twice the time argument.
        /// </summary>
        private IEnumerator coroutine_FadeTransition(CameraRegion to, float time) {
            yield return Easing.TweenValue(0.0f, 1.0f, time, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
            // Halts the scroller while the screen is covered, before the camera is set.
            _scrollerToOnlineStore.StopImmediate();
            LevelCamera.Instance.Set(to);
            yield return Easing.TweenValue(1.0f, 0.0f, time, Easing.Type.Linear, LevelUI.Instance.SetFaderAlpha);
        }

        /// <summary>
        /// Same snapshot handshake as the large-polaroid transition. The snapshot covers the cut to
        /// the new region and fades out over the given time.
        /// </summary>
        private IEnumerator coroutine_CrossfadeTransition(CameraRegion to, float time) {
            _crossfadeTexture = null;

            LevelCameraSnapshotRenderer.Instance.OnFrameCapturedEvent += OnCameraFrameCaptured;
            LevelCameraSnapshotRenderer.Instance.CaptureFrame();
            while (_crossfadeTexture == null) {
                yield return null;
            }

            Debug.Log("Crossfading");

            LevelUI.Instance.SetCrossfaderAlpha(1.0f);
            LevelUI.Instance.SetCrossfaderImage(_crossfadeTexture);
            LevelCamera.Instance.Set(to);
            yield return Easing.TweenValue(1.0f, 0.0f, time, Easing.Type.Linear, LevelUI.Instance.SetCrossfaderAlpha);
        } 

        /// <summary>
        /// Normalised time comes from Time.time between start and end and is then eased. For
        /// example, 1 second into a 2-second move gives t 0.5 before easing. The final Set places
        /// the camera exactly on the target, since the loop exits before t reaches 1.
        /// </summary>
        private IEnumerator coroutine_LerpCamera(CameraRegion from, CameraRegion to, float time, Easing.Type ease) {
            float startTime = Time.time;
            float endTime = startTime + time;
            while (Time.time < endTime) {
                float t = Mathf.InverseLerp(startTime, endTime, Time.time);
                LevelCamera.Instance.Lerp(from, to, Easing.Ease(ease, 0.0f, 1.0f, t));
                yield return null;
            }

            LevelCamera.Instance.Set(to);
        }

        /// <summary>
        /// Moves only the camera's local z between the perspective distances that frame each
        /// region. LerpUnclamped lets an easing curve that leaves 0–1 overshoot. The last line
        /// snaps to the exact end distance.
        /// </summary>
        private IEnumerator coroutine_LerpCameraZoom(CameraRegion from, CameraRegion to, float time, Easing.Type ease) {
            float startTime = Time.time;
            float endTime = startTime + time;
            while (Time.time < endTime) {
                float t = Easing.Ease(ease, 0.0f, 1.0f, Mathf.InverseLerp(startTime, endTime, Time.time));
                LevelCamera.Instance.Camera.transform.SetLocalPosition(z: Mathf.LerpUnclamped(from.GetPerspectiveDistance(LevelCamera.Instance.Camera),
                                                                                              to.GetPerspectiveDistance(LevelCamera.Instance.Camera), t));
                yield return null;
            }

            LevelCamera.Instance.Camera.transform.SetLocalPosition(z: to.GetPerspectiveDistance(LevelCamera.Instance.Camera));
        }       
    }
}
