/*
 * Bridges the photo app's on-screen controls to listeners. Each dial input is forwarded as its
 * value alone, and the button raises OnPhotoTakeEvent and then turns off dial input.
 */
using Levels.Minigames.Dial;
using System;
using UnityEngine;

namespace Puzzles.PhotoApp
{
    public class PhotoAppPuzzleUI : AbstractMonoBehaviour
    {
        #region Inspector 

        [SerializeField]
        private UISimpleButton _button;
        [SerializeField]
        private DialMinigame _slider;

        #endregion 
        #region Events 

        public Action<float> OnDialInputEvent;
        public Action OnPhotoTakeEvent;

        #endregion 
        #region Monobehaviour Callbacks 

        protected override void Awake()
        {
            base.Awake();

            _slider.Setup(0, 1);
            _slider.OnInput += OnDialInput;
            _button.OnClickEvent += OnButtonPress;
        }

        #endregion 
        #region Event Methods 

        private void OnButtonPress()
        {
            OnPhotoTakeEvent?.Invoke();
            // Runs after listeners have been notified, so the dial stops taking input once a photo
            // is taken.
            _slider.InputEnabled = false;
        }
        private void OnDialInput(float value, int id, bool solved)
        {
            OnDialInputEvent?.Invoke(value);
        }

        #endregion 
    } 
}
