/*
 * Drives the desk panel: the player drags items into a tray that rises from the bottom of the
 * view, and once the tray holds at least as many items as _herItems, the keyboard slides aside a
 * second later. Touching the polaroid then plays an end animation that raises the music progress,
 * shows two large polaroid images and fades in a sprite over 3.5 seconds. After that, the next
 * touch release or controller interact release completes the node. The flags _isStarted, _solved,
 * _keyboardSlided, _polaroidTouched and _waitingForFinalInput advance in that order, and each one
 * gates the next step.
 */
using FMODUnity;
using Levels.End;
using Levels.Minigames.Grid;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace Levels.MoveOn
{
    public class MoveOnLevelPanelDesk : AbstractMoveOnLevelPanel
    {
        private const string BGM_PROGRESS_PROPERTY = "progress";

        [SerializeField]
        private GridMinigameItem[] _herItems;

        [SerializeField]
        private Transform _keyboard;
        [SerializeField]
        private SortingGroup _keyboardGroup;
        [SerializeField]
        private Vector3 _keyboardOffset;

        [SerializeField]
        private Touchable _polaroid;

        [SerializeField]
        private MoveFromTo _bigPolaroid;
        [SerializeField]
        private MoveFromTo _bigPolaroidReplacement;

        [SerializeField]
        private SpriteRenderer _fader;

        [SerializeField]
        protected MoveOnLevelPanelDeskTray _tray;

        [Header("Audio")]
        [SerializeField]
        private StudioEventEmitter _bgm;

        /// <summary>
        /// Filled in Awake at the same indices as _herItems, so Update can pair each item with its
        /// sprite.
        /// </summary>
        private SpriteRenderer[] _herItemSprites;

        private bool _solved;
        private bool _isStarted;
        private bool _keyboardSlided;
        private bool _polaroidTouched;
        private bool _waitingForFinalInput;

        protected override void Awake()
        {
            base.Awake();

            _herItemSprites = _herItems.Select(item =>
            {
                return item.GetComponentInChildren<SpriteRenderer>();
            }).ToArray();

            _polaroid.OnTouchBeginEvent += OnPolaroidTouch;
            _polaroid.RegisterControllerCursorEvents();

            // Keeps the keyboard on the Default layer until SlideKeyboard moves it to Foreground.
            _keyboardGroup.sortingLayerName = "Default";

            _bigPolaroid.gameObject.SetActive(false);
            _bigPolaroidReplacement.gameObject.SetActive(false);
        }

        protected override void OnNodeStart()
        {
            base.OnNodeStart();

            CursorManager.Instance.EnableControllerFreeCursor(
                CursorConfig.Cursors.MovingOn_FlorenceHand, null);

            // Setup creates the tray grid, and TrayedItemCount reads that grid, so _isStarted
            // keeps Update from calling CheckComplete before this point.
            _tray.Setup(true);
            _isStarted = true;
        }

        protected override void OnNodeComplete()
        {
            base.OnNodeComplete();

            // Turns off input on every grid item and then flushes the tray, so dragging ends when
            // the node completes; the tray object is hidden a second later.
            foreach (GridMinigameItem item in
                GetComponentsInChildren<GridMinigameItem>())
            {
                item.SetInputEnabled(false);
            }

            _tray.Flush();
            CursorManager.Instance.DisableControllerCursor();

            TimeDelayedCallback(1, delegate ()
            {
                _tray.gameObject.SetActive(false);

            });
        }

        protected override void Update()
        {
            base.Update();

            if (!_isStarted)
            {
                return;
            }

            // Controller in puzzle
            if (_waitingForFinalInput)
            {
                // A controller interact release stands in for the touch release the end coroutine
                // subscribed to; OnTouchEnd never reads the touch argument, so null is harmless.
                if (ControllerUtils.InteractUp)
                {
                    OnTouchEnd(null);
                }
            }

            if (_solved)
            {
                return;
            }

            CheckComplete();

            for (int i = 0; i < _herItems.Length; i++)
            {
                GridMinigameItem item = _herItems[i];
                // The item being dragged draws at order 100 and the others at 0, so a held item
                // passes over the rest.
                _herItemSprites[i].sortingOrder = item.IsBeingTouched ? 100 : 0;
            }
        }

        protected void CheckComplete()
        {
            if (_solved)
            {
                return;
            }

            // Example: with 4 entries in _herItems, the keyboard slides one second after the
            // fourth item enters the tray. Using >= also covers a tray that holds more than that
            // count.
            if (_tray.TrayedItemCount >= _herItems.Length)
            {
                _solved = true;
                TimeDelayedCallback(1, SlideKeyboard);
            }
        }

        private void OnPolaroidTouch(TouchInfo touch)
        {
            // Ignores touches until the items are trayed and the keyboard has slid, and ignores
            // every touch after the first one it accepts.
            if (_polaroidTouched || !_solved || !_keyboardSlided)
            {
                return;
            }

            _polaroidTouched = true;

            _polaroid.UnregisterControllerCursorEvents();
            CursorManager.Instance.DisableControllerCursor();

            StartCoroutine(coroutine_EndAnimation());

            HapticFeedback.Trigger(HapticFeedbackPattern.ImpactMedium);
        }

        private void SlideKeyboard()
        {
            _keyboardSlided = true;
            // Moves the keyboard to the Foreground layer and activates both large polaroids before
            // tweening the keyboard by _keyboardOffset over one second.
            _keyboardGroup.sortingLayerName = "Foreground";
            _bigPolaroid.gameObject.SetActive(true);
            _bigPolaroidReplacement.gameObject.SetActive(true);

            Easing.TweenPosition(
                _keyboard,
                _keyboard.position,
                _keyboard.position + _keyboardOffset,
                1,
                Easing.Type.QuadInOut);
        }

        public void HideTray()
        {
            _tray.IsVisible = false;

            foreach (SpriteRenderer renderer in _tray.GetComponentsInChildren<SpriteRenderer>())
            {
                renderer.enabled = false;
            }

            foreach (GridMinigameItem item in _herItems)
            {
                item.gameObject.SetActive(false);
            }
        }

        private void SetFaderAlpha(float alpha)
        {
            _fader.color = _fader.color.ToAlpha(alpha);
        }

        private void OnTouchEnd(TouchInfo touchInfo)
        {
            // Unsubscribing here makes the handler fire once, whether it was reached by touch or
            // by controller.
            _waitingForFinalInput = false;
            TouchInputManager.Instance.OnTouchEndEvent -= OnTouchEnd;
            CompleteContentNode();
        }

        private IEnumerator coroutine_EndAnimation()
        {
            // Sets the FMOD progress parameter to 1 as soon as the end animation begins.
            _bgm.SetParameter(BGM_PROGRESS_PROPERTY, 1);

            StartCoroutine(_bigPolaroid.coroutine_Show(2.5f, Easing.Type.SineOut));
            StartCoroutine(_bigPolaroidReplacement.coroutine_Show(2.5f, Easing.Type.SineOut));

            // The fader alpha tweens from 0 to 1 over the same 3.5 seconds the coroutine then
            // waits, so final input is only accepted after the fade ends.
            Easing.TweenValue(0, 1, 3.5f, Easing.Type.Linear, SetFaderAlpha);
            _fader.enabled = true;

            yield return new WaitForSeconds(3.5f);

            _tray.IsVisible = false;

            _waitingForFinalInput = true;
            TouchInputManager.Instance.OnTouchEndEvent += OnTouchEnd;
        }
    }
}
