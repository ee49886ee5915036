/*
 * Runs a level as a chain of dial puzzles paced by a content scroller. Each time the scroller
 * reaches its end, the current puzzle is shown, scroller input is turned off and the camera eases
 * vertically to that puzzle's region. Completing a puzzle advances the shared index, starts the
 * next puzzle after a delay and turns input back on. After the last puzzle, the scroller is sent
 * to the end region, where the end button appears and the outro slides in.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using FMODUnity;

using Levels.Crash2;

using Puzzles.Dial;

using UnityEngine;

using Object = UnityEngine.Object;

// ReSharper disable SuggestVarOrType_DynamicTypes
// ReSharper disable SuggestVarOrType_SimpleTypes

/// <summary>
/// Implementation for the CRASH level.
/// </summary>
namespace Levels.Crash2
{
    public class Crash2Level : AbstractLevel
    {
        private const float SCROLL_THRESHOLD = 0.2f;
        
        /// <summary>
        /// Seconds between one puzzle completing and the next one starting; scroller input returns
        /// half a second after this, at 1.5 s.
        /// </summary>
        public const float PUZZLE_START_DELAY = 1f;
        
        [SerializeField]
        private CameraRegionComponent _cameraRegionStart;
        
        [SerializeField]
        private CameraRegionComponent _cameraRegionEnd;
        
        [SerializeField]
        private DialPuzzle[] _puzzles;
        
        [SerializeField]
        private ContentScroller _contentScroller;
        
        [SerializeField]
        private NavButton _endButton;
        
        [SerializeField]
        private GameObject _outro;
        
        public int CurrentPuzzleIndex => _currentPuzzleIndex;
        
        /// <summary>
        /// Index of the puzzle in progress. It equals the array length once every puzzle is done,
        /// and OnFrameScrolled then ignores any further scrolls.
        /// </summary>
        private int _currentPuzzleIndex = 0;
        private bool _currentPuzzleShowing = false;
        
        public event Action<int> OnPuzzleScrolledToEvent;

        protected override void Awake()
        {
            base.Awake();
            
            foreach (DialPuzzle puzzle in _puzzles)
            {
                puzzle.OnPuzzleCompleteEvent += OnPuzzleComplete;
            }

            _endButton.OnClickEvent += OnEndButtonPressed;

            _contentScroller.OnScrolledToEnd += OnFrameScrolled;
            _contentScroller.OnRestedOnEnd += StopScroller;
            
            _endButton.ControllerInputEnabled = true;
            _endButton.EnableWhenVisible = true;
        }

        protected override void Start()
        {
            base.Start();
            
            _puzzles[0].StartPuzzle();
            
            _endButton.SetStateImmediate(NavButtonState.Hidden);
            _outro.SetActive(false);
            
            // Snap to the initial region.
            LevelCamera.Instance.SetDelayed(_cameraRegionStart.region);
        }

        private void OnFrameScrolled()
        {
            if (_currentPuzzleIndex >= _puzzles.Length)
            {
                return;
            }

            _currentPuzzleShowing = true;
            _puzzles[_currentPuzzleIndex].ShowPuzzle();
            OnPuzzleScrolledToEvent?.Invoke(_currentPuzzleIndex);
            
            _contentScroller.SetInput(false);
            
            CameraRegion start = new CameraRegion(LevelCamera.Instance.CurrentRegion);
            // The start region is read once, before the tween, so only the camera's y position
            // eases over one second, from that region's centre to the current puzzle's region
            // centre.
            Easing.TweenValue(0f, 1f, 1f, Easing.Type.QuadOut, t =>
            {
                LevelCamera.Instance.transform.SetLocalPosition(y: Mathf.Lerp(start.Center.y, _puzzles[_currentPuzzleIndex].CameraRegion.Center.y, t));
            });
        }

        private void OnPuzzleComplete(AbstractPuzzle puzzle)
        {
            _currentPuzzleIndex++;
            _currentPuzzleShowing = false;
            
            // Example: with three puzzles, completing index 2 raises the index to 3, which equals
            // the length, so the end animation plays instead of a next puzzle.
            if (_currentPuzzleIndex < _puzzles.Length)
            {
                TimeDelayedCallback(PUZZLE_START_DELAY, () =>
                {
                    _puzzles[_currentPuzzleIndex].StartPuzzle();
                    _contentScroller.EndRegion = _puzzles[_currentPuzzleIndex].CameraRegion;
                });
            }
            else
            {
                EndLevelAnimation();
            }
            
            // This runs in both branches, so input also returns after the last puzzle while the
            // scroller heads to the end region.
            this.RunDelayed(() =>
            {
                _contentScroller.SetInput(true);
            }, PUZZLE_START_DELAY + 0.5f);
        }

        private void EndLevelAnimation()
        {
            // Move the camera to the end region. This will trigger the contents to slide down into place.
            _contentScroller.EndRegion = _cameraRegionEnd.region;
            // StopScroller is still subscribed, so resting on the end region halts the scroller
            // when input is off and also reveals the end button.
            _contentScroller.OnRestedOnEnd += () =>
            {
                _endButton.SetState(NavButtonState.Visible);
            };
            
            StartCoroutine(coroutine_ShowOutro());
        }

        private void OnEndButtonPressed()
        {
            CompleteLevel();
        }
        
        private void StopScroller()
        {
            // This only happens against the end region
            if (!_contentScroller.IsInputEnabled)
            {
                _contentScroller.StopImmediate();
            }
        }
        
        private IEnumerator coroutine_ShowOutro()
        {
            // The outro appears 2.3 s after the end animation begins, then rises from 0.5 units
            // below its resting local y over one second.
            yield return new WaitForSeconds(2.3f);
            _outro.SetActive(true);
            Easing.TweenLocalPosition(_outro.transform, new Nullable3(null, _outro.transform.localPosition.y - 0.5f, null), new Nullable3(null, _outro.transform.localPosition.y, null), 1f, Easing.Type.QuadOut);
        }
    }
}
