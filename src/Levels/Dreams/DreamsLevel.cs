/*
 * Drives the level's audio and puzzle render cameras from content-node events. As a later panel
 * starts, the render camera of the puzzle before it is switched off. The opening music fades out
 * over eight seconds when the final puzzle panel completes, the tram effect fades out after the
 * midtro, and the closing music fades in with the midtro strip. The outro start enables the end
 * button's controller input, and pressing the button completes the level.
 */
using UnityEngine;

namespace Levels.Dreams {
    public class DreamsLevel : AbstractLevel {
        private static readonly Color COLOR_BACKGROUND = Color.white;

        /// <summary>
        /// The FMOD event parameter that all three volume setters write, with values from 0 to 1
        /// supplied by the fades.
        /// </summary>
        private const string VOLUME_PROPERTY = "volume";

        [SerializeField] private NavButton _endButton = default;
        [SerializeField] private FMODUnity.StudioEventEmitter _bgmStart = default;
        [SerializeField] private FMODUnity.StudioEventEmitter _bgmEnd = default;
        [SerializeField] private FMODUnity.StudioEventEmitter _sfxTram = default;
        [SerializeField] private Puzzles.Dream.DreamPuzzle _firstKrishPuzzle = default;
        [SerializeField] private Puzzles.Dream.DreamPuzzle _finalKrishPuzzle = default;
        [SerializeField] private ContentNode _finalKrishPuzzlePanel = default;
        [SerializeField] private ContentNode _midtro = default;
        [SerializeField] private ContentNode _midtroStrip = default;
        [SerializeField] private Puzzles.Dream.DreamPuzzle _firstFlorencePuzzle = default;
        [SerializeField] private ContentNode _firstFlorencePuzzlePanel = default;
        [SerializeField] private ContentNode _outro = default;
        [SerializeField] private Material _butterflyMaterial = default;
        
        // Main Camera.
        private Camera _camera = default;

        protected override void Awake() {
            base.Awake();
            // The camera must be cached before SetBackgroundColor runs at the end of Awake,
            // because that method writes to it.
            _camera = Camera.main;
            _endButton.OnClickEvent += OnEndButtonPressed;
            _finalKrishPuzzlePanel.OnStartEvent += DisableFirstPuzzleCamera;
            _finalKrishPuzzlePanel.OnCompleteEvent += StopMusic;
            _midtro.OnStartEvent += DisableSecondPuzzleCamera;
            _midtro.OnCompleteEvent += FadeOutTramSfx;
            _midtroStrip.OnStartEvent += StartMusic;
            _outro.OnStartEvent += DisableFlorencePuzzleCamera;
            _outro.OnStartEvent += () => {
                _endButton.ControllerInputEnabled = true;
            };
            
            SetBackgroundColor(COLOR_BACKGROUND);
        }

        /// <summary>
        /// Unless asset bundles are disabled, the butterfly material's texture is replaced with the
        /// collage image. Otherwise the material keeps whatever texture it already has.
        /// </summary>
        protected override void Start() {
            // Load external material
            if (!BundleManager.AssetBundlesDisabled)
                _butterflyMaterial.mainTexture = CollageData.Data.CollageImage;
        }

        private void FadeOutTramSfx() {
            // Volume goes from 1 to 0 over one second. The emitter is stopped only in the
            // completion callback, once the fade has reached silence.
            Easing.TweenValue(1, 0, 1, Easing.Type.Linear, SetTramSFXVolume, () => _sfxTram.Stop());
        }

        private void DisableFlorencePuzzleCamera() {
            _firstFlorencePuzzle.DisableRenderCamera();
        }
        
        private void DisableFirstPuzzleCamera() {
            _firstKrishPuzzle.DisableRenderCamera();
        }

        private void DisableSecondPuzzleCamera() {
            _finalKrishPuzzle.DisableRenderCamera();
        }

        private void StartMusic() {
            // The emitter is started first, and its volume parameter is then raised from 0 to 1
            // over one second.
            _bgmEnd.Play();
            Easing.TweenValue(0, 1, 1, Easing.Type.Linear, SetEndBGMVolume);
        }

        private void StopMusic() {
            // This is a slow eight-second fade of the opening music. The stop again waits for the
            // completion callback.
            Easing.TweenValue(1, 0, 8, Easing.Type.Linear, SetStartBGMVolume, () => _bgmStart.Stop());
        }

        private void SetEndBGMVolume(float vol) {
            _bgmEnd.SetParameter(VOLUME_PROPERTY, vol);
        }

        private void SetStartBGMVolume(float vol) {
            _bgmStart.SetParameter(VOLUME_PROPERTY, vol);
        }

        private void SetTramSFXVolume(float vol) {
            _sfxTram.SetParameter(VOLUME_PROPERTY, vol);
        }

        private void OnEndButtonPressed() {
            // Input is turned off before completing, so a second press cannot call CompleteLevel
            // again.
            _endButton.ControllerInputEnabled = false;
            CompleteLevel();
        }

        public void SetBackgroundColor(Color color) {
            // The same colour goes to a global shader property and to the camera's background, so
            // shaded content and the cleared screen match.
            Shader.SetGlobalColor("DreamsLevelBackgroundColor", color);
            _camera.backgroundColor = color;
        }
    }
}
