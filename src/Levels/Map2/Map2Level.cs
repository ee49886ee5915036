/*
 * Runs a level built from photo puzzles. Awake subscribes to each puzzle's expand, dismiss and
 * shake events. Start frames the intro camera, wires and hides both nav buttons, and fades the
 * start button in after a second. Expanding a photo raises it above its siblings and locks the
 * other puzzles; dismissing unlocks them all and checks whether every puzzle is solved. Once all
 * are solved, input is locked and an end sequence pops in the fake dates, shows the outro and pans
 * the camera, after which the end button completes the level.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Puzzles.Photo;
using System.Collections;

namespace Levels.Map2
{
    public class Map2Level : AbstractLevel
    {
        [Header("Object references")]
        [SerializeField] private PhotoPuzzle[] _puzzles;
        [SerializeField] private RectTransform[] _fakeDates;
        [SerializeField] private SpriteRenderer _outro;
        [SerializeField] private Blinker _outroBlinker;
        [SerializeField] private NavButton _startButton;
        [SerializeField] private NavButton _endLevelButton;
        [SerializeField] private CameraRegionComponent _cameraIntro;
        [SerializeField] private CameraRegionComponent _cameraStart;
        [SerializeField] private CameraRegionComponent _cameraEnd;
        [SerializeField] private ContentSequence _contentSequence;
        [SerializeField] private Map2LevelShakeHint _shakeHint;

        /// <summary>
        /// Taken in Awake from the start camera region's object, and handed to the cursor manager
        /// whenever the free cursor is switched on.
        /// </summary>
        private GraphicRaycaster _graphicRaycaster;
        /// <summary>
        /// Set by the first shake of any photo and never cleared, so from then on no delayed hint
        /// callback is scheduled.
        /// </summary>
        private bool _hasShaken;

        protected override void Awake()
        {
            base.Awake();
            _graphicRaycaster = _cameraStart.GetComponent<GraphicRaycaster>();
            foreach (PhotoPuzzle puzzle in _puzzles)
            {
                puzzle.OnPhotoExpandedEvent += OnPhotoExpanded;
                puzzle.OnPhotoDismissedEvent += OnPhotoDismissed;
                puzzle.OnPhotoShakeEvent += OnPhotoShake;
            }
        }

        protected override void Start()
        {
            base.Start();
            LevelCamera.Instance.SetDelayed(_cameraIntro.region);
            _endLevelButton.OnClickEvent += OnEndLevelButtonPressed;
            _endLevelButton.SetStateImmediate(NavButtonState.Hidden);
            // Pressing start advances the content sequence, stops the button taking controller
            // presses so it can't advance it again, and turns on the free cursor one second later.
            _startButton.OnClickEvent += () =>
            {
                _contentSequence.Next();
                _startButton.ControllerInputEnabled = false;
                this.RunDelayed(() =>
                {
                    CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Dreams_FlorenceHand, _graphicRaycaster);
                }, 1f);
            };
            _startButton.SetStateImmediate(NavButtonState.Hidden);
            StartCoroutine(Coroutine_FadeInNextButton());

            _outro.gameObject.SetActive(false);
            _outroBlinker.enabled = false;

            HideFakeDates();
        }

        private void HideFakeDates()
        {
            foreach (RectTransform date in _fakeDates)
            {
                date.gameObject.SetActive(false);
            }
        }

        private void OnEndLevelButtonPressed()
        {
            _endLevelButton.ControllerInputEnabled = false;
            CompleteLevel();
        }

        private void OnPhotoShake(PhotoPuzzle puzzle)
        {
            _hasShaken = true;
            _shakeHint.Hide();
        }

        private void OnPhotoExpanded(PhotoPuzzle puzzle)
        {
            // Moving the photo to the last sibling index puts it after the other photos under the
            // same parent, so it is drawn on top of them.
            puzzle.transform.SetSiblingIndex(puzzle.transform.parent.childCount - 1);

            // Locking the other puzzles keeps only one photo expanded and interactive at a time.
            foreach (PhotoPuzzle otherPuzzle in _puzzles)
            {
                if (otherPuzzle != puzzle)
                {
                    otherPuzzle.InputEnabled = false;
                }
            }
            CursorManager.Instance.DisableControllerCursor();

            // Schedules ShowHint three seconds after each expansion, but only until a shake has
            // been seen.
            if (!_hasShaken)
            {
                TimeDelayedCallback(3f, ShowHint);
            }
        }

        private void ShowHint()
        {
        }

        private void OnPhotoDismissed(PhotoPuzzle puzzle)
        {
            foreach (PhotoPuzzle otherPuzzle in _puzzles)
            {
                otherPuzzle.InputEnabled = true;
            }
            CursorManager.Instance.EnableControllerFreeCursor(CursorConfig.Cursors.Dreams_FlorenceHand, _graphicRaycaster);
            
            // Completion is checked only on dismissal, so a photo solved while expanded counts
            // once it is closed.
            CheckForLevelComplete();
        }

        private void CheckForLevelComplete()
        {
            // Returns at the first unsolved puzzle; an empty array never returns early and counts
            // as complete.
            foreach (PhotoPuzzle puzzle in _puzzles)
            {
                if (!puzzle.IsSolved)
                {
                    return;
                }
            }
            
            StartCoroutine(Coroutine_EndLevelAnimation());
            CursorManager.Instance.DisableControllerCursor();
            
            foreach (PhotoPuzzle puzzle in _puzzles)
            {
                puzzle.InputEnabled = false;
            }
        }

        private void SetOutroAlpha(float alpha)
        {
            _outro.color = _outro.color.ToAlpha(alpha);
        }

        private IEnumerator Coroutine_EndLevelAnimation()
        {
            yield return new WaitForSeconds(1f);
            yield return StartCoroutine(coroutine_AnimateFakeDates());
            yield return new WaitForSeconds(1f);

            _outro.gameObject.SetActive(true);
            // This 0.5 second fade is not yielded on, so the coroutine goes straight on to the
            // camera pan below.
            Easing.TweenValue(
                0f,
                1f,
                0.5f,
                Easing.Type.Linear,
                SetOutroAlpha
            );
            yield return Easing.TweenValue(
                0f,
                1f,
                3.5f,
                Easing.Type.SineInOut,
                (t) =>
                {
                    LevelCamera.Instance.Lerp(_cameraStart.region, _cameraEnd.region, t);
                }
            );
            // The end button takes controller input again only after the pan finishes;
            // OnEndLevelButtonPressed turns it off before completing the level.
            _outroBlinker.enabled = true;
            _endLevelButton.SetState(NavButtonState.Visible);
            _endLevelButton.ControllerInputEnabled = true;
        }

        private IEnumerator Coroutine_FadeInNextButton()
        {
            yield return new WaitForSeconds(1f);
            _startButton.SetState(NavButtonState.Visible);
        }

        private IEnumerator coroutine_AnimateFakeDates()
        {
            // Needs at least one date. The first date's parent is moved to the last sibling of its
            // own parent, so the dates draw above the rest.
            RectTransform firstDate = _fakeDates[0];
            firstDate.parent.SetSiblingIndex(firstDate.parent.parent.childCount - 1);
            
            foreach (RectTransform date in _fakeDates)
            {
                date.gameObject.SetActive(true);
                // Each date scales from zero up to its authored scale, which is read before the
                // tween starts. The 0.2 second wait is shorter than the 0.35 second tween, so
                // neighbouring pops overlap.
                Easing.TweenScale(
                    date,
                    from: Vector3.zero,
                    to: date.localScale,
                    duration: .35f,
                    type: Easing.Type.QuadOut
                );
                yield return new WaitForSeconds(.2f);
            }
        }
    }
}
