/*
 * A modal message box. Setup fills in localized text and clones one hidden button template for
 * each button description, and every clone reports its presses back to the box. A press, or the
 * back or confirm input read in Update, runs that button's action and then destroys the box. The
 * dismissed callback fires from OnDestroy, so the owner drops the box from its list only once it
 * is gone. A static helper saves the player prefs and, if saving fails, shows a warning box
 * through DialogueBoxManager and waits until no box is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace Systems.DialogueBox
{
    public class DialogueBox : AbstractMonoBehaviour
    {
        private const string SAVE_FAILED_TERM = "dialogue/save failed";
        private const string OK_TERM = "general/ok";

        public class SetupProperties
        {
            public readonly string term;

            public SetupProperties(string term)
            {
                this.term = term;
            }
        }

        [SerializeField] private Text _text;
        [SerializeField] private DialogueBoxButton _buttonTemplate;

        private readonly List<DialogueBoxButton> _buttons = new List<DialogueBoxButton>();
        private Action<DialogueBox> _onDismissed;
        private bool _dismissed;

        protected override void Awake()
        {
            base.Awake();

            // The template stays hidden and only serves as the source for clones.
            _buttonTemplate.gameObject.SetActive(false);
        }

        /// <summary>
        /// Each call appends another set of buttons, so Setup is meant to run once per box.
        /// </summary>
        public void Setup(SetupProperties properties, DialogueBoxButton.SetupProperties[] buttonProperties, Action<DialogueBox> onDismissed)
        {
            _onDismissed = onDismissed;
            _text.text = LocalizationManager.GetTermTranslation(properties.term);

            foreach (DialogueBoxButton.SetupProperties buttonSetup in buttonProperties)
            {
                // Clones go under the template's parent, so they sit in the same layout.
                DialogueBoxButton button = Instantiate(_buttonTemplate, _buttonTemplate.transform.parent);
                button.gameObject.SetActive(true);
                button.Setup(buttonSetup, OnButtonPressed);
                _buttons.Add(button);
            }
        }

        protected override void Update()
        {
            base.Update();

            // After Dismiss, the object lives until the end of the frame, and input is ignored
            // during that gap.
            if (_dismissed)
                return;

            // The back action (Escape or the controller's back button) answers with the back button,
            // and the controller's confirm with the first one.
            if (Input.GetKeyDown(KeyCode.Escape) || ControllerUtils.GetButtonDown(ControllerUtils.Button.Back))
            {
                // If no button is marked as the back button, a back press does nothing.
                DialogueBoxButton back = _buttons.Find(b => b.IsBackEvent);
                if (back != null)
                    back.Press();
            }
            else if (_buttons.Count > 0 && ControllerUtils.GetButtonDown(ControllerUtils.Button.Confirm))
            {
                // The first button, in setup order, answers the confirm input.
                _buttons[0].Press();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Counted as open until it is gone, so the back press that closed it is not seen again this frame.
            _onDismissed?.Invoke(this);
        }

        // A press runs the button's action and closes the box.
        private void OnButtonPressed(DialogueBoxButton.SetupProperties properties)
        {
            // Stops a second press in the same frame, such as a click plus a key, from running a
            // second action.
            if (_dismissed)
                return;

            properties.onClick?.Invoke();
            Dismiss();
        }

        public void Dismiss()
        {
            _dismissed = true;
            Destroy(gameObject);
        }

        public static void DetermineIfSaveSuccessful(MonoBehaviour owner, Action onComplete)
        {
            owner.StartCoroutine(coroutine_DetermineIfSaveSuccessful(onComplete));
        }

        // Writes the save file; if that fails, warns in a dialogue box and waits for it to close.
        public static IEnumerator coroutine_DetermineIfSaveSuccessful(Action onComplete)
        {
            if (!PunkPlayerPrefs.Save())
            {
                DialogueBoxButton.SetupProperties ok = new DialogueBoxButton.SetupProperties(OK_TERM);
                ok.isBackEvent = true;
                DialogueBoxManager.ShowDialogueBox(new SetupProperties(SAVE_FAILED_TERM), ok);

                // Waits while any box is open, not only the one shown here. IsActive is false when
                // no DialogueBoxUI exists, so the loop then ends at once.
                while (DialogueBoxUI.IsActive)
                    yield return null;
            }

            onComplete?.Invoke();
        }
    }
}
