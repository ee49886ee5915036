/*
 * Ties polaroid puzzles to their selectable dots. A start button appears after one second and
 * advances the content sequence. Selecting a dot fades in a half-opaque expanded background and
 * schedules a one-time hint. Tapping a dot disables all dots, and each puzzle completion enables
 * them again and fades the background out after a delay. When every puzzle is solved, a coroutine
 * moves the camera to the completion region while fading the outro in, shows the end button and
 * completes the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Puzzles.Polaroid;

namespace Levels.Map 
{
    public class MapLevel : AbstractLevel
    {
        /// <summary>
        /// Text of the tip that ShowHint creates once, after a dot is first selected.
        /// </summary>
        private const string HINT_TEXT = "Shake";

        [SerializeField] private float _cameraEndTime = 1f;
        [SerializeField] private float _cameraEndDelay = 1f;
        [SerializeField] private Easing.Type _cameraEndEase = Easing.Type.QuadOut;

        [Header("Expanded background")]
        [SerializeField] private Renderer _expandedBackground; 
        [SerializeField] private float _expandedBackgroundFadeTime = 1f;
        [SerializeField] private float _expandedBackgroundFadeOutDelay = 1f;

        [Header("Outro")]
        [SerializeField] private SpriteRenderer _outro;
        [SerializeField] private NavButton _endLevelButton;

        [Header("Hint")]
        [SerializeField] private float _hintDelay = 1f;
        [SerializeField] private TextAnchor _hintPosition = TextAnchor.MiddleCenter;
        [SerializeField] private Color _hintColor = Color.white;

        [SerializeField]
        private ContentSequence _contentSequence;
        [SerializeField]
        private NavButton _startButton;            
        /// <summary>
        /// Gathered scene-wide in Awake, so every PolaroidPuzzle in the scene must be solved for
        /// the level to complete, not just those under this object.
        /// </summary>
        private PolaroidPuzzle[] _puzzles;
        /// <summary>
        /// Only dots within this object's own hierarchy are collected.
        /// </summary>
        private PolaroidPuzzleDot[] _dots;
        
        private CameraRegionComponent _cameraRegion;

        [Header("Level complete behaviour")]
        [SerializeField]
        private CameraRegionComponent _cameraRegionOnComplete;

        private bool _hasShownHint = false;
        private LevelUITip _tip;

        protected override void Awake()
        {
            base.Awake();            
            // Start sets the camera to this component's region, so the level object carries one.
            _cameraRegion = GetComponent<CameraRegionComponent>();            
            _puzzles = FindObjectsOfType<PolaroidPuzzle>();
            _dots = GetComponentsInChildren<PolaroidPuzzleDot>();
        }

        protected override void Start()
        {
            base.Start();

            _startButton.SetStateImmediate(NavButtonState.Hidden);
            _startButton.OnClickEvent += OnStartButtonPressed;

            // The button is hidden immediately above and revealed with its transition one second
            // later.
            TimeDelayedCallback(1, () => { _startButton.SetState(NavButtonState.Visible); });

            LevelCamera.Instance.Set(_cameraRegion.region);

            foreach (var puzzle in _puzzles)
            {
                puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
                // Completion handlers run in the order added: the background fade-out and
                // completion check first, then the dots are enabled again.
                puzzle.OnPuzzleCompleteEvent += EnableDots;
                puzzle.OnValueThresholdReached += HideHint;
                // Each puzzle is disabled right after its handlers are attached.
                puzzle.enabled = false;
            }

            foreach (var dot in _dots)
            {
                dot.OnSelect += ExpandedBackgroundFadeIn;
                dot.OnSelect += ShowHint;
                // Tapping any dot disables every dot until a puzzle completes and EnableDots runs.
                dot.OnTapped += DisableDots;
            }

            _endLevelButton.SetStateImmediate(NavButtonState.Hidden);
            _endLevelButton.OnClickEvent += OnEndLevelButtonPressed;
        }

        private void OnEndLevelButtonPressed()
        {
        }

        private void OnStartButtonPressed()
        {
            _contentSequence.Next();
            _startButton.SetState(NavButtonState.Hidden);
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            // The fade-out is scheduled on every completion, the last one included.
            TimeDelayedCallback(_expandedBackgroundFadeOutDelay, ExpandedBackgroundFadeOut);
            if(CheckLevelComplete())
            {
                StartCoroutine(Coroutine_LevelCompleteAnimation());
            }
        }

        /// <summary>
        /// Returns true only if every collected puzzle reports IsSolved, and also when none were
        /// found.
        /// </summary>
        public bool CheckLevelComplete()
        {
            foreach(var puzzle in _puzzles)
            {
                if(!puzzle.IsSolved)
                {
                    return false;
                }
            }

            return true;
        }

        private IEnumerator Coroutine_LevelCompleteAnimation()
        {
            // Unity's own yield instruction holds the ending back by _cameraEndDelay seconds.
            yield return new WaitForSeconds(_cameraEndDelay);                        
            var targetPosition = _outro.transform.position.y;            

            // With no completion region set, the camera stays put, the outro is not faded, and the
            // button and completion follow right after the delay.
            if(_cameraRegionOnComplete != null)
            {
                // One t, running from 0 to 1 over _cameraEndTime with _cameraEndEase, drives both
                // the camera lerp and the outro alpha, so the outro is fully opaque as the camera
                // arrives.
                yield return Easing.TweenValue(0, 1, _cameraEndTime, _cameraEndEase, (t) => 
                {
                    LevelCamera.Instance.Lerp(_cameraRegion.region, _cameraRegionOnComplete.region, t);
                    _outro.color = new Color(_outro.color.r, _outro.color.g, _outro.color.b, t);
                });    
            }
            

            _endLevelButton.SetState(NavButtonState.Visible);

            // Called after the end button is shown, and only once the camera tween, if any, has
            // finished.
            CompleteLevel();
        }

        private void DisableDots()
        {
            foreach(var dot in _dots)
            {
                dot.DisableTouchable();
            }
        }

        private void EnableDots(AbstractPuzzle puzzle)
        {
            foreach(var dot in _dots)
            {
                dot.EnableTouchable();
            }
        }

        private void SetExpandedBackgroundColor(float t)
        {
            if(_expandedBackground == null)
            {
                return;
            }

            // Only the alpha changes; red, green and blue are kept. Going through
            // Renderer.material gives this renderer its own material instance in Unity.
            _expandedBackground.material.color = 
                new Color(
                    _expandedBackground.material.color.r,
                    _expandedBackground.material.color.g,
                    _expandedBackground.material.color.b,
                    t);
        }

        private void ExpandedBackgroundFadeIn()
        {
            if(_expandedBackground == null)
            {
                return;
            }

            _expandedBackground.gameObject.SetActive(true);

            // Fades only to half alpha, so the scene behind stays partly visible.
            TweenValue(0f, 0.5f, _expandedBackgroundFadeTime, Easing.Type.Linear, SetExpandedBackgroundColor, null);
        }

        private void ExpandedBackgroundFadeOut()
        {
            if(_expandedBackground == null)
            {
                return;
            }

            // Fades back down from the same half alpha and then deactivates the object, so it is
            // inactive between dot selections.
            TweenValue(0.5f, 0f, _expandedBackgroundFadeTime, Easing.Type.Linear, SetExpandedBackgroundColor, delegate()
            {
                _expandedBackground.gameObject.SetActive(false);
            });
        }

        private void ShowHint()
        {
            //Show the tip only once.
            

            if(!_hasShownHint)
            {                
                // Checked again here because several dot selections within _hintDelay each
                // schedule a callback, and only the first one to run creates the tip.
                TimeDelayedCallback(_hintDelay, delegate()
                {
                    if(!_hasShownHint)
                    {
                        _tip = LevelUI.Instance.TipManager.CreateTip(HINT_TEXT, _hintPosition, _hintColor);
                        _hasShownHint = true;
                    }
                });
            }
        }

        private void HideHint()
        {
            // Set even if no tip exists yet, so reaching the value threshold before the delay ends
            // cancels the pending hint.
            _hasShownHint = true;
            if(_tip != null)
            {
                _tip.Hide();
            }
        }
    }
}
