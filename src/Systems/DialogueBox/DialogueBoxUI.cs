/*
 * Scene-wide host for dialogue boxes. The latest instance to wake becomes the static Instance. It
 * clones its hidden template for each new box and keeps a list of the boxes that are open. Each
 * box removes itself from the list when it is destroyed, and IsActive reads that count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Systems.DialogueBox
{
    public class DialogueBoxUI : AbstractMonoBehaviour
    {
        [SerializeField] private DialogueBox _dialogueBoxTemplate;

        private readonly List<DialogueBox> _dialogueBoxes = new List<DialogueBox>();

        public static DialogueBoxUI Instance { get; private set; }
        public static bool IsActive => Instance != null && Instance._dialogueBoxes.Count > 0;

        protected override void Awake()
        {
            base.Awake();

            Instance = this;
            _dialogueBoxTemplate.gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // A later instance may already have replaced this one, so only the current Instance
            // clears the reference.
            if (Instance == this)
                Instance = null;
        }

        public DialogueBox CreateDialogueBox(DialogueBox.SetupProperties properties, DialogueBoxButton.SetupProperties[] buttonProperties)
        {
            DialogueBox box = Instantiate(_dialogueBoxTemplate, _dialogueBoxTemplate.transform.parent);
            box.gameObject.SetActive(true);
            box.Setup(properties, buttonProperties, OnDialogueBoxDismissed);
            _dialogueBoxes.Add(box);
            return box;
        }

        public void DismissAll()
        {
            // Walks a copy, so the list can change while the boxes are being dismissed.
            foreach (DialogueBox box in _dialogueBoxes.ToArray())
                box.Dismiss();
        }

        private void OnDialogueBoxDismissed(DialogueBox box)
        {
            _dialogueBoxes.Remove(box);
        }
    }
}
