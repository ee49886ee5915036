/*
 * Runs a two-stage panel: once an item lands in the bottom shelf grid, the box flaps become
 * usable, and once the box puzzle reports completion a nav button appears that ends the node and
 * fades the music out. Update polls the shelf every frame while the node is started, and a
 * one-shot flag makes the shelf step run once. Start disables both flaps, so the box cannot be
 * worked before the shelf step.
 */
using System;
using FMODUnity;
using Puzzles.Box;
using UnityEngine;

namespace Levels.MoveOn
{
    public class MoveOnLevelPanelBox : AbstractMoveOnLevelPanel
    {
        /// <summary>
        /// Name of the FMOD parameter that SetBackgroundMusicVolume drives from 1 down to 0 as the
        /// panel ends.
        /// </summary>
        private const string BGM_VOLUME_PROPERTY = "volume";

        [Header("Shelf minigame")]
        [SerializeField]
        private Minigames.Grid.GridMinigame _shelfBottom;
        [SerializeField]
        private Minigames.Grid.GridMinigameItem _polaroid;

        [Header("Box Minigame")]
        [SerializeField]
        private BoxPuzzle _boxPuzzle;
        [SerializeField]
        private BoxPuzzleFlap _flapLeft;
        [SerializeField]
        private BoxPuzzleFlap _flapRight;


        [Space(10)]
        [SerializeField]
        private TouchHint _hintLeft;
        [SerializeField]
        private TouchHint _hintRight;

        [Header("Navigation")]
        [SerializeField]
        private NavButton _navButton;

        [Header("Audio")]
        [SerializeField]
        private StudioEventEmitter _bgm;

        /// <summary>
        /// Set the first frame the shelf holds an item, so OnPolaroidPlaced runs at most once even
        /// though CheckComplete runs every started frame.
        /// </summary>
        private bool _polaroidPlaced;

        protected override void Start()
        {
            base.Start();

            _flapLeft.DisableInput();
            _flapRight.DisableInput();
            _navButton.OnClickEvent += OnNextButtonClick;
            _boxPuzzle.OnPuzzleCompleteEvent += OnBoxPuzzleComplete;
        }

        protected override void Update()
        {
            base.Update();

            if (ContentNodeState == ContentNode.State.Started)
            {
                CheckComplete();
            }
        }

        protected override void OnNodeStart()
        {
            base.OnNodeStart();

            CursorManager.Instance.EnableControllerFreeCursor(
                CursorConfig.Cursors.MovingOn_FlorenceHand, null);
        }

        private void CheckComplete()
        {
            // Any count above zero starts the box stage; the code does not check which item
            // landed.
            if (!_polaroidPlaced && _shelfBottom.ItemCount > 0)
            {
                _polaroidPlaced = true;
                OnPolaroidPlaced();
            }
        }

        private void OnPolaroidPlaced()
        {
            // Sets the sprite's order now and the order the grid item uses once placed, so both
            // stay at 125.
            _polaroid.GetComponentInChildren<SpriteRenderer>().sortingOrder = 125;
            _polaroid.SetPlacedSortingOrder(125);
            CursorManager.Instance.DisableControllerCursor();
            _flapLeft.EnableInput();
            _flapRight.EnableInput();
            _boxPuzzle.SetupHints(_hintLeft, _hintRight, 0);
            // Turning off the shelf and polaroid colliders stops further touches on them once the
            // box stage begins.
            _shelfBottom.GetComponent<Collider2D>().enabled = false;
            _polaroid.GetComponent<Collider2D>().enabled = false;
        }

        private void OnBoxPuzzleComplete(AbstractPuzzle puzzle)
        {
            _navButton.SetState(NavButtonState.Visible);
            _navButton.ControllerInputEnabled = true;
        }

        private void OnNextButtonClick()
        {
            // Turning off controller input first keeps a second press from completing the node
            // again.
            _navButton.ControllerInputEnabled = false;
            CompleteContentNode();

            // Tweens the volume parameter linearly from 1 to 0 over one second, and only stops the
            // emitter in the completion callback after the fade.
            Easing.TweenValue(
                1,
                0,
                1,
                Easing.Type.Linear,
                SetBackgroundMusicVolume,
                delegate ()
                {
                    _bgm.Stop();
                });
        }

        private void SetBackgroundMusicVolume(float volume)
        {
            _bgm.SetParameter(BGM_VOLUME_PROPERTY, volume);
        }
    }
}
