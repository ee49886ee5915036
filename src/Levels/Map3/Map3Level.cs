/*
 * Runs a level of photo-app puzzles. Awake subscribes to each puzzle's expand and dismiss events.
 * An expanded puzzle is raised to the last sibling and every other puzzle is locked; a dismissal
 * unlocks all of them and checks completion. When every puzzle is solved, input is locked and a
 * coroutine waits a second, activates the outro, pans the camera from the start region to the end
 * region over three seconds, then reveals the end level button.
 */
using UnityEngine;
using System;
using System.Collections;
using Puzzles.PhotoApp;

namespace Levels.Map3
{
    public class Map3Level : AbstractLevel
    {
        [Header("Object references")]
        [SerializeField] private PhotoAppPuzzle[] _puzzles;
        [SerializeField] private GameObject _outro;
        [SerializeField] private NavButton _startButton;
        [SerializeField] private NavButton _endLevelButton;
        [SerializeField] private CameraRegionComponent _cameraIntro;
        [SerializeField] private CameraRegionComponent _cameraStart;
        [SerializeField] private CameraRegionComponent _cameraEnd;

        protected override void Awake()
        {
            base.Awake();
            
            foreach (PhotoAppPuzzle puzzle in _puzzles)
            {
                puzzle.OnPhotoExpandedEvent += OnPhotoExpanded;
                puzzle.OnPhotoDismissedEvent += OnPhotoDismissed;
            }
        }

        private void OnPhotoExpanded(PhotoAppPuzzle puzzle)
        {
            // The last sibling index draws the expanded photo above the others under the same
            // parent.
            puzzle.transform.SetSiblingIndex(puzzle.transform.parent.childCount - 1);

            foreach (PhotoAppPuzzle otherPuzzle in _puzzles)
            {
                if (otherPuzzle != puzzle)
                {
                    otherPuzzle.InputEnabled = false;
                }
            }
        }

        private void OnPhotoDismissed(PhotoAppPuzzle puzzle)
        {
            foreach (PhotoAppPuzzle otherPuzzle in _puzzles)
            {
                otherPuzzle.InputEnabled = true;
            }
            
            CheckForLevelComplete();
        }

        private void CheckForLevelComplete()
        {
            foreach (PhotoAppPuzzle puzzle in _puzzles)
            {
                // An empty puzzle array never returns here, so it is treated as complete.
                if (!puzzle.IsSolved)
                {
                    return;
                }
            }
            
            StartCoroutine(Coroutine_EndLevelAnimation());

            foreach (PhotoAppPuzzle puzzle in _puzzles)
            {
                puzzle.InputEnabled = false;
            }
        }

        private IEnumerator Coroutine_EndLevelAnimation()
        {
            yield return new WaitForSeconds(1f);

            _outro.gameObject.SetActive(true);

            // The end button is shown only after the whole 3 second QuadOut pan has finished.
            yield return Easing.TweenValue(
                0f,
                1f,
                3f,
                Easing.Type.QuadOut,
                (t) =>
                {
                    LevelCamera.Instance.Lerp(_cameraStart.region, _cameraEnd.region, t);
                }
            );

            _endLevelButton.SetState(NavButtonState.Visible);
        }
    }
}
