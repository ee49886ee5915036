/*
 * Drives a timeline puzzle's progress from button taps. Each accepted tap adds a fixed step, and
 * once taps stop for a short moment the progress drains back continuously. In single mode only the
 * centre button is shown. In double mode only left and right are shown, and they must be pressed
 * alternately to count.
 */
using System;

using Puzzles;
using Puzzles.Timeline;

using UnityEngine;


/// <summary>
/// Manages logic in a Crush level.
/// </summary>
namespace Levels.Crush
{
    public class CrushLevelTimelineController : AbstractMonoBehaviour
    {
        public enum ButtonMode
        {
            Single,
            Double,
        }
        
        private const float RETURN_TIME = 10f;
        /// <summary>
        /// Progress added per accepted tap; draining stays paused until 0.3 s after the latest tap.
        /// </summary>
        private const float PRESS_INCREMENT = 0.01f;
        private const float PRESS_RETURN_DELAY = 0.3f;
        
        private const int BUTTON_ID_LEFT = -1;
        private const int BUTTON_ID_RIGHT = 1;
        
        [Header("Buttons"), SerializeField]
        private ButtonMode _buttonMode;
        
        [SerializeField]
        private UISimpleButton _buttonCenter;
        
        [SerializeField]
        private UISimpleButton _buttonLeft;
        
        [SerializeField]
        private UISimpleButton _buttonRight;
        
        /// <summary>
        /// Read with GetComponent, so a TimelinePuzzle must sit on the same object.
        /// </summary>
        private TimelinePuzzle _puzzle;
        private float _lastPressTime = 0;
        /// <summary>
        /// Side of the last accepted double-mode tap. It starts at 0, which matches neither side,
        /// so the first tap on either side counts.
        /// </summary>
        private int _lastDoubleButton;
    
        protected override void Awake()
        {
            base.Awake();
            
            _puzzle = GetComponent<TimelinePuzzle>();

            _buttonCenter.OnClickEvent += OnButtonCenterPressed;
            _buttonLeft.OnClickEvent += OnButtonLeftPressed;
            _buttonRight.OnClickEvent += OnButtonRightPressed;

            SetupButtons();
        }

        private void OnButtonCenterPressed()
        {
            _lastPressTime = Time.time;
            
            float increment = PRESS_INCREMENT;
            _puzzle.Progress += increment;
        }

        private void OnButtonRightPressed()
        {
            // A second right tap in a row is ignored; only alternating left and right taps advance
            // progress.
            if (_lastDoubleButton == BUTTON_ID_RIGHT)
            {
                return;
            }
            
            _lastDoubleButton = BUTTON_ID_RIGHT;
            
            OnButtonCenterPressed();
        }
        
        private void OnButtonLeftPressed()
        {
            if (_lastDoubleButton == BUTTON_ID_LEFT)
            {
                return;
            }
            
            _lastDoubleButton = BUTTON_ID_LEFT;

            OnButtonCenterPressed();
        }
        
        protected override void Update()
        {
            base.Update();
            
            // After the press delay expires, decrease the timeline progress continuously
            if (Time.time - _lastPressTime < PRESS_RETURN_DELAY)
            {
                return;
            }
            
            // Drains one unit of progress every ten seconds, so a single tap's 0.01 is undone in
            // 0.1 s of idle time.
            _puzzle.Progress -= LocalDeltaTime / RETURN_TIME;
        }

        private void SetupButtons()
        {
            switch (_buttonMode)
            {
                case ButtonMode.Single:
                    _buttonCenter.gameObject.SetActive(true);
                    _buttonLeft.gameObject.SetActive(false);
                    _buttonRight.gameObject.SetActive(false);
                    break;
                
                case ButtonMode.Double:
                    _buttonCenter.gameObject.SetActive(false);
                    _buttonLeft.gameObject.SetActive(true);
                    _buttonRight.gameObject.SetActive(true);
                    break;
                
                // Reached for a value outside the two modes; no button's active state is changed.
                default:
                    Debug.LogWarning($"[CrushTimelineController] ButtonMode.{_buttonMode} has not been configured");
                    break;
            }
        }
    }
}
