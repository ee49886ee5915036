/*
 * One button of a dialogue box. It shows its localized label and, when clicked or when the box
 * calls Press, hands its setup properties to the box's handler.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Systems.DialogueBox
{
    public class DialogueBoxButton : AbstractMonoBehaviour
    {
        public class SetupProperties
        {
            public readonly string term;
            public readonly Action onClick;
            /// <summary>
            /// Marks the button that the back action presses; the box picks the first button marked
            /// this way.
            /// </summary>
            public bool isBackEvent;

            public SetupProperties(string term, Action onClick = null)
            {
                this.term = term;
                this.onClick = onClick;
            }
        }

        [SerializeField] private Button _button;
        [SerializeField] private Text _text;

        private SetupProperties _properties;
        private Action<SetupProperties> _onPressed;

        public bool IsBackEvent => _properties.isBackEvent;

        public void Setup(SetupProperties properties, Action<SetupProperties> onPressed)
        {
            _properties = properties;
            _onPressed = onPressed;
            _text.text = LocalizationManager.GetTermTranslation(properties.term);
            _button.onClick.AddListener(Press);
        }

        public void Press()
        {
            // Setup must run first, because it supplies the handler.
            _onPressed(_properties);
        }
    }
}
